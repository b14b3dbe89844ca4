using System.Collections.Generic;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class StateHistoryResponse 
	{
    
    /// <summary>
    /// Total number of versions, including versions that don't match the filter / query parameters, used for pagination.
    /// </summary>
    /// <value>Total number of versions, including versions that don't match the filter / query parameters, used for pagination.</value>
    [JsonProperty("totalCount", Required = Required.Always)]
    public int TotalCount { get; set; }
    
    /// <summary>
    /// List of version and changeDescription pairs
    /// </summary>
    /// <value>List of version and changeDescription pairs</value>
    [JsonProperty("versions", Required = Required.Always)]
    public List<StateVersion> Versions { get; set; }

  }
}
