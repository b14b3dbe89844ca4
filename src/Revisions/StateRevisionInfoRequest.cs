namespace NationalInstruments.Skyline.SystemsStateManager.Revisions
{
    /// <summary>
    /// Class to describe the information needed to request a specific revision of a state.
    /// </summary>
    public class StateRevisionInfoRequest
    {
        /// <summary>
        /// Gets or sets the id of the state.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the version of the state.
        /// </summary>
        public string Version { get; set; }
    }
}
