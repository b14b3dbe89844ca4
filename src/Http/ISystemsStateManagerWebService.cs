using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Net;
using NationalInstruments.Skyline.SkylineUtilities.WebServices;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
    /// <summary>
    /// systems-state-manager
    /// </summary>
    [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
    public interface ISystemsStateManagerWebService
    {
        /// <summary>
        /// Create a new state.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="state">State to create.</param>
        /// <returns>The state response</returns>
        [HttpResponseData(HttpStatusCode.Created)]
        StateResponse CreateState(IHttpRequest request, [HttpRequestData] StateRequest state);

        /// <summary>
        /// Delete a state.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="id">System State ID</param>
        [HttpResponseData(HttpStatusCode.NoContent)]
        void DeleteState(IHttpRequest request, string id);

        /// <summary>
        /// Delete states.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="stateIDs">Delete states with these state IDs.</param>
        /// <returns>The list of state IDs that were deleted.</returns>
        [HttpResponseData(HttpStatusCode.OK)]
        PartialSuccessResponse DeleteStates(IHttpRequest request, [HttpRequestData] List<string> stateIDs);

        /// <summary>
        /// Generate a file containing this state's metadata and content.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="stateInfo">State information used to export the target system's state.</param>
        /// <returns>The file containing exported state</returns>
        HttpResponse ExportState(IHttpRequest request, [HttpRequestData] ExportStateRequest stateInfo);

        /// <summary>
        /// Export system's state.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="systemInfo">System information used to export the target system's state.</param>
        /// <returns>The file containing exported state</returns>
        HttpResponse ExportStateFromSystem(IHttpRequest request, [HttpRequestData] ExportStateFromSystemRequest systemInfo);

        /// <summary>
        /// Get a state.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="id">System State ID</param>
        /// <returns>The state response</returns>
        [HttpResponseData(HttpStatusCode.OK)]
        StateResponse GetState(IHttpRequest request, string id);

        /// <summary>
        /// Get the revision history of a state.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="id">System State ID</param>
        /// <param name="skip">Number of state entries to skip before captuing the results.</param>
        /// <param name="take">Number of states entries to capture after skipping.</param>
        /// <returns>The state history response</returns>
        [HttpResponseData(HttpStatusCode.OK)]
        StateHistoryResponse GetStateHistory(IHttpRequest request, string id, uint skip = 0U, uint take = 1000U);

        /// <summary>
        /// Get a specified version of a state.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="id">System State ID</param>
        /// <param name="version">Version of state</param>
        /// <returns>The state response</returns>
        [HttpResponseData(HttpStatusCode.OK)]
        StateResponse GetStateVersion(IHttpRequest request, string id, string version);

        /// <summary>
        /// Get a list of states.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="skip">Number of state entries to skip before captuing the results.</param>
        /// <param name="take">Number of states entries to capture after skipping.</param>
        /// <returns>The state description list response</returns>
        [HttpResponseData(HttpStatusCode.OK)]
        StateDescriptionListResponse GetStates(IHttpRequest request, uint skip = 0U, uint take = 1000U);

        /// <summary>
        /// Get links to all endpoints and shared schemas.
        /// </summary>
        /// <param name="request"></param>
        /// <returns>The root response</returns>
        [HttpResponseData(HttpStatusCode.OK)]
        RootEndpointResponse HandleGetVersionInfo(IHttpRequest request);

        /// <summary>
        /// Import a state from a file.
        /// </summary>
        /// <param name="request"></param>
        /// <returns>The state response</returns>
        [HttpResponseData(HttpStatusCode.Created)]
        StateResponse ImportState(IHttpRequest request);

        /// <summary>
        /// Replace a state's content.
        /// </summary>
        /// <param name="request"></param>
        /// <returns>The state response</returns>
        [HttpResponseData(HttpStatusCode.OK)]
        StateResponse ReplaceContent(IHttpRequest request);

        /// <summary>
        /// Revert a system state to a specified version.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="revertInformation">Information to indicate how the state should be reverted.</param>
        [HttpResponseData(HttpStatusCode.NoContent)]
        void RevertStateToVersion(IHttpRequest request, [HttpRequestData] RevertStateRequest revertInformation);

        /// <summary>
        /// Get operations of v1 API.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="version">API version with format vMajor.Minor.Revision.</param>
        /// <returns>The v1 operation links</returns>
        [HttpResponseData(HttpStatusCode.OK)]
        V1Operations RootEndpointWithVersion(IHttpRequest request, string version);

        /// <summary>
        /// Update a system state.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="patch"></param>
        /// <param name="id">System State ID</param>
        /// <returns>The state response</returns>
        [HttpResponseData(HttpStatusCode.OK)]
        StateResponse UpdateState(IHttpRequest request, [HttpRequestData] StatePatchRequest patch, string id);
    }
}
