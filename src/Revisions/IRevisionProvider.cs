using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using NationalInstruments.Skyline.DataStore.Providers.Git;
using NationalInstruments.Skyline.SystemsStateManager.Model;

namespace NationalInstruments.Skyline.SystemsStateManager.Revisions
{
    /// <summary>
    /// Contract for managing the system state revisions.
    /// </summary>
    public interface IRevisionProvider
    {
        /// <summary>
        /// Gets all the revisions for the target 
        /// </summary>
        /// <param name="stateId">The unique identifier of the specified system state</param>
        /// <returns>An IEnumerable of revisions based on the state id are returned.</returns>
        IEnumerable<SystemStateHistoryEntry> GetHistory(string stateId);
        
        /// <summary>
        /// Gets the specific version of the system state.
        /// </summary>
        /// <param name="stateId">The unique identifier of the specified system state</param>
        /// <param name="stateVersion">The version of the system state needed</param>
        /// <returns>The specific version of the system state as a StringItem</returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        StringItem GetStateVersion(string stateId, string stateVersion = null);
    }
}
