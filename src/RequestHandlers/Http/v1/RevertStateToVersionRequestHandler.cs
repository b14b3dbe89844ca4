/*
 * Rolls a state back to an earlier version by passing the ID and version from the request body to
 * the facade. The caller sees only success or an exception; nothing is returned.
 */
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Http;
using NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http;
using NationalInstruments.Skyline.SystemsStateManager.States;
using System;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using NationalInstruments.Skyline.SystemsStateManager.Core;
using static NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes;
using NationalInstruments.Skyline.SystemsStateManager.Revisions;

namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
    internal static class RevertStateToVersionRequestHandler
    {
        internal static void Handle(
            IHttpRequest request,
            ISystemsStateManagerFacade systemsStateManagerFacade,
            RevertStateRequest revertInformation)
        {
            // Only the body object itself is checked. A null Id or Version inside it reaches the
            // facade unchanged.
            if (revertInformation == null)
            {
                throw new InvalidArgumentException();
            }

            systemsStateManagerFacade.RevertStateToVersion(revertInformation.Id, revertInformation.Version);
        }
    }
}
