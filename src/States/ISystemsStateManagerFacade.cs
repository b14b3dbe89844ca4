using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NationalInstruments.Skyline.DataStore.Providers.Git;
using static NationalInstruments.Skyline.SystemsStateManager.Core.DataTypes;
using NationalInstruments.Skyline.SystemsStateManager.Model;

namespace NationalInstruments.Skyline.SystemsStateManager.States
{
    /// <summary>
    /// Contract for the internals of the system states manager.
    /// </summary>
    public interface ISystemsStateManagerFacade
    {
        /// <summary>
        /// Creates a new system state based on the parameters provided.
        /// </summary>
        /// <param name="name">The name of the state file that represents the system state.</param>
        /// <param name="description">A description detailing the system state.</param>
        /// <param name="distribution">The distribution of the system state.</param>
        /// <param name="architecture">The architecture of the system state.</param>
        /// <param name="feeds">A list of opkg feeds.</param>
        /// <param name="packages">A list of packages to remove</param>
        /// <returns>The id of the system state that was just created.</returns>
        string CreateState(
            string name,
            string description,
            StateDistribution distribution,
            StateArchitecture architecture,
            IEnumerable<Feed> feeds,
            IEnumerable<Package> packages);

        /// <summary>
        /// Deletes system states.
        /// </summary>
        /// <param name="ids">System state ID collection</param>
        /// <returns>Collection of system state IDs that were successfully deleted.</returns>
        IEnumerable<string> DeleteStates(IEnumerable<string> ids);

        /// <summary>
        /// Exports a system state file.
        /// </summary>
        /// <param name="id">The id of the state file.</param>
        /// <param name="version">The desired version of the file.</param>
        /// <returns>A StringItem representing the system state file.</returns>
        StringItem ExportStateContent(string id, string version);

        /// <summary>
        /// Gets the entire revision history for a system state.
        /// </summary>
        /// <param name="id">The id of the state.</param>
        /// <param name="skip">Number of states entries to skip before captuing the results.</param>
        /// <param name="take">Number of states entries to capture after skipping.</param>
        /// <returns>A SystemStateHistory containing each system state's metadata</returns>
        SystemStateHistory GetStateHistory(string id, uint skip, uint take);

        /// <summary>
        /// Gets the specified version of the system state.
        /// </summary>
        /// <param name="id">The id of the state.</param>
        /// <param name="version">The version of the state to get (optional).</param>
        /// <returns>A SystemState containing the specified version of the system state.</returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        SystemState GetState(string id, string version = null);

        /// <summary>
        /// Gets the state metadata for a system state.
        /// </summary>
        /// <param name="id">The id of the state.</param>
        SystemStateEntry GetStateMetadata(string id);

        /// <summary>
        /// Returns a list of states along with their associated metadata.
        /// </summary>
        /// <param name="skip">Number of states entries to skip before captuing the results.</param>
        /// <param name="take">Number of states entries to capture after skipping.</param>
        /// <returns>A IEnumerable of SystemStateEntry</returns>
        IEnumerable<SystemStateEntry> GetStatesMetadata(int skip, int take);

        /// <summary>
        /// Returns a count of the number of system states registered with the server. 
        /// </summary>
        /// <returns>Count of the number of system states.</returns>
        int GetStatesCount();

        /// <summary>
        /// Imports a state's content. 
        /// NOTE: Only supports linux distributions.
        /// </summary>
        /// <param name="name">The name of the state file that represents the system state.</param>
        /// <param name="description">A description detailing the system state.</param>
        /// <param name="distribution">The distribution of the system state.</param>
        /// <param name="architecture">The architecture of the system state.</param>
        /// <param name="rawData">The raw state content data.</param>
        /// <returns>The id of the system state that was just imported.</returns>
        string ImportState(
            string name,
            string description,
            StateDistribution distribution,
            StateArchitecture architecture,
            string rawData);

        /// <summary>
        /// Replaces a state's content.
        /// </summary>
        /// <param name="id">System state ID</param>
        /// <param name="rawData">The raw state content data.</param> 
        /// <param name="changeDescription">Description of state content change.</param>
        /// <returns>A SystemState containing the specified system state.</returns>
        SystemState ReplaceStateContent(string id, string rawData, string changeDescription);

        /// <summary>
        /// Revert a system state to a specified version.
        /// </summary>
        /// <param name="id">System State ID</param> 
        /// <param name="version">Version of state</param>
        void RevertStateToVersion(string id, string version);

        /// <summary>
        /// Update a system state's contents.
        /// </summary>
        /// <param name="id">System State ID</param> 
        /// <param name="changes">Dictionary of properties to update and their update values</param>
        /// <returns>Current updated system state</returns>
        SystemState UpdateState(string id, Dictionary<string, object> changes);
    }
}
