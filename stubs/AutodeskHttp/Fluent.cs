// Stands in for the maker's HTTP client framework (Autodesk.Http.Fluent): requests built step by step (method, path, query, headers, body) and the responses read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Autodesk.Http.Fluent
{
    public interface IExtendableFluentRestClient
    {
        // name: how the request shows in logs.
        ISelectMethod BuildRequest(string name = null);
    }

    public interface IFluentRestClient : IExtendableFluentRestClient, IDisposable
    {
        // The options the client was built with.
        RestClientOptions Options { get; }
    }

    public interface IFluentRestClientFactory
    {
        IFluentRestClient Create(Pipeline.IRestClientPipelineBuilder builder, RestClientOptions options);
    }

    public interface ISelectMethod
    {
        IBuildRequest GET { get; }
        IBuildRequest POST { get; }
        IBuildRequest PUT { get; }
        IBuildRequest PATCH { get; }
        IBuildRequest DELETE { get; }
        IBuildRequest HEAD { get; }
    }

    public interface IBuildRequest
    {
        // One path segment, escaped.
        IBuildRequest AddPathFragment(string fragment);

        // A path (and query) taken as it is.
        IBuildRequest AddRelativeUrl(string relativeUrl);

        IBuildRequest QueryItem(string name, object value);

        // Added only when condition holds.
        IBuildRequest QueryItem(bool condition, string name, object value);

        IBuildRequest WithHeader(string name, string value);

        ISendRequest SendingNoBody { get; }

        ISendRequest SendingJsonBody(object body, JsonSerializerSettings settings = null);

        // The stream is sent from its current position; a seekable one is rewound to it for each retry. It is not disposed.
        ISendRequest SendingStreamBody(Stream body, MediaTypeHeaderValue contentType = null);
    }

    public interface ISendRequest
    {
        ISendRequest WithHeader(string name, string value);

        ISendRequest WithHeader(string name, bool value);

        ISendRequest WithHeaders(IDictionary<string, string> headers);

        ISendRequest WithContentHeader(string name, string value);

        // Handed to the pipeline with the request (HttpRequestMessage.Properties), not sent.
        ISendRequest WithProperties(IDictionary<string, object> properties);

        // A failing status becomes the exception this returns (thrown, and retried if the client's retry rules say so).
        ISendRequest WithExceptionOnFailure(Func<HttpResponseMessage, Task<Exception>> onFailure);

        ISendRequest WithExceptionOnFailure<TException>(Func<HttpResponseMessage, Task<TException>> onFailure) where TException : Exception;

        Task<JsonResponse<T>> GetResponseAsync<T>(CancellationToken cancellationToken = default);

        Task<StringResponse> GetResponseAsStringAsync(CancellationToken cancellationToken = default);

        Task<StreamResponse> GetResponseAsStreamAsync(CancellationToken cancellationToken = default);

        Task<EmptyResponse> SendAsync(CancellationToken cancellationToken = default);
    }

    public abstract class FluentResponse
    {
        // A response a caller makes itself (no request behind it): status OK, no headers.
        protected FluentResponse()
        {
            StatusCode = HttpStatusCode.OK;
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        protected FluentResponse(HttpResponseMessage response)
        {
            StatusCode = response.StatusCode;
            ReasonPhrase = response.ReasonPhrase;
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var header in response.Headers.Concat(response.Content?.Headers ?? Enumerable.Empty<KeyValuePair<string, IEnumerable<string>>>()))
            {
                headers[header.Key] = string.Join(", ", header.Value);
            }

            Headers = headers;
        }

        public HttpStatusCode StatusCode { get; }

        public string ReasonPhrase { get; }

        public bool IsSuccessStatusCode => (int)StatusCode >= 200 && (int)StatusCode <= 299;

        // Response and content headers by name (any case), repeated values joined by ", ".
        public IReadOnlyDictionary<string, string> Headers { get; }
    }

    public class EmptyResponse : FluentResponse
    {
        public EmptyResponse(HttpResponseMessage response) : base(response) { }
    }

    public class JsonResponse<T> : FluentResponse
    {
        public JsonResponse(HttpResponseMessage response, T body) : base(response)
        {
            Body = body;
        }

        public JsonResponse()
        {
        }

        // The parsed body; default when the status was not a success or the body was empty.
        public T Body { get; set; }
    }

    public class StringResponse : FluentResponse
    {
        public StringResponse(HttpResponseMessage response, string body) : base(response)
        {
            Body = body;
        }

        public string Body { get; }
    }

    public sealed class StreamResponse : FluentResponse, IDisposable
    {
        private readonly HttpResponseMessage _response;

        public StreamResponse(HttpResponseMessage response, Stream body) : base(response)
        {
            _response = response;
            Body = body;
            ContentLength = response.Content?.Headers.ContentLength;
        }

        // Read as it arrives; dispose the response when done.
        public Stream Body { get; }

        public long? ContentLength { get; }

        public void Dispose()
        {
            Body?.Dispose();
            _response.Dispose();
        }
    }
}

namespace Autodesk.Http.Fluent.Implementation
{
    using System.Runtime.Serialization;
    using System.Text;
    using Autodesk.Extensions.Streams;
    using Autodesk.Http.Pipeline;
    using Microsoft.Extensions.Logging;

    [Serializable]
    public class FluentRestException : Exception
    {
        public FluentRestException(HttpResponseMessage input, string message) : base(message)
        {
            Response = input;
            StatusCode = input?.StatusCode ?? 0;
        }

        public FluentRestException(HttpResponseMessage input, string message, string errorSummary) : this(input, message)
        {
            ErrorSummary = errorSummary;
        }

        public FluentRestException(HttpResponseMessage input, string message, Exception innerException) : base(message, innerException)
        {
            Response = input;
            StatusCode = input?.StatusCode ?? 0;
        }

        public FluentRestException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public FluentRestException(HttpStatusCode statusCode, string message, Exception innerException) : base(message, innerException)
        {
            StatusCode = statusCode;
        }

        protected FluentRestException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            StatusCode = (HttpStatusCode)info.GetInt32(nameof(StatusCode));
            ErrorSummary = info.GetString(nameof(ErrorSummary));
        }

        // The failing response (its content already read); null when made from a status code alone.
        [field: NonSerialized]
        public HttpResponseMessage Response { get; }

        public HttpStatusCode StatusCode { get; }

        public string ErrorSummary { get; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(StatusCode), (int)StatusCode);
            info.AddValue(nameof(ErrorSummary), ErrorSummary);
            base.GetObjectData(info, context);
        }
    }

    public class FluentRestClientFactory : IFluentRestClientFactory
    {
        private readonly ILoggerFactory _loggerFactory;

        public FluentRestClientFactory(ILoggerFactory loggerFactory = null)
        {
            _loggerFactory = loggerFactory;
        }

        public IFluentRestClient Create(IRestClientPipelineBuilder builder, RestClientOptions options) =>
            new FluentRestClient((builder ?? new RestClientPipelineBuilder(_loggerFactory)).Build(options));
    }

    public sealed class FluentRestClient : IFluentRestClient
    {
        private readonly IRestClientPipeline _pipeline;

        public FluentRestClient(IRestClientPipeline pipeline)
        {
            _pipeline = pipeline ?? throw new ArgumentNullException(nameof(pipeline));
        }

        public ISelectMethod BuildRequest(string name = null) => new FluentRequest(_pipeline, name ?? "Request");

        public RestClientOptions Options => _pipeline.Options;

        public void Dispose() => _pipeline.Dispose();
    }

    internal sealed class FluentRequest : ISelectMethod, IBuildRequest, ISendRequest
    {
        private static readonly JsonSerializerSettings DefaultSettings = new JsonSerializerSettings();
        private readonly IRestClientPipeline _pipeline;
        private readonly string _name;
        private readonly StringBuilder _path = new StringBuilder();
        private readonly List<string> _query = new List<string>();
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> _contentHeaders = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        private HttpMethod _method;
        private Func<HttpContent> _content;
        private Func<HttpResponseMessage, Task<Exception>> _onFailure;

        public FluentRequest(IRestClientPipeline pipeline, string name)
        {
            _pipeline = pipeline;
            _name = name;
        }

        public IBuildRequest GET => WithMethod(HttpMethod.Get);
        public IBuildRequest POST => WithMethod(HttpMethod.Post);
        public IBuildRequest PUT => WithMethod(HttpMethod.Put);
        public IBuildRequest PATCH => WithMethod(new HttpMethod("PATCH"));
        public IBuildRequest DELETE => WithMethod(HttpMethod.Delete);
        public IBuildRequest HEAD => WithMethod(HttpMethod.Head);

        private IBuildRequest WithMethod(HttpMethod method)
        {
            _method = method;
            return this;
        }

        public IBuildRequest AddPathFragment(string fragment)
        {
            if (_path.Length > 0) _path.Append('/');
            _path.Append(Uri.EscapeDataString(fragment ?? string.Empty));
            return this;
        }

        public IBuildRequest AddRelativeUrl(string relativeUrl)
        {
            var url = (relativeUrl ?? string.Empty).TrimStart('/');
            var queryStart = url.IndexOf('?');
            if (queryStart >= 0)
            {
                _query.AddRange(url.Substring(queryStart + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries));
                url = url.Substring(0, queryStart);
            }

            if (_path.Length > 0 && url.Length > 0) _path.Append('/');
            _path.Append(url);
            return this;
        }

        public IBuildRequest QueryItem(string name, object value) => QueryItem(true, name, value);

        public IBuildRequest QueryItem(bool condition, string name, object value)
        {
            if (condition && value != null)
            {
                var text = value is bool b ? (b ? "true" : "false") : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                _query.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(text));
            }

            return this;
        }

        IBuildRequest IBuildRequest.WithHeader(string name, string value)
        {
            AddHeader(name, value);
            return this;
        }

        public ISendRequest SendingNoBody => this;

        public ISendRequest SendingJsonBody(object body, JsonSerializerSettings settings = null)
        {
            var json = JsonConvert.SerializeObject(body, settings ?? DefaultSettings);
            _content = () => new StringContent(json, Encoding.UTF8, "application/json");
            return this;
        }

        public ISendRequest SendingStreamBody(Stream body, MediaTypeHeaderValue contentType = null)
        {
            if (body == null) throw new ArgumentNullException(nameof(body));
            var start = body.CanSeek ? body.Position : 0;
            var sent = false;
            _content = () =>
            {
                if (body.CanSeek) body.Position = start;
                else if (sent) throw new InvalidOperationException("A stream that cannot seek can be sent only once");
                sent = true;
                var content = new StreamContent(new DelegatingStream(body, false));
                content.Headers.ContentType = contentType ?? new MediaTypeHeaderValue("application/octet-stream");
                return content;
            };
            return this;
        }

        public ISendRequest WithHeader(string name, string value)
        {
            AddHeader(name, value);
            return this;
        }

        public ISendRequest WithHeader(string name, bool value) => WithHeader(name, value.ToString());

        public ISendRequest WithHeaders(IDictionary<string, string> headers)
        {
            foreach (var header in headers ?? new Dictionary<string, string>()) AddHeader(header.Key, header.Value);
            return this;
        }

        public ISendRequest WithContentHeader(string name, string value)
        {
            if (value != null) _contentHeaders.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        public ISendRequest WithProperties(IDictionary<string, object> properties)
        {
            foreach (var property in properties ?? new Dictionary<string, object>()) _properties[property.Key] = property.Value;
            return this;
        }

        public ISendRequest WithExceptionOnFailure<TException>(Func<HttpResponseMessage, Task<TException>> onFailure) where TException : Exception
        {
            _onFailure = async response => await onFailure(response).ConfigureAwait(false);
            return this;
        }

        public ISendRequest WithExceptionOnFailure(Func<HttpResponseMessage, Task<Exception>> onFailure)
        {
            _onFailure = onFailure;
            return this;
        }

        public async Task<JsonResponse<T>> GetResponseAsync<T>(CancellationToken cancellationToken = default)
        {
            using (var response = await SendCoreAsync(HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                var body = response.IsSuccessStatusCode && !string.IsNullOrWhiteSpace(text)
                    ? (typeof(T) == typeof(string) ? (T)(object)text : JsonConvert.DeserializeObject<T>(text, DefaultSettings))
                    : default;
                return new JsonResponse<T>(response, body);
            }
        }

        public async Task<StringResponse> GetResponseAsStringAsync(CancellationToken cancellationToken = default)
        {
            using (var response = await SendCoreAsync(HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return new StringResponse(response, text);
            }
        }

        public async Task<StreamResponse> GetResponseAsStreamAsync(CancellationToken cancellationToken = default)
        {
            var response = await SendCoreAsync(HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            var stream = response.Content == null ? Stream.Null : await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
            return new StreamResponse(response, stream);
        }

        public async Task<EmptyResponse> SendAsync(CancellationToken cancellationToken = default)
        {
            using (var response = await SendCoreAsync(HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
            {
                return new EmptyResponse(response);
            }
        }

        private void AddHeader(string name, string value)
        {
            if (value != null) _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        private Task<HttpResponseMessage> SendCoreAsync(HttpCompletionOption completion, CancellationToken cancellationToken)
        {
            if (_method == null) throw new InvalidOperationException("No HTTP method chosen for " + _name);
            var relative = _path.ToString() + (_query.Count > 0 ? "?" + string.Join("&", _query) : string.Empty);
            Func<HttpResponseMessage, Task> check = null;
            if (_onFailure != null)
            {
                check = async response =>
                {
                    var exception = await _onFailure(response).ConfigureAwait(false);
                    if (exception != null) throw exception;
                };
            }

            return _pipeline.SendAsync(_name, () =>
            {
                var request = new HttpRequestMessage(_method, new Uri(relative, UriKind.Relative));
                foreach (var header in _headers) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                foreach (var property in _properties) request.Properties[property.Key] = property.Value;
                request.Content = _content?.Invoke();
                if (request.Content == null && _contentHeaders.Count > 0) request.Content = new ByteArrayContent(new byte[0]);
                foreach (var header in _contentHeaders)
                {
                    request.Content.Headers.Remove(header.Key);
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                return request;
            }, check, completion, cancellationToken);
        }
    }
}
