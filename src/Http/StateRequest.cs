using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class StateRequest 
	{
    
    /// <summary>
    /// Name of the Systems State to be displayed.
    /// </summary>
    /// <value>Name of the Systems State to be displayed.</value>
    [JsonProperty("name", Required = Required.Always)]
    public string Name { get; set; }
    
    /// <summary>
    /// Description of the Systems State.
    /// </summary>
    /// <value>Description of the Systems State.</value>
    [JsonProperty("description")]
    public string Description { get; set; }
    
    /// <summary>
    /// Gets or Sets Distribution
    /// </summary>
    [JsonProperty("distribution", Required = Required.Always)]
    public StateDistribution Distribution { get; set; }
    
    /// <summary>
    /// Gets or Sets Architecture
    /// </summary>
    [JsonProperty("architecture", Required = Required.Always)]
    public StateArchitecture Architecture { get; set; }
    
    /// <summary>
    /// Additional feeds to download packages from.
    /// </summary>
    /// <value>Additional feeds to download packages from.</value>
    [JsonProperty("feeds")]
    public List<Feed> Feeds { get; set; }
    
    /// <summary>
    /// Additional packages to pre-install when the state is applied.
    /// </summary>
    /// <value>Additional packages to pre-install when the state is applied.</value>
    [JsonProperty("packages")]
    public List<Package> Packages { get; set; }

  }
}
