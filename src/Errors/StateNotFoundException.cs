using System;

namespace NationalInstruments.Skyline.SystemsStateManager.Errors
{
    /// <summary>
    /// Thrown when a state, or the requested version of it, does not exist.
    /// </summary>
    public class StateNotFoundException : Exception
    {
        public StateNotFoundException(string id) : this(id, null)
        {
        }

        public StateNotFoundException(string id, string version)
        {
            Id = id;
            Version = version;
        }

        /// <summary>
        /// Gets the id of the state that was not found.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets the version that was not found, or null when no version was named.
        /// </summary>
        public string Version { get; }
    }
}
