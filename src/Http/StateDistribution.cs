using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
    /// <summary>
    /// The distribution of the system state.
    /// </summary>
    [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StateDistribution
    {
        /// <summary>
        /// Enum NiLinuxrt for NI_LINUXRT
        /// </summary>
        [EnumMember(Value = @"NI_LINUXRT")]
        NiLinuxrt,

        /// <summary>
        /// Enum NiLinuxrtNxg for NI_LINUXRT_NXG
        /// </summary>
        [EnumMember(Value = @"NI_LINUXRT_NXG")]
        NiLinuxrtNxg,

        /// <summary>
        /// Enum Windows for WINDOWS
        /// </summary>
        [EnumMember(Value = @"WINDOWS")]
        Windows
    }
}
