using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;
using System.Collections.Generic;
using NationalInstruments.Skyline.SkylineUtilities;
using NationalInstruments.Skyline.SkylineUtilities.SystemsManagement;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;

using NationalInstruments.Skyline.SystemsStateManager.Errors;
using NationalInstruments.Skyline.SystemsStateManager.Http;

using NationalInstruments.Skyline.SystemsStateManager.Core;
using NationalInstruments.Skyline.SystemsStateManager.RequestHandlers.Http.v1;
using NationalInstruments.Skyline.SystemsStateManager.States;
using Newtonsoft.Json;
using NationalInstruments.Skyline.MessageBus.Errors;

namespace NationalInstruments.Skyline.SystemsStateManager
{
    /// <summary>
    /// This is the top level class and is how Systems controller will initialize and start the service.
    /// This class has to be decorated with Export attribute and it should inherit from ManagedServiceBase.
    /// </summary>
    [Export(typeof(ManagedServiceBase)), ExportMetadata("ServiceName", Name),
    ExportMetadata("Option", "-ss")]
    // ReSharper disable once RedundantNameQualifier
    internal class SystemsStateManagerService : ManagedServiceBase, Http.ISystemsStateManagerWebService
    {
        /// <summary>
        /// Stays null until TrySetConfiguration finds a states section, and every web service
        /// method reads it, so requests must not be served before configuration succeeds.
        /// </summary>
        private ISystemsStateManagerFacade _systemsStateManagerFacade;

        /// <summary>
        /// Name of the service.
        /// </summary>
        public const string Name = "SystemsStateManager";

        /// <summary>
        /// The handler is built with this instance as the web service implementation, so incoming
        /// requests are routed to the public methods below.
        /// </summary>
        private readonly SystemsStateManagerHttpHandler _httpHandler;
        private readonly ISaltRunner _saltRunner;

        private bool _disposed;

        /// <summary>
        /// Constructor for System State service.
        /// </summary>
        /// <param name="shutdownEvent">The event to wait for indicating that service needs to be shut down.</param>
        [ImportingConstructor]
        public SystemsStateManagerService([Import] ManualResetEvent shutdownEvent) : base(Name, shutdownEvent)
        {
            //Create a Http Handler object
            _httpHandler = new SystemsStateManagerHttpHandler(MessageService, WorkSubscriber, InstanceSubscriber, this);

            // forms an object which will make the http service stream the git files
            var serviceCommunicator = new MessageBus.AmqpServiceCommunicator(WorkSubscriber, InstanceSubscriber,
                MessageService);
            // The runner sends its commands over the same message bus subscribers and message
            // service that the HTTP handler uses.
            _saltRunner = new SaltRunner(serviceCommunicator, TraceLogger, 30000);

            //register handlers, confiuration messages etc.
            Initialize();
        }

        protected override Error TrySetConfiguration(List<SectionKeyValues> sections)
        {
            var statesSection = SkylineUtilities.ConfigurationManagerService.GetSection(sections, ConfigurationParser.StatesSection);

            // A missing states section rejects the whole configuration, and any facade created by
            // an earlier successful call stays in place.
            if (statesSection == null)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.InvalidConfiguration.Message);
                // Returning a non-null Error tells the base class the configuration failed;
                // returning null at the end means it was accepted.
                return new Error(SystemsStateManagerErrorCodes.InvalidConfiguration);
            }

            // A new facade replaces the old one each time a valid configuration arrives, so later
            // requests use the newest states section settings.
            _systemsStateManagerFacade = FacadeFactory.CreateStatesFacade(TraceLogger, statesSection);

            return null;
        }

        #region SystemStateManagerWebService Implementation
        #region Post
        /// <summary>
        /// Implementation of SystemsStateManagerWebService CreateState API.
        /// 
        /// Request Handler will read and validate the request and create the State and stores it in datastore
        /// and add entry to GitFileServer
        /// </summary>
        /// <param name="request"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public StateResponse CreateState(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request,
            [HttpRequestData] StateRequest state)
        {
            try
            {
                //Now call the creatStateRequestHandler with the given facade and send the response created.
                //also call a post a new load to the git file server
                var response = CreateStateRequestHandler.Handle(request, _systemsStateManagerFacade, state);

                // The repository refresh runs only after the handler returns without throwing, so
                // a failed create never triggers a refresh. Every catch below skips it as well.
                SystemStateHelpers.UpdateGitFileServer(_saltRunner, TraceLogger);
                return response;
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            catch (StateNotFoundException)
            {
                // The handler creates the state and then reads it back. Failing that read after a
                // successful create is reported as an internal error, not as not found, and no
                // refresh happens even though the state may have been stored.
                TraceLogger.Error("State created but cannot do a Get state on it.");
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(new Error(SkylineErrorCodes.InternalServiceError)));
            }
            catch (DuplicateStateException duplicateStateEx)
            {
                // The duplicate name is passed to both the log and the client error so the caller
                // can see which name clashed.
                TraceLogger.Error(
                    SystemsStateManagerErrorCodes.SystemStateManagerStateFileNameAlreadyExists.Message,
                    duplicateStateEx.Name);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateFileNameAlreadyExists,
                            duplicateStateEx.Name)));
            }
            catch (InvalidDistributionArchitectureCombinationException invalidDA)
            {
                // The rejected distribution and architecture pair are passed to the log and the
                // response as two format arguments, in that order.
                TraceLogger.Error(
                    SystemsStateManagerErrorCodes.SystemStateManagerInvalidDistributionArchitectureCombination.Message,
                    invalidDA.Distribution, invalidDA.Architecture);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(
                    new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidDistributionArchitectureCombination,
                        invalidDA.Distribution, invalidDA.Architecture)));
            }
            // Every catch has already sent an error response through request.SendResponse, so null
            // here means the reply is already written and must not be replaced.
            return null;
        }
        #endregion
        #region Delete
        /// <summary>
        /// Implementation of SystemsStateManagerWebService DeleteState API.
        /// 
        /// Request Handler will read and validate the request and delete the State
        /// and add entry to GitFileServer
        /// </summary>
        /// <param name="request"></param>
        /// <param name="id"></param>
        public void DeleteState(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request, string id)
        {
            try
            {
                // A null or empty id becomes a null list rather than a list holding an empty
                // string, so the facade receives no ids at all in that case.
                List<string> ids= string.IsNullOrEmpty(id) ? null : new List<string> { id };
                var result = _systemsStateManagerFacade.DeleteStates(ids);

                // The facade returns the ids it could not delete. If the requested id is among
                // them, the route is reported as not found and the repository refresh is skipped.
                if (result.Contains(id))
                {
                    TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound.Message);
                    request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound)));
                    return;
                }
                // The refresh runs only when the single state was actually removed.
                SystemStateHelpers.UpdateGitFileServer(_saltRunner, TraceLogger);
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
        }
        /// <summary>
        /// Implementation of SystemsStateManagerWebService DeleteStates API.
        /// 
        /// Request Handler will read and validate the request and delete the States
        /// and add entry to GitFileServer
        /// </summary>
        /// <param name="request"></param>
        /// <param name="stateIDs"></param>
        public PartialSuccessResponse DeleteStates(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request,
            [HttpRequestData] List<string> stateIDs)
        {
            try
            {
                // Partial success is answered by the handler itself, so the refresh runs whenever
                // the handler returns, even if only some of the ids were deleted.
                var result = DeleteStatesRequestHandler.Handle(request, _systemsStateManagerFacade, stateIDs);
                SystemStateHelpers.UpdateGitFileServer(_saltRunner, TraceLogger);
                return result;
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(
                    new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            // Reached only after the invalid argument response has been sent.
            return null;
        }
        #endregion
        #region Get
        /// <summary>
        /// Implementation of SystemsStateManagerWebService ExportState API.
        /// 
        /// Request Handler will read and validate the request and Exports the State.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="stateInfo"></param>
        /// <returns></returns>
        public SkylineUtilities.WebServices.HttpResponse ExportState(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request,
            [HttpRequestData] ExportStateRequest stateInfo)
        {
            try
            {
                // Export only reads data, so no repository refresh follows.
                return ExportStateRequestHandler.Handle(request, _systemsStateManagerFacade, stateInfo);
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(
                    new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            catch (StateNotFoundException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound.Message);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound)));
            }
            return null;
        }

        /// <summary>
        /// Implementation of SystemsStateManagerWebService ExportStateFromSystem API.
        /// 
        /// Request Handler will read and validate the request and Exports the State of the system.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="systemInfo"></param>
        /// <returns></returns>
        public SkylineUtilities.WebServices.HttpResponse ExportStateFromSystem(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request,
            [HttpRequestData] ExportStateFromSystemRequest systemInfo)
        {
            try
            {
                // The handler receives the message service because exporting from a system needs
                // to talk to that system over the bus, not only to the datastore.
                return ExportStateFromSystemRequestHandler.Handle(request, MessageService, _systemsStateManagerFacade, systemInfo);
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(
                    new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            catch (SystemNotFoundException systemNotFoundEx)
            {
                // The unknown system id is included so the client error names the system that
                // could not be found.
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerSystemNotFound.Message,
                    systemNotFoundEx.Id);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(
                    new Error(SystemsStateManagerErrorCodes.SystemStateManagerSystemNotFound, systemNotFoundEx.Id)));
            }
            catch (InternalException)
            {
                TraceLogger.Error(SkylineErrorCodes.InternalServiceError.Message);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(new Error(SkylineErrorCodes.InternalServiceError)));
            }
            return null;
        }

        /// <summary>
        /// Implementation of SystemsStateManagerWebService GetState API.
        /// 
        /// Request Handle will read and validate the request and get the State info from the database.
        /// Then create a response with data and send back to the client.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public StateResponse GetState(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request, string id)
        {
            try
            {
                // Read-only request; nothing here changes the repository.
                return GetStateRequestHandler.Handle(request, _systemsStateManagerFacade, id);
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            catch (StateNotFoundException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound.Message);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound)));
            }
            return null;
        }

        /// <summary>
        /// Implementation of SystemsStateManagerWebService GetStateHistory API.
        /// 
        /// Request Handle will read and validate the request and get the State info from the database.
        /// Then create a response with data and send back to the client.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="id"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public StateHistoryResponse GetStateHistory(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request, string id,
            uint skip = 0, uint take = 1000)
        {
            try
            {
                //call the get state history request handler with the attributes and send the response
                return GetStateHistoryRequestHandler.Handle(request, _systemsStateManagerFacade, id, skip, take);
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            catch (StateNotFoundException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound.Message);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound)));
            }
            return null;
        }

        /// <summary>
        /// Implementation of SystemsStateManagerWebService GetStates API.
        /// 
        /// Request handler will read and validate the request and get the State info from the database.
        /// Then create a response with data and send back to the client.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="skip"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public StateDescriptionListResponse GetStates(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request, uint skip = 0,
            uint take = 1000)
        {
            // This call has no try block, so any exception from the handler or facade reaches the
            // caller of this method instead of being turned into an error response here.
            return GetStatesRequestHandler.Handle(request, _systemsStateManagerFacade, skip, take);
        }

        /// <summary>
        /// Implementation of SystemsStateManagerWebService GetStateVersion API.
        /// 
        /// Request handler will read and validate the request and get the State info from the database.
        /// Then create a response with data and send back to the client.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="id"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public StateResponse GetStateVersion(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request, string id,
            string version)
        {
            try
            {
                // Both id and version must identify an existing stored version, otherwise the not
                // found branch below answers the request.
                return GetStateVersionRequestHandler.Handle(request, _systemsStateManagerFacade, id, version);
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            catch (StateNotFoundException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound.Message);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound)));
            }
            return null;
        }
        #endregion
        #region Root endpoint handler
        /// <summary>
        /// Implementation of SystemsStateManagerWebService GetVersionInfo API.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public RootEndpointResponse HandleGetVersionInfo(IHttpRequest request)
        {
            // The version is the file version constant, not one read from the built assembly.
            return new RootEndpointResponse
            {
                Version = NationalInstruments.Internal.NIAssemblyInfo.FileVersion,
                V1 = new V1Operations(request.Data.Privileges)
            };
        }
        #endregion
        #region Import/Upload state
        /// <summary>
        /// Implementation of SystemsStateManagerWebService Import API
        /// 
        /// Request Handle will read and validate the request and do the import.
        /// Then create a response with data and send back to the client.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public StateResponse ImportState(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request)
        {
            try
            {
                // The state content comes from the request body and is parsed by the handler; the
                // refresh only runs after a successful import.
                var response = ImportStateRequestHandler.Handle(request, _systemsStateManagerFacade);
                SystemStateHelpers.UpdateGitFileServer(_saltRunner, TraceLogger);
                return response;
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            catch (StateInvalidYamlFormatException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidStateFile)));
            }
            catch (StateNotFoundException)
            {
                TraceLogger.Error(SkylineErrorCodes.InternalServiceError.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(new Error(SkylineErrorCodes.InternalServiceError)));
            }
            catch (DuplicateStateException duplicateStateEx)
            {
                TraceLogger.Error(
                    SystemsStateManagerErrorCodes.SystemStateManagerStateFileNameAlreadyExists.Message,
                    duplicateStateEx.Name);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateFileNameAlreadyExists,
                            duplicateStateEx.Name)));
            }
            catch (InvalidDistributionArchitectureCombinationException invalidDA)
            {
                TraceLogger.Error(
                    SystemsStateManagerErrorCodes.SystemStateManagerInvalidDistributionArchitectureCombination.Message,
                    invalidDA.Distribution, invalidDA.Architecture);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(
                    new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidDistributionArchitectureCombination,
                        invalidDA.Distribution, invalidDA.Architecture)));
            }

            return null;
        }
        #endregion
        #region ReplaceContent
        /// <summary>
        /// Implementation of SystemsStateManagerWebService ReplaceContent API.
        /// 
        /// Request handler will read and validate the request and update the State in the database.
        /// Then create a response with data and send back to the client.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public StateResponse ReplaceContent(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request)
        {
            try
            {
                // The request carries the state to be replaced; the refresh only runs after the
                // content is stored.
                var response = ReplaceStateContentRequestHandler.Handle(request, _systemsStateManagerFacade);
               
                //if the state belongs to a system version which is assigned at the moment then update the entry in git file server
               SystemStateHelpers.UpdateGitFileServer(_saltRunner, TraceLogger); 
                
                return response;
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            catch (StateInvalidYamlFormatException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidStateFile.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidStateFile)));
            }
            catch (StateNotFoundException notFoundEx)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerStateNotFoundConflict.Message,
                    notFoundEx.Id, notFoundEx.Version);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(new Error(
                        SystemsStateManagerErrorCodes.SystemStateManagerStateNotFoundConflict, notFoundEx.Id,
                        notFoundEx.Version)));
            }
            return null;
        }
        #endregion
        #region Revert state
        /// <summary>
        /// Implementation of SystemsStateManagerWebService RevertStateToVersion API.
        /// 
        /// Request handler will read and validate the request and revert the State in the database to the state with the given version.
        /// Then create a response with data and send back to the client.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="revertInformation"></param>
        public void RevertStateToVersion(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request,
            [HttpRequestData] RevertStateRequest revertInformation)
        {
            try
            {
                // The handler sends its own response on success, because this method returns
                // nothing.
                RevertStateToVersionRequestHandler.Handle(request, _systemsStateManagerFacade, revertInformation);

                //if the state belongs to a system version which is assigned at the moment then update the entry in git file server
                SystemStateHelpers.UpdateGitFileServer(_saltRunner, TraceLogger);
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            catch (StateNotFoundException notFoundEx)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerStateNotFoundConflict.Message,
                    notFoundEx.Id, notFoundEx.Version);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(new Error(
                        SystemsStateManagerErrorCodes.SystemStateManagerStateNotFoundConflict, notFoundEx.Id,
                        notFoundEx.Version)));
            }
            catch (DuplicateStateException duplicateStateEx)
            {
                TraceLogger.Error(
                    SystemsStateManagerErrorCodes.SystemStateManagerStateFileNameAlreadyExists.Message,
                    duplicateStateEx.Name);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateFileNameAlreadyExists,
                            duplicateStateEx.Name)));
            }
        }
        #endregion

        #region Update state
        /// <summary>
        /// Implementation of SystemsStateManagerWebService UpdateState API.
        /// 
        /// Request handler will read and validate the request and update the State in the database.
        /// Then create a response with data and send back to the client.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="patch"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public StateResponse UpdateState(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request,
            [HttpRequestData] StatePatchRequest patch, string id)
        {
            try
            {
                //call the update request handler and send back the response
                var response = UpdateStateRequestHandler.Handle(request, _systemsStateManagerFacade, patch, id);

                //if the state belongs to a system version which is assigned at the moment then update the entry in git file server
                SystemStateHelpers.UpdateGitFileServer(_saltRunner, TraceLogger);

                return response;
            }
            catch (InvalidArgumentException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument.Message);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidArgument)));
            }
            catch (StateNotFoundException)
            {
                TraceLogger.Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound.Message);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateRouteNotFound)));
            }
            catch (DuplicateStateException duplicateStateEx)
            {
                TraceLogger.Error(
                    SystemsStateManagerErrorCodes.SystemStateManagerStateFileNameAlreadyExists.Message,
                    duplicateStateEx.Name);
                request.SendResponse(
                    new SkylineUtilities.WebServices.HttpResponse(
                        new Error(SystemsStateManagerErrorCodes.SystemStateManagerStateFileNameAlreadyExists,
                            duplicateStateEx.Name)));
            }
            catch (InvalidDistributionArchitectureCombinationException invalidDA)
            {
                TraceLogger.Error(
                    SystemsStateManagerErrorCodes.SystemStateManagerInvalidDistributionArchitectureCombination.Message,
                    invalidDA.Distribution, invalidDA.Architecture);
                request.SendResponse(new SkylineUtilities.WebServices.HttpResponse(
                    new Error(SystemsStateManagerErrorCodes.SystemStateManagerInvalidDistributionArchitectureCombination,
                        invalidDA.Distribution, invalidDA.Architecture)));
            }
            return null;
        }
        #endregion
        #region Root endpoint handler with version
        /// <summary>
        /// Implementation of SystemsStateManagerWebService RootEndpointWithVersion API.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public V1Operations RootEndpointWithVersion(NationalInstruments.Skyline.SkylineUtilities.WebServices.IHttpRequest request, string version)
        {
            // Only the exact, case-sensitive string "v1" is accepted; any other version value gets
            // a not found response.
            if (version == "v1")
            {
                return new V1Operations(request.Data.Privileges);
            }
            request.SendResponse(
                new SkylineUtilities.WebServices.HttpResponse(new Error(WebServicesErrorCodes.NotFound)));
            // The not found response has already been sent, so null must not be turned into a
            // second reply.
            return null;
        }
        #endregion
        #endregion

        /// <summary>
        /// At the time of service shutdown, unsubscribe from all the message bus subscriptions.
        /// </summary>
        protected override void Shutdown()
        {
            // The service state moves to Stopping only when an HTTP handler exists. The handler
            // stops before the base class shuts down, so no new requests arrive while the service
            // shuts down.
            if (_httpHandler!=null)
            {
                CurrentState = ServiceState.Stopping;
                _httpHandler.Shutdown();
            }
            base.Shutdown();
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls release the HTTP handler only once. The base
            // class is still called every time so its own cleanup runs.
            if (disposing && !_disposed)
            {
                _httpHandler?.Dispose();
                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
