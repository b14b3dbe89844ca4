using Newtonsoft.Json;
using System.ComponentModel;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  /// <summary>
  /// Additional feed to download packages from.
  /// </summary>
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class Feed 
	{
    
    /// <summary>
    /// Name of the additional feed.
    /// </summary>
    /// <value>Name of the additional feed.</value>
    [JsonProperty("name", Required = Required.Always)]
    public string Name { get; set; }
    
    /// <summary>
    /// URL of the additional feed.
    /// </summary>
    /// <value>URL of the additional feed.</value>
    [JsonProperty("url", Required = Required.Always)]
    public string Url { get; set; }
    
    /// <summary>
    /// Flag to show if the feed is enabled or disabled.
    /// </summary>
    /// <value>Flag to show if the feed is enabled or disabled.</value>
    [JsonProperty("enabled", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(true)]
    public bool Enabled { get; set; }
    
    /// <summary>
    /// Flag to show if the required packages available in the feed are compressed or not.
    /// </summary>
    /// <value>Flag to show if the required packages available in the feed are compressed or not.</value>
    [JsonProperty("compressed", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(false)]
    public bool Compressed { get; set; }

  }
}
