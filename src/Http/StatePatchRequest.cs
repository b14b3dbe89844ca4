using System.Collections.Generic;
using Newtonsoft.Json;
using System.ComponentModel;
using System.CodeDom.Compiler;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class StatePatchRequest 
	{
    private string _name;
    private string _description;
    private StateDistribution? _distribution;
    private StateArchitecture? _architecture;
    private List<Feed> _feeds;
    private List<Package> _packages;
    private string _changeDescription;

    /// <summary>
    /// Gets or Sets IsNameSet
    /// </summary>
    [JsonIgnore]
    public bool IsNameSet { get; private set; }

    /// <summary>
    /// Name of the Systems State to be displayed.
    /// </summary>
    /// <value>Name of the Systems State to be displayed.</value>
    [Newtonsoft.Json.JsonProperty("name")]
    public string Name
    {
       get
      {
        return _name;
      }
      set
      {
        _name = value;
        IsNameSet = true;
      }
    }
    
    /// <summary>
    /// Gets or Sets IsDescriptionSet
    /// </summary>
    [JsonIgnore]
    public bool IsDescriptionSet { get; private set; }

    /// <summary>
    /// Description of the Systems State.
    /// </summary>
    /// <value>Description of the Systems State.</value>
    [Newtonsoft.Json.JsonProperty("description")]
    public string Description
    {
       get
      {
        return _description;
      }
      set
      {
        _description = value;
        IsDescriptionSet = true;
      }
    }
    
    /// <summary>
    /// Gets or Sets IsDistributionSet
    /// </summary>
    [JsonIgnore]
    public bool IsDistributionSet { get; private set; }
    
    /// <summary>
    /// Gets or Sets Distribution
    /// </summary>
    [Newtonsoft.Json.JsonProperty("distribution")]
    public StateDistribution? Distribution
    {
       get
      {
        return _distribution;
      }
      set
      {
        _distribution = value;
        IsDistributionSet = true;
      }
    }
    
    /// <summary>
    /// Gets or Sets IsArchitectureSet
    /// </summary>
    [JsonIgnore]
    public bool IsArchitectureSet { get; private set; }
    
    /// <summary>
    /// Gets or Sets Architecture
    /// </summary>
    [Newtonsoft.Json.JsonProperty("architecture")]
    public StateArchitecture? Architecture
    {
       get
      {
        return _architecture;
      }
      set
      {
        _architecture = value;
        IsArchitectureSet = true;
      }
    }
    
    /// <summary>
    /// Gets or Sets IsFeedsSet
    /// </summary>
    [JsonIgnore]
    public bool IsFeedsSet { get; private set; }

    /// <summary>
    /// Additional feeds to download packages from.
    /// </summary>
    /// <value>Additional feeds to download packages from.</value>
    [Newtonsoft.Json.JsonProperty("feeds")]
    public List<Feed> Feeds
    {
       get
      {
        return _feeds;
      }
      set
      {
        _feeds = value;
        IsFeedsSet = true;
      }
    }
    
    /// <summary>
    /// Gets or Sets IsPackagesSet
    /// </summary>
    [JsonIgnore]
    public bool IsPackagesSet { get; private set; }

    /// <summary>
    /// Additional packages to pre-install when the state is applied.
    /// </summary>
    /// <value>Additional packages to pre-install when the state is applied.</value>
    [Newtonsoft.Json.JsonProperty("packages")]
    public List<Package> Packages
    {
       get
      {
        return _packages;
      }
      set
      {
        _packages = value;
        IsPackagesSet = true;
      }
    }
    
    /// <summary>
    /// Gets or Sets IsChangeDescriptionSet
    /// </summary>
    [JsonIgnore]
    public bool IsChangeDescriptionSet { get; private set; }

    /// <summary>
    /// Description of the change between states.
    /// </summary>
    /// <value>Description of the change between states.</value>
    [Newtonsoft.Json.JsonProperty("changeDescription")]
    public string ChangeDescription
    {
       get
      {
        return _changeDescription;
      }
      set
      {
        _changeDescription = value;
        IsChangeDescriptionSet = true;
      }
    }

    /// <summary>
    /// Returns true if Name should be serialized
    /// </summary>
    public bool ShouldSerializeName()
    {
      return IsNameSet; 
    }

    /// <summary>
    /// Returns true if Description should be serialized
    /// </summary>
    public bool ShouldSerializeDescription()
    {
      return IsDescriptionSet; 
    }

    /// <summary>
    /// Returns true if Distribution should be serialized
    /// </summary>
    public bool ShouldSerializeDistribution()
    {
      return IsDistributionSet; 
    }

    /// <summary>
    /// Returns true if Architecture should be serialized
    /// </summary>
    public bool ShouldSerializeArchitecture()
    {
      return IsArchitectureSet; 
    }

    /// <summary>
    /// Returns true if Feeds should be serialized
    /// </summary>
    public bool ShouldSerializeFeeds()
    {
      return IsFeedsSet; 
    }

    /// <summary>
    /// Returns true if Packages should be serialized
    /// </summary>
    public bool ShouldSerializePackages()
    {
      return IsPackagesSet; 
    }

    /// <summary>
    /// Returns true if ChangeDescription should be serialized
    /// </summary>
    public bool ShouldSerializeChangeDescription()
    {
      return IsChangeDescriptionSet; 
    }

  }
}
