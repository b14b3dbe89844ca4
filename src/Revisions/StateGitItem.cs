using LibGitBlob = LibGit2Sharp.Blob;

namespace NationalInstruments.Skyline.SystemsStateManager.Revisions
{
    /// <summary>
    /// Holds a state file as stored at a specific commit of the repository.
    /// </summary>
    internal class StateGitItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StateGitItem"/> class.
        /// </summary>
        /// <param name="id">The id of the state.</param>
        /// <param name="version">The version of the state.</param>
        /// <param name="message">The commit message.</param>
        /// <param name="content">The content of the state file.</param>
        public StateGitItem(string id, string version, string message, LibGitBlob content)
        {
            // Content is the repository blob itself and not its text, so the text is read only
            // when a caller asks for it.
            Id = id;
            Version = version;
            CommitMessage = message;
            Content = content;
        }

        /// <summary>
        /// Gets or sets the id of the state.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the version of the state.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the commit message.
        /// </summary>
        public string CommitMessage { get; set; }

        /// <summary>
        /// Gets or sets the content of the state file.
        /// </summary>
        public LibGitBlob Content { get; set; }
    }
}
