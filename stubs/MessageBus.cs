// Stand-in for the platform's message bus library (NationalInstruments.Skyline.MessageBus): the
// managed service base class, error codes, trace logging and the message service. The service
// base reads its configuration from <data>/Config/<name>.json, and the message service carries
// the HTTP transport (see WebServices.cs) and answers the one synchronous message the service
// sends (see SystemsManagement.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.Shared.Service;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;
using NationalInstruments.SystemsManagement.SystemsManagementMessages;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// States a managed service passes through.
    /// </summary>
    public enum ServiceState
    {
        Starting,
        Running,
        Faulted,
        Stopping,
        Stopped
    }

    /// <summary>
    /// Base of a service that the host loads: it reads the service's configuration, hands it to
    /// <see cref="TrySetConfiguration"/>, and starts serving requests only when that accepts it.
    /// Setting the shutdown event, or disposing the service, shuts it down once.
    /// </summary>
    public abstract class ManagedServiceBase : IDisposable
    {
        private readonly string _name;
        private readonly RegisteredWaitHandle _shutdownWait;
        private int _shutDown;

        protected ManagedServiceBase(string name, ManualResetEvent shutdownEvent)
        {
            _name = name;
            TraceLogger = new ConsoleTraceLogger(name);
            MessageService = new MessageService();
            WorkSubscriber = new MessageSubscriber();
            InstanceSubscriber = new MessageSubscriber();
            _shutdownWait = ThreadPool.RegisterWaitForSingleObject(shutdownEvent, (state, timedOut) => ShutdownOnce(), null, Timeout.Infinite, true);
        }

        public ServiceState CurrentState { get; protected set; }

        protected MessageService MessageService { get; }

        protected MessageSubscriber WorkSubscriber { get; }

        protected MessageSubscriber InstanceSubscriber { get; }

        protected ITraceLogger TraceLogger { get; }

        protected abstract Error TrySetConfiguration(List<SectionKeyValues> sections);

        /// <summary>
        /// Reads the configuration and, when the service accepts it, starts delivering requests.
        /// </summary>
        protected void Initialize()
        {
            CurrentState = ServiceState.Starting;
            if (TrySetConfiguration(ReadConfiguration()) != null)
            {
                TraceLogger.Error("{0} rejected its configuration and serves no requests.", _name);
                CurrentState = ServiceState.Faulted;
                return;
            }

            MessageService.Start(TraceLogger);
            CurrentState = ServiceState.Running;
        }

        protected virtual void Shutdown()
        {
            MessageService.Stop();
            CurrentState = ServiceState.Stopped;
        }

        public void Dispose()
        {
            ShutdownOnce();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _shutdownWait.Unregister(null);
            }
        }

        private void ShutdownOnce()
        {
            if (Interlocked.Exchange(ref _shutDown, 1) == 0)
            {
                Shutdown();
            }
        }

        /// <summary>
        /// Each property of the file's JSON object is a section; each of its properties a setting.
        /// </summary>
        private List<SectionKeyValues> ReadConfiguration()
        {
            var path = Path.Combine(SkylinePathConstants.ConfigurationDirectory, _name + ".json");
            if (!File.Exists(path))
            {
                TraceLogger.Error("Configuration file {0} not found.", path);
                return new List<SectionKeyValues>();
            }

            return JObject.Parse(File.ReadAllText(path)).Properties()
                .Where(section => section.Value is JObject)
                .Select(section => new SectionKeyValues(
                    section.Name,
                    ((JObject)section.Value).Properties().ToDictionary(setting => setting.Name, setting => (string)setting.Value)))
                .ToList();
        }
    }

    /// <summary>
    /// The message bus connection. Here it carries the HTTP transport: one registered handler
    /// receives every request made to 127.0.0.1 on the port in SKYLINE_HTTP_PORT (default 9090).
    /// </summary>
    public class MessageService
    {
        private Func<HttpContext, Task> _httpTarget;
        private WebApplication _server;

        /// <summary>
        /// Sends a request to another service and waits for its answer; null when nobody answers.
        /// </summary>
        public Message PublishSynchronousMessage(Message message, int timeoutMilliseconds)
        {
            return message is SystemsManagementGetMinionsByQueryRequest query ? SystemsManagementService.Answer(query) : null;
        }

        internal void RegisterHttpTarget(Func<HttpContext, Task> target)
        {
            _httpTarget = target;
        }

        internal void Start(ITraceLogger logger)
        {
            if (_httpTarget == null || _server != null)
            {
                return;
            }

            var port = int.Parse(Environment.GetEnvironmentVariable("SKYLINE_HTTP_PORT") ?? "9090");
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
            _server = builder.Build();
            _server.Run(context => _httpTarget(context));
            _server.StartAsync().GetAwaiter().GetResult();
            Console.WriteLine("Listening on http://127.0.0.1:{0}", port);
        }

        internal void Stop()
        {
            var server = Interlocked.Exchange(ref _server, null);
            if (server != null)
            {
                server.StopAsync().GetAwaiter().GetResult();
                server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            }
        }
    }

    /// <summary>
    /// A message sent or received over the bus.
    /// </summary>
    public class Message
    {
        public byte[] Body { get; set; }

        public int StatusCode { get; set; }

        public bool HasError { get; set; }
    }

    /// <summary>
    /// A subscription to one of the service's queues.
    /// </summary>
    public class MessageSubscriber
    {
    }

    /// <summary>
    /// Sends commands to other services over the subscribers and message service it is given.
    /// </summary>
    public class AmqpServiceCommunicator
    {
        public AmqpServiceCommunicator(MessageSubscriber workSubscriber, MessageSubscriber instanceSubscriber, MessageService messageService)
        {
            MessageService = messageService;
        }

        public MessageService MessageService { get; }
    }

    /// <summary>
    /// A registered error: its name, the format of its message, and the HTTP status it answers.
    /// </summary>
    public sealed class ErrorCode
    {
        private ErrorCode(string name, string message, HttpStatusCode statusCode, int code)
        {
            Name = name;
            Message = message;
            StatusCode = statusCode;
            Code = code;
        }

        public string Name { get; }

        public string Message { get; }

        public HttpStatusCode StatusCode { get; }

        public int Code { get; }

        public static ErrorCode Register(string moduleName, string errorCodeName, string formatString, HttpStatusCode statusCode, int moduleErrorKey)
        {
            return new ErrorCode(moduleName + "." + errorCodeName, formatString, statusCode, moduleErrorKey);
        }
    }

    /// <summary>
    /// One occurrence of an error code with the arguments of its message.
    /// </summary>
    public class Error
    {
        public Error(ErrorCode code, params object[] args)
        {
            Code = code;
            Args = args ?? new object[0];
        }

        public ErrorCode Code { get; }

        public object[] Args { get; }

        public string Message => Args.Length == 0 ? Code.Message : string.Format(Code.Message, Args);
    }

    /// <summary>
    /// A named source of trace messages, enabled when SKYLINE_TRACE is 1.
    /// </summary>
    public class TracePoint
    {
        public TracePoint(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsEnabled => Environment.GetEnvironmentVariable("SKYLINE_TRACE") == "1";
    }

    /// <summary>
    /// Writes a service's trace and error messages to the console.
    /// </summary>
    internal class ConsoleTraceLogger : ITraceLogger
    {
        private readonly string _name;

        public ConsoleTraceLogger(string name)
        {
            _name = name;
        }

        public TracePoint MakeTracePoint(string name)
        {
            return new TracePoint(name);
        }

        public void Log(TracePoint tracePoint, string format, params object[] args)
        {
            if (tracePoint.IsEnabled)
            {
                Console.WriteLine("{0} [{1}] {2}", _name, tracePoint.Name, Format(format, args));
            }
        }

        public void Error(string format, params object[] args)
        {
            Console.WriteLine("{0} ERROR {1}", _name, Format(format, args));
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }
    }
}

namespace NationalInstruments.Skyline.MessageBus.Interfaces
{
    /// <summary>
    /// Trace and error logging of a service.
    /// </summary>
    public interface ITraceLogger
    {
        TracePoint MakeTracePoint(string name);

        void Log(TracePoint tracePoint, string format, params object[] args);

        void Error(string format, params object[] args);
    }
}

namespace NationalInstruments.Skyline.MessageBus.Errors
{
    /// <summary>
    /// Error codes shared by every service.
    /// </summary>
    public static class SkylineErrorCodes
    {
        public static readonly ErrorCode InternalServiceError = ErrorCode.Register(
            "Skyline", nameof(InternalServiceError), "An internal error occurred.", HttpStatusCode.InternalServerError, -251041);

        public static readonly ErrorCode OneOrMoreErrorsOccurred = ErrorCode.Register(
            "Skyline", nameof(OneOrMoreErrorsOccurred), "One or more errors occurred. See the contained list for details of each error.", HttpStatusCode.OK, -251040);
    }
}
