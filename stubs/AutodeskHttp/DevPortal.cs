// Stands in for the maker's HTTP client framework (Autodesk.Http.DevPortal): client defaults and the factory base that builds a client's pipeline from them.
using System;
using Autodesk.Http.CircuitBreaker;
using Autodesk.Http.Pipeline;
using Autodesk.Http.Retry;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Autodesk.Http.DevPortal
{
    // The access-control session some services scope storage by; sent as request headers.
    public class AcmSession
    {
        public string Namespace { get; set; }

        public bool CheckGroups { get; set; }
    }

    public class ClientDefaultsRetryOptions
    {
        public int Retries { get; set; } = RetryConstants.DefaultRetries;

        public TimeSpan Delta { get; set; } = RetryConstants.DefaultClientBackoff;

        public TimeSpan Min { get; set; } = RetryConstants.DefaultMinBackoff;

        public TimeSpan Max { get; set; } = RetryConstants.DefaultMaxBackoff;

        public Func<IServiceProvider, HttpRetryDetectionStrategy> GetStrategy { get; set; }

        public string HandlerName { get; set; }

        public string RetryAfterHandlerName { get; set; }

        public string LinkName { get; set; }
    }

    public class ClientDefaultsRetryAfterOptions
    {
        public string BreakerName { get; set; }

        // The longest Retry-After wait honoured.
        public TimeSpan Tolerance { get; set; } = RetryConstants.DefaultMaxBackoff;
    }

    public class ClientDefaultsOptions
    {
        public string Name { get; set; }

        public RestClientOptions RestClientOptions { get; set; }

        public PipelineOptions OAuth2Options { get; set; }

        // Null: no retries.
        public ClientDefaultsRetryOptions Retry { get; set; }

        // Null: a Retry-After answer is waited out like any other failure.
        public ClientDefaultsRetryAfterOptions RetryAfter { get; set; }

        // Null: no circuit breaker.
        public CircuitBreakerConfig CircuitBreaker { get; set; }

        // Null: no breaker policy of the client's own (see ICircuitBreakerPolicyFactory).
        public Func<IServiceProvider, Polly.IAsyncPolicy> GetCircuitBreakerPolicy { get; set; }

        public static ClientDefaultsOptions GetDefaultOptions(string clientName, CircuitBreakerConfig circuitBreaker, bool withRetries, bool withRetryAfter) =>
            GetDefaultOptions(clientName, circuitBreaker, withRetries ? new HttpRetryDetectionStrategy() : null, withRetryAfter);

        public static ClientDefaultsOptions GetDefaultOptions(string clientName, CircuitBreakerConfig circuitBreaker, HttpRetryDetectionStrategy strategy, bool withRetryAfter)
        {
            return new ClientDefaultsOptions
            {
                Name = clientName,
                RestClientOptions = new RestClientOptions(),
                CircuitBreaker = circuitBreaker,
                Retry = strategy == null ? null : new ClientDefaultsRetryOptions
                {
                    GetStrategy = sp => strategy,
                    HandlerName = clientName + "-RetryHandler",
                    RetryAfterHandlerName = clientName + "-RetryAfterHandler",
                    LinkName = clientName + "-RetryLink",
                },
                RetryAfter = !withRetryAfter ? null : new ClientDefaultsRetryAfterOptions
                {
                    BreakerName = clientName + "-RetryAfterCircuitBreaker",
                },
            };
        }
    }

    public interface IOAuth2ClientFactory<out TClient>
    {
        // A client with the pipeline the defaults describe (retries, breaker, signing).
        TClient Create(ClientDefaultsOptions options);

        // A client on the given pipeline as it is.
        TClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder);
    }

    public abstract class OAuth2ClientFactoryBase<TClient> : IOAuth2ClientFactory<TClient>
    {
        // Callers name the flag returnImmediately (008) or skipAuth (068); this stand-in signs every request either way.
        protected OAuth2ClientFactoryBase(IServiceProvider serviceProvider, bool returnImmediately = false, bool skipAuth = false)
        {
            ServiceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            _serviceProvider = serviceProvider;
            ReturnImmediately = returnImmediately;
        }

        protected IServiceProvider ServiceProvider { get; }

        protected readonly IServiceProvider _serviceProvider;

        // Whether a client may be handed out before its first token is fetched; this stand-in fetches tokens per request, so a client is always handed out at once.
        public bool ReturnImmediately { get; }

        public virtual TClient Create(ClientDefaultsOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            var restOptions = options.RestClientOptions ?? new RestClientOptions();
            var builder = new RestClientPipelineBuilder(ServiceProvider.GetService<ILoggerFactory>())
                .WithName(options.Name)
                .WithCircuitBreaker(options.CircuitBreaker)
                .WithCircuitBreakerPolicy(options.GetCircuitBreakerPolicy?.Invoke(ServiceProvider))
                .WithSigner(restOptions.Authorization?.CustomSigner);
            if (options.Retry != null)
            {
                builder.WithRetry(options.Retry.Retries, options.Retry.Min, options.Retry.Max, options.Retry.Delta,
                    options.Retry.GetStrategy?.Invoke(ServiceProvider) ?? new HttpRetryDetectionStrategy(),
                    options.RetryAfter?.Tolerance);
            }

            return CreateBare(restOptions, builder);
        }

        public abstract TClient CreateBare(RestClientOptions options, IRestClientPipelineBuilder builder);
    }
}
