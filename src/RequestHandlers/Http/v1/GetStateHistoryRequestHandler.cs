/*
 * Returns one page of a state's history. The skip and take paging values are passed unchanged to
 * the facade, and the entries it returns are converted into the HTTP history model.
 */
using NationalInstruments.Skyline.SystemsStateManager.States;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using NationalInstruments.Skyline.SystemsStateManager.Core;
using NationalInstruments.Skyline.SystemsStateManager.Http;
using NationalInstruments.Skyline.SystemsStateManager.Revisions;

namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
    internal static class GetStateHistoryRequestHandler
    {
        internal static StateHistoryResponse Handle(
            IHttpRequest request,
            ISystemsStateManagerFacade systemsStateManagerFacade,
            string id,
            uint skip,
            uint take)
        {
            // No check is made on id, skip or take, so a take of 0 is left to the facade to
            // interpret.
            return ModelToHttpHelpers.ToHttpHistory(systemsStateManagerFacade.GetStateHistory(id, skip, take));
        }
    }
}
