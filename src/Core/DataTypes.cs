namespace NationalInstruments.Skyline.SystemsStateManager.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using HttpDataTypes = NationalInstruments.Skyline.SystemsStateManager.Http;

    /// <summary>
    /// Distributions and architectures supported by the SystemsStateManager models
    /// </summary>
    public static class DataTypes
    {
        /// <summary>
        /// State architecture enumeration.
        /// </summary>
        public enum StateArchitecture
        {
            /// <summary>
            /// ARM architecture
            /// </summary>
            Arm,

            /// <summary>
            /// x64 architecture
            /// </summary>
            X64,

            /// <summary>
            /// x86 architecture
            /// </summary>
            X86
        }

        /// <summary>
        /// State distribution enumeration.
        /// </summary>
        public enum StateDistribution
        {
            /// <summary>
            /// NI Linux RT distribution
            /// </summary>
            NiLinuxRt,

            /// <summary>
            /// NI Linux RT next gen based distribution
            /// </summary>
            NiLinuxRtNextGen,

            /// <summary>
            /// Windows distribution
            /// </summary>
            Windows
        }

        /// <summary>
        /// StateDistribution from HTTP to model types.
        /// </summary>
        internal static readonly Dictionary<HttpDataTypes.StateDistribution, StateDistribution> HttpToModelStateDistribution =
            new Dictionary<HttpDataTypes.StateDistribution, StateDistribution>
                {
                    { HttpDataTypes.StateDistribution.NiLinuxrt,  StateDistribution.NiLinuxRt },
                    { HttpDataTypes.StateDistribution.NiLinuxrtNxg,  StateDistribution.NiLinuxRtNextGen },
                    { HttpDataTypes.StateDistribution.Windows, StateDistribution.Windows },
                };

        /// <summary>
        /// StateArchitecture from HTTP to model types.
        /// </summary>
        internal static readonly Dictionary<HttpDataTypes.StateArchitecture, StateArchitecture> HttpToModelStateArchitecture =
            new Dictionary<HttpDataTypes.StateArchitecture, StateArchitecture>
                    {
                        { HttpDataTypes.StateArchitecture.Arm, StateArchitecture.Arm },
                        { HttpDataTypes.StateArchitecture.X64, StateArchitecture.X64 },
                        { HttpDataTypes.StateArchitecture.X86, StateArchitecture.X86 }
                    };
    }
}
