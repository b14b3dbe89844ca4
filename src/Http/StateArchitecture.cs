using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
    /// <summary>
    /// The architecture of the system state.
    /// </summary>
    [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StateArchitecture
    {
        /// <summary>
        /// Enum Arm for ARM
        /// </summary>
        [EnumMember(Value = @"ARM")]
        Arm,

        /// <summary>
        /// Enum X64 for X64
        /// </summary>
        [EnumMember(Value = @"X64")]
        X64,

        /// <summary>
        /// Enum X86 for X86
        /// </summary>
        [EnumMember(Value = @"X86")]
        X86
    }
}
