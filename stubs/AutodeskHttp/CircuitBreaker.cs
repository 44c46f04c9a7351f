// Stands in for the maker's HTTP client framework (Autodesk.Http.CircuitBreaker): circuit-breaker policies a client's defaults hand to its pipeline, and the exception a failing response becomes inside them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Polly;

namespace Autodesk.Http
{
    // A failing response, thrown inside a client's circuit breaker so the breaker can count it.
    [Serializable]
    public class HttpResponseException : Fluent.Implementation.FluentRestException
    {
        public HttpResponseException(HttpResponseMessage response)
            : base(response, $"{(int)response.StatusCode} {response.ReasonPhrase}")
        {
        }
    }
}

namespace Autodesk.Http.CircuitBreaker
{
    public interface ICircuitBreakerPolicyFactory
    {
        // A breaker that counts the TException failures shouldBreak picks (and the responses whose status is in breakCodes, or that shouldBreakOnResult picks).
        IAsyncPolicy CreatePolicy<TException>(CircuitBreakerConfig config, Func<TException, bool> shouldBreak, Func<HttpResponseMessage, bool> shouldBreakOnResult = null, IEnumerable<HttpStatusCode> breakCodes = null)
            where TException : Exception;
    }

    public class CircuitBreakerPolicyFactory : ICircuitBreakerPolicyFactory
    {
        // The answers that count against a service: it is overloaded, failing or away.
        public static readonly IReadOnlyCollection<HttpStatusCode> DefaultBreakCodes = new[]
        {
            (HttpStatusCode)429, HttpStatusCode.InternalServerError, HttpStatusCode.BadGateway, HttpStatusCode.ServiceUnavailable, HttpStatusCode.GatewayTimeout,
        };

        public IAsyncPolicy CreatePolicy<TException>(CircuitBreakerConfig config, Func<TException, bool> shouldBreak, Func<HttpResponseMessage, bool> shouldBreakOnResult = null, IEnumerable<HttpStatusCode> breakCodes = null)
            where TException : Exception
        {
            if (config == null) throw new ArgumentNullException(nameof(config));
            var codes = (breakCodes ?? Enumerable.Empty<HttpStatusCode>()).ToList();
            return Policy
                .Handle<TException>(ex => shouldBreak == null || shouldBreak(ex))
                .Or<HttpResponseException>(ex => codes.Contains(ex.Response.StatusCode) || (shouldBreakOnResult?.Invoke(ex.Response) ?? false))
                .AdvancedCircuitBreakerAsync(config.FailureThreshold, config.SamplingWindow, config.MinimumThroughput, config.DurationOfBreak);
        }
    }
}
