// Stands in for the maker's HTTP client framework (Autodesk.Http.Pipeline): one HttpClient per client, with signing, retries (Polly) and a circuit breaker around each call.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http.CircuitBreaker;
using Autodesk.Http.Retry;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Polly;

namespace Autodesk.Http.Pipeline
{
    public interface IRestClientPipelineBuilder
    {
        IRestClientPipelineBuilder WithName(string name);

        // retries: how many times a failed call is sent again; retryAfterTolerance: null ignores Retry-After, else the longest wait honoured.
        IRestClientPipelineBuilder WithRetry(int retries, TimeSpan min, TimeSpan max, TimeSpan delta, HttpRetryDetectionStrategy strategy, TimeSpan? retryAfterTolerance);

        IRestClientPipelineBuilder WithCircuitBreaker(CircuitBreakerConfig config);

        // A breaker of the client's own: each failing response counts as an HttpResponseException inside it.
        IRestClientPipelineBuilder WithCircuitBreakerPolicy(IAsyncPolicy policy);

        // The options a pipeline is built with when Build is given none.
        IRestClientPipelineBuilder WithOptions(RestClientOptions options);

        IRestClientPipelineBuilder WithSigner(IRequestSigner signer);

        IRestClientPipelineBuilder WithHandler(DelegatingHandler handler);

        IRestClientPipeline Build(RestClientOptions options);
    }

    public interface IRestClientPipeline : IDisposable
    {
        RestClientOptions Options { get; }

        // Sends the request that createRequest makes (a new one for each attempt) and hands back the response the retries settle on. checkResponse may throw to turn a response into a failure.
        Task<HttpResponseMessage> SendAsync(string requestName, Func<HttpRequestMessage> createRequest, Func<HttpResponseMessage, Task> checkResponse, HttpCompletionOption completion, CancellationToken cancellationToken);
    }

    public class RestClientPipelineBuilder : IRestClientPipelineBuilder
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly List<DelegatingHandler> _handlers = new List<DelegatingHandler>();
        private string _name = "RestClient";
        private int _retries;
        private TimeSpan _min, _max, _delta;
        private HttpRetryDetectionStrategy _strategy;
        private TimeSpan? _retryAfterTolerance;
        private CircuitBreakerConfig _breaker;
        private IRequestSigner _signer;
        private IAsyncPolicy _breakerPolicy;
        private RestClientOptions _options;

        public RestClientPipelineBuilder(ILoggerFactory loggerFactory = null)
        {
            _loggerFactory = loggerFactory ?? NullLoggerFactory.Instance;
        }

        public IRestClientPipelineBuilder WithName(string name)
        {
            _name = name ?? _name;
            return this;
        }

        public IRestClientPipelineBuilder WithRetry(int retries, TimeSpan min, TimeSpan max, TimeSpan delta, HttpRetryDetectionStrategy strategy, TimeSpan? retryAfterTolerance)
        {
            _retries = Math.Max(0, retries);
            _min = min;
            _max = max;
            _delta = delta;
            _strategy = strategy;
            _retryAfterTolerance = retryAfterTolerance;
            return this;
        }

        public IRestClientPipelineBuilder WithCircuitBreaker(CircuitBreakerConfig config)
        {
            _breaker = config;
            return this;
        }

        public IRestClientPipelineBuilder WithCircuitBreakerPolicy(IAsyncPolicy policy)
        {
            _breakerPolicy = policy;
            return this;
        }

        public IRestClientPipelineBuilder WithOptions(RestClientOptions options)
        {
            _options = options;
            return this;
        }

        public IRestClientPipelineBuilder WithSigner(IRequestSigner signer)
        {
            _signer = signer;
            return this;
        }

        public IRestClientPipelineBuilder WithHandler(DelegatingHandler handler)
        {
            _handlers.Add(handler ?? throw new ArgumentNullException(nameof(handler)));
            return this;
        }

        public IRestClientPipeline Build(RestClientOptions options)
        {
            options = options ?? _options ?? new RestClientOptions();
            HttpMessageHandler handler = new HttpClientHandler { UseProxy = options.UseProxy, AllowAutoRedirect = false };
            for (var i = _handlers.Count - 1; i >= 0; i--)
            {
                _handlers[i].InnerHandler = handler;
                handler = _handlers[i];
            }

            var client = new HttpClient(handler)
            {
                BaseAddress = options.BaseAddress,
                Timeout = options.Timeout < TimeSpan.Zero ? Timeout.InfiniteTimeSpan : options.Timeout,
            };
            return new RestClientPipeline(_name, client, options, _signer, BuildPolicy(), _loggerFactory.CreateLogger<RestClientPipeline>(), _breakerPolicy);
        }

        private IAsyncPolicy<HttpResponseMessage> BuildPolicy()
        {
            IAsyncPolicy<HttpResponseMessage> policy = Policy.NoOpAsync<HttpResponseMessage>();
            if (_breaker != null)
            {
                policy = Policy<HttpResponseMessage>
                    .Handle<Exception>(ex => !(ex is Polly.CircuitBreaker.BrokenCircuitException) && new HttpRetryDetectionStrategy().ShouldRetry(null, ex, CancellationToken.None))
                    .OrResult(r => HttpRetryDetectionStrategy.IsTransient(r.StatusCode))
                    .AdvancedCircuitBreakerAsync(_breaker.FailureThreshold, _breaker.SamplingWindow, _breaker.MinimumThroughput, _breaker.DurationOfBreak);
            }

            if (_retries > 0 && _strategy != null)
            {
                var strategy = _strategy;
                var retry = Policy<HttpResponseMessage>
                    .Handle<Exception>(ex => strategy.ShouldRetry(null, ex, CancellationToken.None))
                    .OrResult(r => strategy.ShouldRetry(new RestClientContext(null, 0, r), null, CancellationToken.None))
                    .WaitAndRetryAsync(_retries, SleepDuration, (outcome, wait, attempt, context) =>
                    {
                        outcome.Result?.Dispose();
                        return Task.CompletedTask;
                    });
                policy = retry.WrapAsync(policy);
            }

            return policy;
        }

        // Exponential back-off from Min by Delta, capped at Max; a Retry-After answer is honoured up to the tolerance.
        private TimeSpan SleepDuration(int attempt, DelegateResult<HttpResponseMessage> outcome, Context context)
        {
            var retryAfter = outcome.Result?.Headers.RetryAfter;
            if (_retryAfterTolerance.HasValue && retryAfter != null)
            {
                var wait = retryAfter.Delta ?? (retryAfter.Date.HasValue ? retryAfter.Date.Value - DateTimeOffset.UtcNow : TimeSpan.Zero);
                if (wait < TimeSpan.Zero) wait = TimeSpan.Zero;
                return wait > _retryAfterTolerance.Value ? _retryAfterTolerance.Value : wait;
            }

            var backoff = TimeSpan.FromTicks(_min.Ticks + _delta.Ticks * (1L << Math.Min(attempt - 1, 20)));
            return backoff > _max ? _max : backoff;
        }
    }

    internal sealed class RestClientContext : IRestClientContext
    {
        public RestClientContext(string requestName, int attempt, HttpResponseMessage response)
        {
            RequestName = requestName;
            Attempt = attempt;
            Response = response;
        }

        public string RequestName { get; }

        public int Attempt { get; }

        public HttpResponseMessage Response { get; }
    }

    public sealed class RestClientPipeline : IRestClientPipeline
    {
        private readonly string _name;
        private readonly HttpClient _client;
        private readonly IRequestSigner _signer;
        private readonly IAsyncPolicy<HttpResponseMessage> _policy;
        private readonly ILogger _logger;
        private readonly IAsyncPolicy _breakerPolicy;

        public RestClientPipeline(string name, HttpClient client, RestClientOptions options, IRequestSigner signer, IAsyncPolicy<HttpResponseMessage> policy, ILogger logger, IAsyncPolicy breakerPolicy = null)
        {
            _breakerPolicy = breakerPolicy;
            _name = name;
            _client = client;
            Options = options;
            _signer = signer;
            _policy = policy;
            _logger = logger;
        }

        public RestClientOptions Options { get; }

        public Task<HttpResponseMessage> SendAsync(string requestName, Func<HttpRequestMessage> createRequest, Func<HttpResponseMessage, Task> checkResponse, HttpCompletionOption completion, CancellationToken cancellationToken)
        {
            var attempt = 0;
            return _policy.ExecuteAsync(async ct =>
            {
                attempt++;
                var response = _breakerPolicy == null
                    ? await SendOnceAsync(createRequest, completion, ct).ConfigureAwait(false)
                    : await SendThroughBreakerAsync(createRequest, completion, ct).ConfigureAwait(false);
                // A refused token is dropped and the call sent once more with a fresh one.
                if (response.StatusCode == HttpStatusCode.Unauthorized && _signer != null)
                {
                    response.Dispose();
                    _signer.Invalidate();
                    response = await SendOnceAsync(createRequest, completion, ct).ConfigureAwait(false);
                }

                _logger.LogDebug("{Client} {Request} attempt {Attempt}: {Status}", _name, requestName, attempt, (int)response.StatusCode);
                if (checkResponse != null && !response.IsSuccessStatusCode)
                {
                    try
                    {
                        await checkResponse(response).ConfigureAwait(false);
                    }
                    catch
                    {
                        response.Dispose();
                        throw;
                    }
                }

                return response;
            }, cancellationToken);
        }

        // The breaker sees a failing response as an HttpResponseException; the caller gets the response back (or BrokenCircuitException while the breaker is open).
        private async Task<HttpResponseMessage> SendThroughBreakerAsync(Func<HttpRequestMessage> createRequest, HttpCompletionOption completion, CancellationToken ct)
        {
            try
            {
                return await _breakerPolicy.ExecuteAsync(async c =>
                {
                    var response = await SendOnceAsync(createRequest, completion, c).ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) throw new HttpResponseException(response);
                    return response;
                }, ct).ConfigureAwait(false);
            }
            catch (HttpResponseException ex)
            {
                return ex.Response;
            }
        }

        private async Task<HttpResponseMessage> SendOnceAsync(Func<HttpRequestMessage> createRequest, HttpCompletionOption completion, CancellationToken ct)
        {
            var request = createRequest();
            if (Options.UserAgent != null && !string.IsNullOrEmpty(Options.UserAgent.App)) request.Headers.TryAddWithoutValidation("User-Agent", Options.UserAgent.ToString());
            foreach (var header in Options.DefaultHeaders ?? new Dictionary<string, string>())
            {
                if (!request.Headers.Contains(header.Key)) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            if (_signer != null && Options.Authorization?.SignerType != RequestSignerType.None)
            {
                await _signer.SignAsync(request, ct).ConfigureAwait(false);
            }

            return await _client.SendAsync(request, completion, ct).ConfigureAwait(false);
        }

        public void Dispose() => _client.Dispose();
    }
}
