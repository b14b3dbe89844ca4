using System;

namespace NationalInstruments.Skyline.SystemsStateManager.Errors
{
    /// <summary>
    /// Thrown when a state file is valid YAML but its content cannot be used as a state.
    /// </summary>
    public class UnsupportedStateException : Exception
    {
        public UnsupportedStateException()
        {
        }

        public UnsupportedStateException(Exception inner) : base(inner?.Message, inner)
        {
        }
    }
}
