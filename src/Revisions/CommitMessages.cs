namespace NationalInstruments.Skyline.SystemsStateManager.Revisions
{
    /// <summary>
    /// Provides a set of helper methods to generate commit messages.
    /// </summary>
    public static class CommitMessages
    {
        /// <summary>
        /// Returns a commit message that indicates a specified state was created.
        /// </summary>
        /// <param name="stateName">Name of the state</param>
        /// <returns>Commit message for the state creation event</returns>
        public static string StateCreated(string stateName)
        {
            // These strings become commit messages and are shown back to users as the change
            // descriptions in state history.
            return string.Format("State {0} was created", stateName);
        }

        /// <summary>
        /// Returns a commit message that indicates a specified state was imported.
        /// </summary>
        /// <param name="stateName">Name of the state</param>
        /// <returns>Commit message for the state importation event</returns>
        public static string StateImported(string stateName)
        {
            return string.Format("State {0} was imported", stateName);
        }

        /// <summary>
        /// Returns a commit message that indicates a state name was changed.
        /// </summary>
        /// <param name="oldName">Old name of the state</param>
        /// <param name="newName">New name of the state</param>
        /// <returns>Commit message for the state renamed event</returns>
        public static string StateRenamed(string oldName, string newName)
        {
            return string.Format("State {0} renamed to {1}", oldName, newName);
        }

        /// <summary>
        /// Returns a commit message that indicates a state was reverted.
        /// </summary>
        /// <param name="changeDescription">Commit message at the revered state</param>
        /// <returns>Commit message for the state reverted event</returns>
        public static string StateReverted(string changeDescription)
        {
            // A revert stores the message of the restored commit behind this prefix, so repeated
            // reverts nest the prefix, for example "[Rollback] [Rollback] State x was imported".
            return string.Format("[Rollback] {0}", changeDescription);
        }
    }
}
