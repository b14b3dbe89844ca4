namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
   using System;
   using System.Collections.Generic;
   using System.Linq;

   using MessageBus.Errors;

   using Skyline.MessageBus;
   using SkylineUtilities.WebServices;

   using NationalInstruments.Skyline.SystemsStateManager.Core;
   using NationalInstruments.Skyline.SystemsStateManager.Errors;
   using NationalInstruments.Skyline.SystemsStateManager.Http;
   using NationalInstruments.Skyline.SystemsStateManager.Model;
   using NationalInstruments.Skyline.SystemsStateManager.States;

   /// <summary>
   /// Class that provides the implementation of the state delete request handler.
   /// </summary>
   internal static class DeleteStatesRequestHandler
   {
      /// <summary>
      /// Handle an incoming systems state delete request.
      /// </summary>
      /// <param name="request">Incoming state delete request.</param>
      /// <param name="facade">Interface to state management facade.</param>
      /// <param name="statesIDs">List of state IDs to delete.</param>
      /// <returns>List of errors if some state deletes failed.</returns>
      internal static PartialSuccessResponse Handle(IHttpRequest request, ISystemsStateManagerFacade facade, IEnumerable<string> statesIDs)
      {
         // A null list is rejected outright, while an empty list reaches the facade and, if it
         // reports no errors, yields 204 No Content.
         if (statesIDs == null)
         {
            throw new InvalidArgumentException();
         }

         // Each returned string identifies a state whose delete failed; ids that do not appear
         // were deleted, so the outcome can be partial.
         var error = facade.DeleteStates(statesIDs);
         if (error.Any())
         {
            var httpError = new HttpError(new Error(SkylineErrorCodes.OneOrMoreErrorsOccurred));
            foreach (var err in error)
            {
               // One inner error per failed id, tagged with the state resource type and that id so
               // callers can tell which deletes failed.
               httpError.AddInnerError(new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateDeleteFailed, new string[] { err }), SystemStateResource.Type, err);
            }

            return new PartialSuccessResponse { Error = httpError };
         }
         else
         {
            // The response is sent here and null is returned, so the caller must not send a second
            // response on this path.
            request.SendResponse(HttpResponse.NoContent);
            return null;
         }
      }
   }
}
