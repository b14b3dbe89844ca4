using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class StateVersion 
	{
    
    /// <summary>
    /// Unique ID to reference a particular revision of a particular state.
    /// </summary>
    /// <value>Unique ID to reference a particular revision of a particular state.</value>
    [JsonProperty("version", Required = Required.Always)]
    public string Version { get; set; }
    
    /// <summary>
    /// Description of the change between states.
    /// </summary>
    /// <value>Description of the change between states.</value>
    [JsonProperty("description")]
    public string Description { get; set; }

  }
}
