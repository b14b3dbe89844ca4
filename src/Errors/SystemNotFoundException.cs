using System;

namespace NationalInstruments.Skyline.SystemsStateManager.Errors
{
    /// <summary>
    /// Thrown when the systems-management service knows no system with the given id.
    /// </summary>
    public class SystemNotFoundException : Exception
    {
        public SystemNotFoundException(string id)
        {
            Id = id;
        }

        /// <summary>
        /// Gets the id of the system that was not found.
        /// </summary>
        public string Id { get; }
    }
}
