using System;

namespace NationalInstruments.Skyline.SystemsStateManager.Errors
{
    /// <summary>
    /// Thrown when a state's file name is already taken by another state.
    /// </summary>
    public class DuplicateStateException : Exception
    {
        public DuplicateStateException(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Gets the name that clashed.
        /// </summary>
        public string Name { get; }
    }
}
