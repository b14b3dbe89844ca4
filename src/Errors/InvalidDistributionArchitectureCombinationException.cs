using System;

namespace NationalInstruments.Skyline.SystemsStateManager.Errors
{
    /// <summary>
    /// Thrown when a distribution and an architecture do not go together.
    /// </summary>
    public class InvalidDistributionArchitectureCombinationException : Exception
    {
        public InvalidDistributionArchitectureCombinationException(string distribution, string architecture)
        {
            Distribution = distribution;
            Architecture = architecture;
        }

        /// <summary>
        /// Gets the rejected distribution.
        /// </summary>
        public string Distribution { get; }

        /// <summary>
        /// Gets the rejected architecture.
        /// </summary>
        public string Architecture { get; }
    }
}
