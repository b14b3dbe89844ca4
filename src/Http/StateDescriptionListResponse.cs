using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using Newtonsoft.Json;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class StateDescriptionListResponse 
  {
    
    /// <summary>
    /// Total number of states, including those that don't match the filter / query parameters, used for pagination.
    /// </summary>
    /// <value>Total number of states, including those that don't match the filter / query parameters, used for pagination.</value>
    [JsonProperty("totalCount", Required = Required.Always)]
    public int TotalCount { get; set; }

    /// <summary>
    /// List of state metadata to support querying and selection.
    /// </summary>
    /// <value>List of state metadata to support querying and selection.</value>
    [JsonProperty("states", Required = Required.Always)]
    public List<StateMetadata> States { get; set; }

  }
}
