/*
 * Exports the live state of one system. It asks the minions for that system's state over the
 * message service and wraps the returned pair in a SaltStateEntry. It then serializes the entry
 * and streams the text to the client as a file named after the system ID. Failures while reading
 * or converting the fetched state are reported as InternalException.
 */
using System;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Http;
using NationalInstruments.Skyline.SystemsStateManager.States;
using NationalInstruments.Skyline.SystemsStateManager.SaltState;

namespace NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1
{
    internal static class ExportStateFromSystemRequestHandler
    {
        internal static HttpResponse Handle(IHttpRequest request, MessageService service, ISystemsStateManagerFacade facade, ExportStateFromSystemRequest systemInfo)
        {
            if (systemInfo == null || string.IsNullOrEmpty(systemInfo.SystemID))
            {
                throw new InvalidArgumentException();
            }

            try
            {
                // Only one ID is requested, but the result is a map keyed by system ID. If that ID
                // is not among the keys, SystemNotFoundException is thrown.
                var systemFiles = SystemStateHelpers.GetStatesFromMinions(new string[] { systemInfo.SystemID }, service);
                if (!systemFiles.TryGetValue(systemInfo.SystemID, out var systemFile))
                {
                    throw new SystemNotFoundException(systemInfo.SystemID);
                }

                string serializedState = new SaltStateEntry(systemFile.Item1, systemFile.Item2).Serialize();

                RequestHelpers.ExportFileContent(
                    request,
                    systemInfo.SystemID,
                    systemInfo.Inline,
                    serializedState);
                // The body has already been written to the response stream, so no HttpResponse
                // object is returned.
                return null;
            }
            catch (InvalidOperationException)
            {
                // Each of the three caught failure types is reported as the same
                // InternalException, with the original detail dropped.
                throw new InternalException();
            }
            catch (StateInvalidYamlFormatException)
            {
                throw new InternalException();
            }
            catch (UnsupportedStateException)
            {
                throw new InternalException();
            }
        }
    }
}
