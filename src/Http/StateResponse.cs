using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class StateResponse 
	{
    
    /// <summary>
    /// Unique ID to reference a particular state.
    /// </summary>
    /// <value>Unique ID to reference a particular state.</value>
    [JsonProperty("id", Required = Required.Always)]
    public string Id { get; set; }

    /// <summary>
    /// Name of the Systems State to be displayed.
    /// </summary>
    /// <value>Name of the Systems State to be displayed.</value>
    [JsonProperty("name", Required = Required.Always)]
    public string Name { get; set; }
    
    /// <summary>
    /// File name, primarily used for export and import.
    /// </summary>
    /// <value>File name, primarily used for export and import.</value>
    [JsonProperty("fileName", Required = Required.Always)]
    public string FileName { get; set; }
    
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
    /// Timestamp the Systems State was first created, used for sorting purposes.
    /// </summary>
    /// <value>Timestamp the Systems State was first created, used for sorting purposes.</value>
    [JsonProperty("createdTimestamp", Required = Required.Always)]
    public DateTime CreatedTimestamp { get; set; }
    
    /// <summary>
    /// Timestamp the Systems State was last updated, used for sorting purposes.
    /// </summary>
    /// <value>Timestamp the Systems State was last updated, used for sorting purposes.</value>
    [JsonProperty("lastUpdatedTimestamp", Required = Required.Always)]
    public DateTime LastUpdatedTimestamp { get; set; }

    /// <summary>
    /// Flag to show if the Systems State contains atypical operations.
    /// </summary>
    /// <value>Flag to show if the Systems State contains atypical operations.</value>
    [JsonProperty("containsExtraOperations")]
    public bool ContainsExtraOperations { get; set; }

    /// <summary>
    /// Additional packages to pre-install when the state is applied.
    /// </summary>
    /// <value>Additional packages to pre-install when the state is applied.</value>
    [JsonProperty("packages")]
    public List<Package> Packages { get; set; }

    /// <summary>
    /// Additional feeds to download packages from.
    /// </summary>
    /// <value>Additional feeds to download packages from.</value>
    [JsonProperty("feeds")]
    public List<Feed> Feeds { get; set; }

  }
}
