using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class StateIDVersionPair 
	{
    
    /// <summary>
    /// Unique ID to reference a particular state.
    /// </summary>
    /// <value>Unique ID to reference a particular state.</value>
    [JsonProperty("stateID", Required = Required.Always)]
    public string StateID { get; set; }
    
    /// <summary>
    /// Unique ID to reference a particular revision of a particular state, if not given, the latest state is returned.
    /// </summary>
    /// <value>Unique ID to reference a particular revision of a particular state, if not given, the latest state is returned.</value>
    [JsonProperty("stateVersion")]
    public string StateVersion { get; set; }

  }
}
