using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class ExportStateFromSystemRequest 
	{
    
    /// <summary>
    /// Gets or Sets Inline
    /// </summary>
    [Newtonsoft.Json.JsonProperty("inline")]
    public bool? Inline { get; set; }
    
    /// <summary>
    /// SystemID to export the current state of the system from.
    /// </summary>
    /// <value>SystemID to export the current state of the system from.</value>
    [JsonProperty("systemID", Required = Required.Always)]
    public string SystemID { get; set; }

  }
}
