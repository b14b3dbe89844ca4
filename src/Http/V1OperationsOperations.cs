using NationalInstruments.Skyline.SkylineUtilities.Http;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class V1OperationsOperations 
  {
    /// <summary>
    /// Gets or Sets GetStates
    /// </summary>
    [JsonProperty("getStates")]
    public Operation GetStates { get; set; }

    /// <summary>
    /// Gets or Sets CreateOrUpdateStates
    /// </summary>
    [JsonProperty("createOrUpdateStates")]
    public Operation CreateOrUpdateStates { get; set; }

    /// <summary>
    /// Gets or Sets DeleteStates
    /// </summary>
    [JsonProperty("deleteStates")]
    public Operation DeleteStates { get; set; }

  }
}
