using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using Newtonsoft.Json;
using System.CodeDom.Compiler;
using System.Net.Http;
using System.Net.Http.Headers;

namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  public class PartialSuccessResponse 
  {
    /// <summary>
    /// Gets or Sets Error
    /// </summary>
    [JsonProperty("error")]
    public HttpError Error { get; set; }

  }
}
