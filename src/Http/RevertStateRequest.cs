using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class RevertStateRequest 
	{
    
    /// <summary>
    /// Unique ID to reference a particular state.
    /// </summary>
    /// <value>Unique ID to reference a particular state.</value>
    [JsonProperty("id", Required = Required.Always)]
    public string Id { get; set; }
    
    /// <summary>
    /// Unique ID to reference a particular revision of a particular state.
    /// </summary>
    /// <value>Unique ID to reference a particular revision of a particular state.</value>
    [JsonProperty("version", Required = Required.Always)]
    public string Version { get; set; }

  }
}
