using System.Linq;
using NationalInstruments.Skyline.SkylineUtilities.Http;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using Newtonsoft.Json;


namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class V1Operations
  {
    public V1Operations(ICollection<string> privileges)
    {
      var canGet = privileges.Contains("nisystemsstate.Read");
      var canModify = privileges.Contains("nisystemsstate.Write");

      Operations = new V1OperationsOperations
      {
        GetStates = new Operation { Available = canGet, Version = 1 },
        CreateOrUpdateStates = new Operation { Available = canModify, Version = 1 },
        DeleteStates = new Operation { Available = canModify, Version = 1 }
      };
    }

    [JsonProperty("operations")]
    public V1OperationsOperations Operations { get; set; }
  }
}
