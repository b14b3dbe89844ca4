/*
 * Exports a stored state. It checks that a state ID was given, then asks the facade for the
 * content at the requested version and streams it to the client. The file name comes from the ID
 * the facade returns, not from the request.
 */
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using NationalInstruments.Skyline.SystemsStateManager.Core;
using static NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes;
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Http;
using NationalInstruments.Skyline.SystemsStateManager.States;
using NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SystemsStateManager.SaltState;
using NationalInstruments.Skyline.SystemsStateManager.Model;

namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
    internal static class ExportStateRequestHandler
    {
        internal static HttpResponse Handle(
            IHttpRequest request,
            ISystemsStateManagerFacade facade,
            ExportStateRequest stateInfo)
        {
            // StateVersion is not checked, so a null version is passed straight to the facade.
            if (stateInfo == null || stateInfo.State == null || stateInfo.State.StateID == null)
            {
                throw new InvalidArgumentException();
            }

            var file = facade.ExportStateContent(stateInfo.State.StateID, stateInfo.State.StateVersion);
            RequestHelpers.ExportFileContent(
                request,
                file.Id,
                stateInfo.Inline,
                file.Data);
            // Null is returned because the content has already been written to the response
            // stream.
            return null;
        }
    }
}
