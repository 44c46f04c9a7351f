// Stands in for the maker's HTTP client framework (Autodesk.Http): the client options and the small shared types the cloud clients use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.Http
{
    public class RestClientOptions
    {
        // Every relative path a client builds is resolved against this address.
        public Uri BaseAddress
        {
            get => Host?.Uri;
            set => Host = value == null ? null : new UriBuilder(value);
        }

        // The same address as BaseAddress, to change in parts (Host.Path = ...) or bind from configuration.
        public UriBuilder Host { get; set; }

        // Sent as the User-Agent header when set.
        public UserAgentInfo UserAgent { get; set; }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(100);

        public bool UseProxy { get; set; }

        public AuthorizationOptions Authorization { get; set; } = new AuthorizationOptions();

        // Sent with every request.
        public IDictionary<string, string> DefaultHeaders { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    // What a client names itself as in the User-Agent header: "App/Version".
    public class UserAgentInfo
    {
        public string App { get; set; }

        public string Version { get; set; }

        public override string ToString() => string.IsNullOrEmpty(Version) ? App : App + "/" + Version;
    }

    public enum RequestSignerType
    {
        None,
        Bearer,
        RS256
    }

    public class AuthorizationOptions
    {
        public RequestSignerType SignerType { get; set; } = RequestSignerType.Bearer;

        public IRequestSigner CustomSigner { get; set; }
    }

    // Puts the credentials on a request before it is sent.
    public interface IRequestSigner
    {
        Task SignAsync(HttpRequestMessage request, CancellationToken cancellationToken);

        // Forgets the credentials after the service refused them, so the next request gets fresh ones.
        void Invalidate();
    }

    // The two-legged sign-in settings. The sign-in service is not stood in for: a client built with them sends no token.
    public class PipelineOptions
    {
    }

    // Base of the request bodies some clients send.
    public class RestRequest
    {
    }

    // Base of the response bodies some clients read.
    public class RestResponse
    {
    }

    // What a retry decision sees about the request being retried.
    public interface IRestClientContext
    {
        string RequestName { get; }

        int Attempt { get; }

        HttpResponseMessage Response { get; }
    }

    public class UriStringBuilder
    {
        public UriStringBuilder(UriBuilder uri) : this(uri?.Uri)
        {
        }

        public UriStringBuilder(Uri uri)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            QueryComponents = new Dictionary<string, IList<string>>(StringComparer.Ordinal);
            foreach (var pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                var key = Uri.UnescapeDataString(parts[0].Replace('+', ' '));
                var value = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
                if (!QueryComponents.TryGetValue(key, out var values)) QueryComponents[key] = values = new List<string>();
                values.Add(value);
            }
        }

        public Uri Uri { get; }

        public IDictionary<string, IList<string>> QueryComponents { get; }

        public override string ToString() => Uri.ToString();
    }

    // Copies a response body to its destination, reporting the bytes copied so far.
    public interface IResumableStreamCopier
    {
        Task<long> CopyAsync(Stream source, Stream destination, IProgress<long> progress, CancellationToken cancellationToken);
    }

    public class ResumableStreamCopier : IResumableStreamCopier
    {
        private const int BufferSize = 81920;

        public async Task<long> CopyAsync(Stream source, Stream destination, IProgress<long> progress, CancellationToken cancellationToken)
        {
            var buffer = new byte[BufferSize];
            long copied = 0;
            int read;
            while ((read = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) > 0)
            {
                await destination.WriteAsync(buffer, 0, read, cancellationToken).ConfigureAwait(false);
                copied += read;
                progress?.Report(copied);
            }

            return copied;
        }
    }
}

namespace Autodesk.Http.CircuitBreaker
{
    public class CircuitBreakerConfig
    {
        public string Name { get; set; }

        // Share of failed calls within the sampling window that opens the breaker.
        public double FailureThreshold { get; set; }

        public int MinimumThroughput { get; set; }

        public TimeSpan SamplingWindow { get; set; }

        public TimeSpan DurationOfBreak { get; set; }
    }
}

namespace Autodesk.Http.OAuth.Implementation
{
    // Signs each request with the bearer token the desktop sign-in hands out.
    public class DesktopRequestSigner : IRequestSigner
    {
        private readonly Func<CancellationToken, Task<string>> _tokenProvider;
        private readonly Action _invalidate;

        public DesktopRequestSigner(Func<CancellationToken, Task<string>> tokenProvider, Action invalidate)
        {
            _tokenProvider = tokenProvider ?? throw new ArgumentNullException(nameof(tokenProvider));
            _invalidate = invalidate;
        }

        public async Task SignAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var token = await _tokenProvider(cancellationToken).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            }
        }

        public void Invalidate() => _invalidate?.Invoke();
    }
}

namespace Autodesk.Http
{
    // The headers a download came back with.
    public class DownloadHeaderObjectDetails
    {
        public DownloadHeaderObjectDetails(IReadOnlyDictionary<string, string> headers)
        {
            Headers = headers ?? new Dictionary<string, string>();
        }

        public IReadOnlyDictionary<string, string> Headers { get; }
    }
}
