namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
   using System.Collections.Generic;

   using Skyline.MessageBus;
   using SkylineUtilities.WebServices;

   using NationalInstruments.Skyline.SystemsStateManager.Core;
   using NationalInstruments.Skyline.SystemsStateManager.Errors;
   using NationalInstruments.Skyline.SystemsStateManager.Http;
   using NationalInstruments.Skyline.SystemsStateManager.SaltState;
   using NationalInstruments.Skyline.SystemsStateManager.States;

   /// <summary>
   /// Class that provides the implementation of the state update request handler.
   /// </summary>
   internal static class UpdateStateRequestHandler
   {
      /// <summary>
      /// Handle an incoming systems state update request.
      /// </summary>
      /// <param name="request">Incoming state update request.</param>
      /// <param name="facade">Interface to state management facade.</param>
      /// <param name="patch">Systems state metadata patch request.</param>
      /// <param name="id">ID representing the systems state.</param>
      /// <returns>Newly updated systems state response.</returns>
      internal static StateResponse Handle(IHttpRequest request, ISystemsStateManagerFacade facade, StatePatchRequest patch, string id)
      {
         // Both the body and the id are required; a missing id is rejected here rather than being
         // passed to the facade.
         if (patch == null || id == null)
         {
            throw new InvalidArgumentException();
         }

         // Only fields the client explicitly set are added, so an omitted field stays unchanged,
         // while a field set to null is still sent and can clear the stored value.
         var update = new Dictionary<string, object>();
         if (patch.IsNameSet)
         {
            update[StateConstants.UpdateNameKey] = patch.Name;
         }
         if (patch.IsDescriptionSet)
         {
            update[StateConstants.UpdateDescriptionKey] = patch.Description;
         }
         if (patch.IsDistributionSet)
         {
            // Distribution and architecture are passed in their HTTP form, unlike feeds and
            // packages, which are converted to model lists first.
            update[StateConstants.UpdateDistributionKey] = patch.Distribution;
         }
         if (patch.IsArchitectureSet)
         {
            update[StateConstants.UpdateArchitectureKey] = patch.Architecture;
         }
         if (patch.IsFeedsSet)
         {
            update[StateConstants.UpdateFeedsKey] = patch.Feeds.ToModelFeeds();
         }
         if (patch.IsPackagesSet)
         {
            update[StateConstants.UpdatePackagesKey] = patch.Packages.ToModelPackages();
         }
         if (patch.IsChangeDescriptionSet)
         {
            // The change description is stored only in the update map and is not a state field, so
            // it applies only to this change.
            update[StateConstants.UpdateChangeDescriptionKey] = patch.ChangeDescription;
         }

         var newState = facade.UpdateState(id, update);
         return newState.ToHttpState(id);
      }
   }
}
