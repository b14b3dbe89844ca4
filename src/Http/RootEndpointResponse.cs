using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using Newtonsoft.Json;
using System.CodeDom.Compiler;
using System.Net.Http;
using System.Net.Http.Headers;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class RootEndpointResponse 
  {
    /// <summary>
    /// Gets or Sets V1
    /// </summary>
    [JsonProperty("v1")]
    public V1Operations V1 { get; set; }

    /// <summary>
    /// Gets or Sets Version
    /// </summary>
    [JsonProperty("version")]
    public string Version { get; set; }

  }
}
