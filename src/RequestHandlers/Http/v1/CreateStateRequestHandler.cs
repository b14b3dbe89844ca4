namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
   using System.Collections.Generic;

   using Skyline.MessageBus;
   using SkylineUtilities.WebServices;

   using NationalInstruments.Skyline.SystemsStateManager.Core;
   using static NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes;
   using StateDistribution = NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes.StateDistribution;
   using StateArchitecture = NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes.StateArchitecture;
   using Feed = NationalInstruments.Skyline.SystemsStateManager.Model.Feed;
   using Package = NationalInstruments.Skyline.SystemsStateManager.Model.Package;
   using NationalInstruments.Skyline.SystemsStateManager.Errors;
   using NationalInstruments.Skyline.SystemsStateManager.Http;
   using NationalInstruments.Skyline.SystemsStateManager.Model;
   using NationalInstruments.Skyline.SystemsStateManager.States;

   /// <summary>
   /// Class that provides the implementation of the state create request handler.
   /// </summary>
   internal static class CreateStateRequestHandler
   {
      /// <summary>
      /// Handle an incoming create systems state request.
      /// </summary>
      /// <param name="request">Incoming state create request.</param>
      /// <param name="facade">Interface to state management facade.</param>
      /// <param name="state">New systems state request.</param>
      /// <returns>New systems state response.</returns>
      internal static StateResponse Handle(IHttpRequest request, ISystemsStateManagerFacade facade, StateRequest state)
      {
         // A missing body is rejected before any conversion, since every following line
         // dereferences the request.
         if (state == null)
         {
            throw new InvalidArgumentException();
         }

         // Every HTTP field is converted to its model type before the facade call, so a conversion
         // failure stops the request before any state is created.
         StateDistribution distribution = state.Distribution.HttpToModelStateDistribution();
         StateArchitecture architecture = state.Architecture.HttpToModelStateArchitecture();
         List<Feed> feeds = state.Feeds.ToModelFeeds();
         List<Package> packages = state.Packages.ToModelPackages();

         var newStateID = facade.CreateState(state.Name, state.Description, distribution, architecture, feeds, packages);

         // The state is reread after creation with a null second argument, so the response shows
         // what was stored rather than echoing the request.
         return facade.GetState(newStateID, null).ToHttpState(newStateID);
      }
   }
}
