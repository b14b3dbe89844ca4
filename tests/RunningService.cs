/*
 * Runs the service in-process for tests and calls it over HTTP on a loopback port chosen anew at
 * each start. The static constructor points SKYLINE_DATA_DIR at a single temporary directory
 * shared by every instance in the process and deletes that directory when the process exits. Each
 * constructor call takes a number from a counter to name its repository and collection, writes
 * that configuration and starts the service. Because the environment variables, console writer and
 * data directory belong to the whole process, test parallelization is turned off, and Dispose puts
 * back the console writer captured when the instance was made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.SystemsStateManager.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SystemsStateManager.Tests
{
    /// <summary>
    /// The service as the host starts it: found through its MEF export with option -ss, given a
    /// shutdown event, configured from the Config directory of a temporary data directory, and
    /// called over HTTP. Each instance has its own repository and states collection.
    /// </summary>
    internal sealed class RunningService : IDisposable
    {
        public static readonly string DataDirectory = Path.Combine(Path.GetTempPath(), "ssm-tests-" + Guid.NewGuid().ToString("N"));
        private static int _instances;
        private readonly StringWriter _log = new StringWriter();
        private readonly TextWriter _console = Console.Out;
        private CompositionContainer _container;

        static RunningService()
        {
            Environment.SetEnvironmentVariable("SKYLINE_DATA_DIR", DataDirectory);
            // A static constructor runs once per type, so the whole tree is deleted once, at
            // process exit.
            AppDomain.CurrentDomain.ProcessExit += (sender, args) => Directory.Delete(DataDirectory, true);
        }

        public RunningService(string settings = null)
        {
            // Interlocked keeps the numbers distinct even when instances are made at once: the
            // first gets 1, so repo1 and states1, the next repo2 and states2.
            var instance = Interlocked.Increment(ref _instances);
            // Settings passed in replace the whole JSON, repository path and collection name
            // included, so such a caller picks its own names.
            Settings = settings ?? JsonConvert.SerializeObject(new
            {
                SystemsStateManager = new Dictionary<string, string>
                {
                    ["Git.RepoPath"] = Path.Combine(DataDirectory, "repo" + instance),
                    ["Mongo.StatesCollection"] = "states" + instance
                }
            });
            // Console output, such as what the web-service handler writes when a method throws,
            // goes into Log; Synchronized keeps writes from several threads from interleaving in
            // the StringWriter.
            Console.SetOut(TextWriter.Synchronized(_log));
            Start();
        }

        public string Settings { get; }

        public ManualResetEvent ShutdownEvent { get; private set; }

        public ManagedServiceBase Service { get; private set; }

        public HttpClient Client { get; private set; }

        public string Log => _log.ToString();

        /// <summary>
        /// Stops the service and starts a new one on the same configuration and data.
        /// </summary>
        public void Restart()
        {
            // Settings and DataDirectory are reused, so data written before the restart is found
            // again; only the port, shutdown event, container and client are new.
            Stop();
            Start();
        }

        public Task<HttpResponseMessage> Get(string operation, string privileges = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, operation);
            // The header is always sent, empty when no privileges are given, which the handler
            // splits into an empty privilege list.
            request.Headers.Add("X-Privileges", privileges ?? string.Empty);
            return Client.SendAsync(request);
        }

        public Task<HttpResponseMessage> Post(string operation, object body)
        {
            // The operation is relative to BaseAddress, so it becomes the last path segment, which
            // the handler uses to choose the method.
            return Client.PostAsync(operation, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
        }

        public Task<HttpResponseMessage> PostForm(string operation, Dictionary<string, string> fields, string file)
        {
            var form = new MultipartFormDataContent();
            foreach (var field in fields)
            {
                form.Add(new StringContent(field.Value), field.Key);
            }

            // Giving a filename makes this part arrive as a form file, which the handler reads as
            // UTF-8 text like the other fields.
            form.Add(new StringContent(file), "file", "state.sls");
            return Client.PostAsync(operation, form);
        }

        public async Task<string> CreateState(string name, object packages = null)
        {
            var response = await Post("CreateState", new { name, distribution = "NI_LINUXRT", architecture = "ARM", packages });
            // A missing id gives null rather than an exception, and the status code is not checked
            // here.
            return (string)(await Json(response))["id"];
        }

        public static async Task<JObject> Json(HttpResponseMessage response)
        {
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        public static async Task AssertError(HttpResponseMessage response, HttpStatusCode status, string name)
        {
            Assert.Equal(status, response.StatusCode);
            // Error bodies have the form {"error": {"name": ...}}, which is how HttpResponse
            // serializes an Error.
            Assert.Equal(name, (string)(await Json(response))["error"]["name"]);
        }

        public void Dispose()
        {
            Stop();
            Console.SetOut(_console);
        }

        private void Start()
        {
            Directory.CreateDirectory(Path.Combine(DataDirectory, "Config"));
            // The configuration file is rewritten from the same Settings at every start, before
            // the service is created from the container.
            File.WriteAllText(Path.Combine(DataDirectory, "Config", "SystemsStateManager.json"), Settings);
            var port = FreePort();
            // Set before the exports are created, so the service started below listens on this
            // start's port.
            Environment.SetEnvironmentVariable("SKYLINE_HTTP_PORT", port.ToString());
            ShutdownEvent = new ManualResetEvent(false);
            _container = new CompositionContainer(new AssemblyCatalog(typeof(FacadeFactory).Assembly));
            // The shutdown event is offered to the container so the exported service can import
            // it; each start makes a new one.
            _container.ComposeExportedValue(ShutdownEvent);
            foreach (var export in _container.GetExports<ManagedServiceBase, IDictionary<string, object>>())
            {
                // Metadata values are objects, so Equals compares them by value rather than by
                // reference.
                if (Equals(export.Metadata["Option"], "-ss"))
                {
                    // Reading Value is what creates the service instance.
                    Service = export.Value;
                }
            }

            Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port + "/nisystemsstate/v1/") };
        }

        private void Stop()
        {
            // Disposes the service before the container that created it, then the client; all
            // three must have been set by Start.
            Service.Dispose();
            _container.Dispose();
            Client.Dispose();
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system pick a free loopback port, which is read back and
            // released at once so the service can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
