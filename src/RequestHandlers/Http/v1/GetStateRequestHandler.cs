/*
 * Returns a state without naming a version. The facade receives null as the version, and its
 * result is mapped to the HTTP response together with the requested ID.
 */
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using NationalInstruments.Skyline.SystemsStateManager.Core;
using NationalInstruments.Skyline.SystemsStateManager.Http;
using NationalInstruments.Skyline.SystemsStateManager.States;

namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
    internal static class GetStateRequestHandler
    {
        internal static StateResponse Handle(IHttpRequest request, ISystemsStateManagerFacade facade, string id)
        {
            return ModelToHttpHelpers.ToHttpState(facade.GetState(id, null), id);
        }
    }
}
