// Stand-ins for the salt master's runner client and for the systems-management service.
// The salt runner logs each function with its arguments and answers Ok with true.
// The systems-management service answers a minions query from the minion documents in
// <data>/Data/SystemsManagement/minions.json (a JSON array; minions.sample.json beside this file
// shows the shape): the minions whose id is in the filter's $in list, with the projection's fields.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.Skyline.SkylineUtilities.SystemsManagement
{
    public enum SaltRunnerResponseStatusCodes
    {
        Ok = 200,
        Error = 500
    }

    public interface ISaltRunner
    {
        SaltRunnerResponse Run(SaltRunnerRequest request);
    }

    public class SaltRunnerRequest
    {
        public string Function { get; set; }

        public string[] Arguments { get; set; }
    }

    public class SaltRunnerResult
    {
        public string SerializedOutputData { get; set; }
    }

    public class SaltRunnerResponse
    {
        public int StatusCode { get; set; }

        public SaltRunnerResult Result { get; set; }
    }

    /// <summary>
    /// Runs salt runner functions on the salt master; here it only logs them.
    /// </summary>
    public class SaltRunner : ISaltRunner
    {
        private readonly ITraceLogger _logger;
        private readonly TracePoint _tracePoint;

        public SaltRunner(AmqpServiceCommunicator communicator, ITraceLogger logger, int timeoutMilliseconds)
        {
            _logger = logger;
            _tracePoint = logger.MakeTracePoint("SaltRunner");
        }

        public SaltRunnerResponse Run(SaltRunnerRequest request)
        {
            _logger.Log(_tracePoint, "salt-run {0} {1}", request.Function, string.Join(" ", request.Arguments ?? new string[0]));
            return new SaltRunnerResponse
            {
                StatusCode = (int)SaltRunnerResponseStatusCodes.Ok,
                Result = new SaltRunnerResult { SerializedOutputData = "true" }
            };
        }
    }
}

namespace NationalInstruments.SystemsManagement.SystemsManagementMessages
{
    public enum SystemsManagementMessagesStatusCodes
    {
        OK = 200,
        InternalError = 500
    }

    public class SystemsManagementGetMinionsByQueryRequest : Message
    {
        public SystemsManagementGetMinionsByQueryRequest(byte[] query)
        {
            Body = query;
        }
    }

    public class SystemsManagementGetMinionsByQueryResponse : Message
    {
    }

    public static class SystemsManagementMessageExtensions
    {
        public static SystemsManagementGetMinionsByQueryResponse ToSystemsManagementGetMinionsByQueryResponse(this Message message)
        {
            return new SystemsManagementGetMinionsByQueryResponse { Body = message.Body, StatusCode = message.StatusCode, HasError = message.HasError };
        }
    }

    /// <summary>
    /// The body of a minions query answer.
    /// </summary>
    public class GetMinionsResponse
    {
        [JsonProperty("result")]
        public List<JObject> Result { get; set; }
    }

    internal static class SystemsManagementService
    {
        internal static Message Answer(SystemsManagementGetMinionsByQueryRequest request)
        {
            var path = Path.Combine(SkylinePathConstants.ApplicationDataDirectory, "Data", "SystemsManagement", "minions.json");
            if (!File.Exists(path))
            {
                return new Message { HasError = true, StatusCode = (int)SystemsManagementMessagesStatusCodes.InternalError };
            }

            var query = JObject.Parse(Encoding.UTF8.GetString(request.Body));
            var ids = query["filter"]["id"]["$in"].Values<string>().ToList();
            var fields = ((JObject)query["projection"]).Properties().Where(field => (bool)field.Value).Select(field => field.Name).ToList();
            var minions = JArray.Parse(File.ReadAllText(path)).OfType<JObject>()
                .Where(minion => ids.Contains((string)minion["id"]))
                .Select(minion => new JObject(minion.Properties().Where(field => fields.Contains(field.Name))))
                .ToList();
            var body = JsonConvert.SerializeObject(new GetMinionsResponse { Result = minions });
            return new Message { Body = Encoding.UTF8.GetBytes(body), StatusCode = (int)SystemsManagementMessagesStatusCodes.OK };
        }
    }
}
