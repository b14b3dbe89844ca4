using System;
namespace NationalInstruments.Skyline.SystemsStateManager.Model
{
    /// <summary>
    /// Definition of history list entries.
    /// </summary>
    public class SystemStateHistoryEntry
    {
        /// <summary>
        /// Version to reference the revision of a particular state.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Description of the change between states.
        /// </summary>
        public string ChangeDescription { get; set; }
    }
}
