using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class ExportStateRequest 
	{
    
    /// <summary>
    /// Gets or Sets Inline
    /// </summary>
    [Newtonsoft.Json.JsonProperty("inline")]
    public bool? Inline { get; set; }
    
    /// <summary>
    /// State to be exported
    /// </summary>
    /// <value>State to be exported</value>
    [JsonProperty("state", Required = Required.Always)]
    public StateIDVersionPair State { get; set; }

  }
}
