using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class Package 
	{
    
    /// <summary>
    /// Name of the package.
    /// </summary>
    /// <value>Name of the package.</value>
    [JsonProperty("name", Required = Required.Always)]
    public string Name { get; set; }
    
    /// <summary>
    /// Version of the package.
    /// </summary>
    /// <value>Version of the package.</value>
    [JsonProperty("version")]
    public string Version { get; set; }

  }
}
