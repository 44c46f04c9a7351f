// Stands in for the maker's HTTP client framework (Autodesk.Http.Retry): which failures a client retries, and the default back-off.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using Autodesk.Http.Fluent.Implementation;

namespace Autodesk.Http.Retry
{
    public static class RetryConstants
    {
        public static readonly int DefaultRetries = 3;

        public static readonly TimeSpan DefaultClientBackoff = TimeSpan.FromMilliseconds(500);

        public static readonly TimeSpan DefaultMinBackoff = TimeSpan.FromMilliseconds(200);

        public static readonly TimeSpan DefaultMaxBackoff = TimeSpan.FromSeconds(30);
    }

    public class HttpRetryDetectionStrategy
    {
        // Transient answers: the service is busy, overloaded or briefly away.
        public static bool IsTransient(HttpStatusCode code) =>
            code == (HttpStatusCode)429 || code == HttpStatusCode.InternalServerError || code == HttpStatusCode.BadGateway ||
            code == HttpStatusCode.ServiceUnavailable || code == HttpStatusCode.GatewayTimeout || code == HttpStatusCode.RequestTimeout;

        // With no exception, the response alone decides; a cancelled call is never retried.
        public virtual bool ShouldRetry(IRestClientContext context, Exception ex, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested) return false;
            switch (ex)
            {
                case null:
                    return context?.Response != null && IsTransient(context.Response.StatusCode);
                case FluentRestException fluent:
                    return IsTransient(fluent.StatusCode);
                case HttpRequestException _:
                case System.IO.IOException _:
                case WebException _:
                case OperationCanceledException _:
                    return true;
                default:
                    return false;
            }
        }
    }
}
