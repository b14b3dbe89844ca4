using NationalInstruments.Skyline.SkylineUtilities.WebServices;
using System.CodeDom.Compiler;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using NationalInstruments.Skyline.MessageBus;
using Newtonsoft.Json.Converters;


namespace NationalInstruments.Skyline.SystemsStateManager.Http
{
  [GeneratedCode("niwsamqp-swagger-codegen", "1.1.0")]
  internal class SystemsStateManagerHttpHandler : HttpHandler<ISystemsStateManagerWebService>
  {
    public SystemsStateManagerHttpHandler(MessageService messageService, MessageSubscriber workSubscriber, MessageSubscriber instanceSubscriber, ISystemsStateManagerWebService target) : base(messageService, workSubscriber, instanceSubscriber, target)
    {
    }
  }
}
