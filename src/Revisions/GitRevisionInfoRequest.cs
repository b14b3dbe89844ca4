namespace NationalInstruments.Skyline.SystemsStateManager.Revisions
{
    /// <summary>
    /// Class to describe the information needed by the GitRevisonProvider to return the desired file.
    /// </summary>
    public class GitRevisionInfoRequest
    {
        /// <summary>
        /// Gets or sets the  the id for the version we want to get.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the version we want to get information from.
        /// </summary>
        public string Version { get; set; }
    }
}
