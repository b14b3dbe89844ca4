/*
 * Replaces the content of an existing state from a multipart form upload. The ID and file fields
 * are required, and an optional change description is passed along. The state returned by the
 * facade is mapped to the response with the submitted ID.
 */
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using NationalInstruments.Skyline.SystemsStateManager.Core;
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Http;
using NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http;
using NationalInstruments.Skyline.SystemsStateManager.SaltState;
using NationalInstruments.Skyline.SystemsStateManager.States;
using System.Collections.Generic;

namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
    internal static class ReplaceStateContentRequestHandler
    {
        internal static StateResponse Handle(IHttpRequest request, ISystemsStateManagerFacade facade)
        {
            // Fields are read only from multipart form data, so other body types are rejected up
            // front.
            if (request.RequestDataType != RequestDataType.FormData)
            {
                throw new InvalidArgumentException();
            }

            var argumentsMap = RequestHelpers.ExtractArgumentsFromParts(request.RequestDataParts);
            try
            {
                // changeDescription stays null when the field is absent. Only a missing ID or file
                // raises KeyNotFoundException, which is reported as InvalidArgumentException.
                argumentsMap.TryGetValue("changeDescription", out var changeDescription);
                var id = argumentsMap[StateConstants.MultiformDataIdKey];
                var file = argumentsMap[StateConstants.MultiformDataFileKey];

                return ModelToHttpHelpers.ToHttpState(facade.ReplaceStateContent(id, file, changeDescription), id);
            }
            catch (KeyNotFoundException)
            {
                throw new InvalidArgumentException();
            }
        }
    }
}
