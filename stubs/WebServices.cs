// Stand-in for the platform's web-service layer: the HTTP handler that routes a request to a
// method of the service's web-service interface, the request a method is handed, responses and
// error bodies. Routing: the last path segment names the method; other parameters come from the
// query string, the [HttpRequestData] parameter from the JSON body, form fields from a
// multipart/form-data body, and the privileges from the X-Privileges header (comma separated).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using NationalInstruments.Skyline.MessageBus;
using NationalInstruments.Skyline.MessageBus.Errors;
using Newtonsoft.Json;

namespace NationalInstruments.Skyline.SkylineUtilities.Http
{
    /// <summary>
    /// Whether an operation of an API is available to the caller, and its version.
    /// </summary>
    public class Operation
    {
        [JsonProperty("available")]
        public bool Available { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }
    }
}

namespace NationalInstruments.Skyline.SkylineUtilities.WebServices
{
    public enum RequestDataType
    {
        None,
        Json,
        FormData
    }

    /// <summary>
    /// Marks the parameter that is read from the request body.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class HttpRequestDataAttribute : Attribute
    {
    }

    /// <summary>
    /// The status a method answers with when it succeeds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HttpResponseDataAttribute : Attribute
    {
        public HttpResponseDataAttribute(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    public interface IHttpRequest
    {
        HttpRequestContext Data { get; }

        RequestDataType RequestDataType { get; }

        IReadOnlyList<IHttpRequestPart> RequestDataParts { get; }

        void SendResponse(HttpResponse response);

        Stream StreamResponse(HttpStatusCode statusCode, string contentType, Dictionary<string, string> headers);
    }

    public interface IHttpRequestPart
    {
        HttpRequestPartMetadata Metadata { get; }

        string BufferUtf8Data();
    }

    /// <summary>
    /// Who made the request.
    /// </summary>
    public class HttpRequestContext
    {
        public ICollection<string> Privileges { get; internal set; }
    }

    public class HttpRequestPartMetadata
    {
        public string FieldName { get; internal set; }
    }

    public static class WebServicesErrorCodes
    {
        public static readonly ErrorCode NotFound = ErrorCode.Register(
            "WebServices", nameof(NotFound), "The requested resource was not found.", HttpStatusCode.NotFound, -251100);

        internal static readonly ErrorCode BadRequest = ErrorCode.Register(
            "WebServices", nameof(BadRequest), "The request could not be read: {0}", HttpStatusCode.BadRequest, -251101);
    }

    /// <summary>
    /// A complete answer: its status and, for an error, the error as the JSON body.
    /// </summary>
    public class HttpResponse
    {
        public HttpResponse(Error error)
            : this(error.Code.StatusCode, JsonConvert.SerializeObject(new { error = new HttpError(error) }))
        {
        }

        internal HttpResponse(HttpStatusCode statusCode, string json)
        {
            StatusCode = statusCode;
            Json = json;
        }

        public static HttpResponse NoContent { get; } = new HttpResponse(HttpStatusCode.NoContent, null);

        internal HttpStatusCode StatusCode { get; }

        internal string Json { get; }
    }

    /// <summary>
    /// An error as it is written to a response body, with the errors it contains.
    /// </summary>
    public class HttpError
    {
        public HttpError(Error error)
        {
            Name = error.Code.Name;
            Code = error.Code.Code;
            Message = error.Message;
            Args = error.Args.Select(arg => arg?.ToString()).ToList();
        }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("args")]
        public List<string> Args { get; set; }

        [JsonProperty("resourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceType { get; set; }

        [JsonProperty("resourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceId { get; set; }

        [JsonProperty("innerErrors")]
        public List<HttpError> InnerErrors { get; set; } = new List<HttpError>();

        public void AddInnerError(Error error, string resourceType, string resourceId)
        {
            InnerErrors.Add(new HttpError(error) { ResourceType = resourceType, ResourceId = resourceId });
        }
    }

    /// <summary>
    /// Routes the requests that reach the message service to the methods of <typeparamref name="T"/>.
    /// </summary>
    public class HttpHandler<T> : IDisposable where T : class
    {
        private readonly MessageService _messageService;
        private readonly T _target;

        public HttpHandler(MessageService messageService, MessageSubscriber workSubscriber, MessageSubscriber instanceSubscriber, T target)
        {
            _messageService = messageService;
            _target = target;
            messageService.RegisterHttpTarget(HandleAsync);
        }

        public void Shutdown()
        {
            _messageService.Stop();
        }

        public void Dispose()
        {
            _messageService.Stop();
        }

        private async Task HandleAsync(HttpContext context)
        {
            var request = await HttpRequest.ReadAsync(context);
            var name = context.Request.Path.Value?.TrimEnd('/').Split('/').Last();
            var method = typeof(T).GetMethods().FirstOrDefault(candidate => string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase));
            if (method == null)
            {
                request.SendResponse(new HttpResponse(new Error(WebServicesErrorCodes.NotFound)));
            }
            else
            {
                Invoke(method, request, context);
            }

            await request.WriteAsync(context.Response);
        }

        private void Invoke(MethodInfo method, HttpRequest request, HttpContext context)
        {
            object result;
            try
            {
                var arguments = method.GetParameters().Select(parameter => Bind(parameter, request, context)).ToArray();
                result = method.Invoke(_target, arguments);
            }
            catch (Exception exception) when (exception is JsonException || exception is FormatException || exception is OverflowException)
            {
                request.SendResponse(new HttpResponse(new Error(WebServicesErrorCodes.BadRequest, exception.Message)));
                return;
            }
            catch (TargetInvocationException exception)
            {
                Console.WriteLine("{0} failed: {1}", method.Name, exception.InnerException);
                request.SendResponse(new HttpResponse(new Error(SkylineErrorCodes.InternalServiceError)));
                return;
            }

            var status = method.GetCustomAttribute<HttpResponseDataAttribute>()?.StatusCode ?? HttpStatusCode.OK;
            request.SendResponse(result as HttpResponse
                ?? new HttpResponse(status, result == null ? null : JsonConvert.SerializeObject(result)));
        }

        private static object Bind(ParameterInfo parameter, HttpRequest request, HttpContext context)
        {
            if (parameter.ParameterType == typeof(IHttpRequest))
            {
                return request;
            }

            if (parameter.GetCustomAttribute<HttpRequestDataAttribute>() != null)
            {
                return string.IsNullOrWhiteSpace(request.Body) ? null : JsonConvert.DeserializeObject(request.Body, parameter.ParameterType);
            }

            var value = context.Request.Query[parameter.Name].FirstOrDefault();
            if (value == null)
            {
                return parameter.HasDefaultValue ? parameter.DefaultValue : null;
            }

            return Convert.ChangeType(value, parameter.ParameterType, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A request as a method sees it. The first answer it is given is kept and written out once
    /// the method returns.
    /// </summary>
    internal class HttpRequest : IHttpRequest
    {
        private HttpStatusCode _statusCode;
        private string _contentType;
        private Dictionary<string, string> _headers = new Dictionary<string, string>();
        private MemoryStream _content;

        public HttpRequestContext Data { get; private set; }

        public RequestDataType RequestDataType { get; private set; }

        public IReadOnlyList<IHttpRequestPart> RequestDataParts { get; private set; } = new List<IHttpRequestPart>();

        internal string Body { get; private set; }

        private bool Answered => _content != null;

        internal static async Task<HttpRequest> ReadAsync(HttpContext context)
        {
            var privileges = context.Request.Headers["X-Privileges"].ToString();
            var request = new HttpRequest
            {
                Data = new HttpRequestContext
                {
                    Privileges = privileges.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList()
                }
            };
            if (context.Request.HasFormContentType)
            {
                var form = await context.Request.ReadFormAsync();
                var parts = form.SelectMany(field => field.Value.Select(value => new HttpRequestPart(field.Key, value))).ToList();
                foreach (var file in form.Files)
                {
                    using (var reader = new StreamReader(file.OpenReadStream(), Encoding.UTF8))
                    {
                        parts.Add(new HttpRequestPart(file.Name, await reader.ReadToEndAsync()));
                    }
                }

                request.RequestDataType = RequestDataType.FormData;
                request.RequestDataParts = parts;
            }
            else
            {
                using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
                {
                    request.Body = await reader.ReadToEndAsync();
                }

                request.RequestDataType = string.IsNullOrEmpty(request.Body) ? RequestDataType.None : RequestDataType.Json;
            }

            return request;
        }

        public void SendResponse(HttpResponse response)
        {
            if (Answered)
            {
                return;
            }

            StreamResponse(response.StatusCode, response.Json == null ? null : "application/json; charset=utf-8", null);
            if (response.Json != null)
            {
                var bytes = Encoding.UTF8.GetBytes(response.Json);
                _content.Write(bytes, 0, bytes.Length);
            }
        }

        public Stream StreamResponse(HttpStatusCode statusCode, string contentType, Dictionary<string, string> headers)
        {
            _statusCode = statusCode;
            _contentType = contentType;
            _headers = headers ?? _headers;
            _content = new MemoryStream();
            return _content;
        }

        internal async Task WriteAsync(Microsoft.AspNetCore.Http.HttpResponse response)
        {
            var content = _content?.ToArray() ?? new byte[0];
            response.StatusCode = (int)_statusCode;
            response.ContentType = _contentType;
            foreach (var header in _headers)
            {
                response.Headers[header.Key] = header.Value;
            }

            await response.Body.WriteAsync(content, 0, content.Length);
        }
    }

    internal class HttpRequestPart : IHttpRequestPart
    {
        private readonly string _data;

        public HttpRequestPart(string fieldName, string data)
        {
            Metadata = new HttpRequestPartMetadata { FieldName = fieldName };
            _data = data;
        }

        public HttpRequestPartMetadata Metadata { get; }

        public string BufferUtf8Data()
        {
            return _data;
        }
    }
}
