namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
   using System.Collections.Generic;

   using Skyline.MessageBus;
   using SkylineUtilities.WebServices;

   using NationalInstruments.Skyline.SystemsStateManager.Core;
   using NationalInstruments.Skyline.SystemsStateManager.Http;
   using NationalInstruments.Skyline.SystemsStateManager.States;

   /// <summary>
   /// Class that provides the implementation of the state get request handler.
   /// </summary>
   internal static class GetStatesRequestHandler
   {
      /// <summary>
      /// Handle an incoming systems state list get request.
      /// </summary>
      /// <param name="request">Incoming systems state get request.</param>
      /// <param name="facade">Interface to state management facade.</param>
      /// <param name="skip">Skip parameter in request.</param>
      /// <param name="take">Take parameter in request.</param>
      /// <returns>List of systems state metadata as a response.</returns>
      internal static StateDescriptionListResponse Handle(IHttpRequest request, ISystemsStateManagerFacade facade, uint skip, uint take)
      {
         // Casting uint to int wraps values above int.MaxValue to negatives; for example, a take
         // of 4294967295 becomes -1.
         var states = facade.GetStatesMetadata((int)skip, (int)take);
         // The total is read in a separate call from the page, so it reflects all states, not just
         // the returned slice, and may shift if states change in between.
         var totalCount = facade.GetStatesCount();

         return states.ToHttpStateDescriptionList(totalCount);
      }
   }
}
