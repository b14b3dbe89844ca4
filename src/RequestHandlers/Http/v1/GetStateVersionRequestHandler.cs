/*
 * Returns one specific version of a state. It differs from GetStateRequestHandler only in passing
 * the caller's version instead of null; the requested ID goes to the HTTP mapping alongside the
 * result.
 */
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using NationalInstruments.Skyline.SystemsStateManager.Core;
using NationalInstruments.Skyline.SystemsStateManager.Http;
using NationalInstruments.Skyline.SystemsStateManager.States;

namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
    internal static class GetStateVersionRequestHandler
    {
        internal static StateResponse Handle(IHttpRequest request, ISystemsStateManagerFacade facade, string id, string version)
        {
            return ModelToHttpHelpers.ToHttpState(facade.GetState(id, version), id);
        }
    }
}
