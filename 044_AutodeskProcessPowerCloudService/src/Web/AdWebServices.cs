/*
 * Builds HttpClients for the collaboration service and two request objects. Each client gets the
 * user's bearer token and the region header from Sign when it is created. The retry variant puts
 * RetryHandler in front of the normal handler, so every send through that client loops there
 * before its response reaches the caller.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.WebServicesMgd;

namespace Autodesk.ProcessPower.CloudService.Web
{
    /// <summary>
    /// Makes the signed HTTP clients and the requests of the project-collaboration service: a client carries the
    /// signed-in user's token (none when nobody is signed in) and the region.
    /// </summary>
    public static class AdWebServices
    {
        /// <summary>
        /// Counts retries after the first send, so a request goes out at most four times.
        /// </summary>
        private const int MaxRetries = 3;

        public static HttpClient CreateSignedClient(string region, Autodesk.WebServicesMgd.HttpMethod method, string uri)
        {
            return Sign(new HttpClient(), region);
        }

        /// <summary>As CreateSignedClient, but a request that fails with 429 or a server error is sent again, up to three times.</summary>
        public static HttpClient CreateSignedClientRetry(string region, Autodesk.WebServicesMgd.HttpMethod method, string uri)
        {
            return Sign(new HttpClient(new RetryHandler(new HttpClientHandler())), region);
        }

        public static GetStorageIdsRequest CreateGetStorageIdsRequest(int qty)
        {
            return new GetStorageIdsRequest() { Count = qty };
        }

        public static GetProjectInfoRequest CreateGetProjectInfoRequest(string prjid)
        {
            return new GetProjectInfoRequest(prjid);
        }

        private static HttpClient Sign(HttpClient client, string region)
        {
            // The token is copied into the default headers once, so a client keeps the token it
            // was made with.
            string token = WebServicesManager.Instance.GetOAuth2AccessToken(true);
            if (!string.IsNullOrEmpty(token))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            if (!string.IsNullOrEmpty(region))
                client.DefaultRequestHeaders.Add("x-ads-region", region);
            return client;
        }

        private class RetryHandler : DelegatingHandler
        {
            public RetryHandler(HttpMessageHandler inner) : base(inner) { }

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
            {
                for (int attempt = 0; ; attempt++)
                {
                    HttpResponseMessage response = await base.SendAsync(request, ct).ConfigureAwait(false);
                    // Status 429 and every 5xx status count as transient; any other response, 4xx
                    // included, returns at once.
                    bool transient = (int)response.StatusCode == 429 || (int)response.StatusCode >= 500;
                    if (!transient || attempt == MaxRetries)
                        return response;
                    // Only a response that is about to be replaced is disposed; the final one goes
                    // to the caller undisposed.
                    response.Dispose();
                    // The wait grows by 200 ms each time: 200, 400, then 600 ms before the second,
                    // third and fourth sends. Cancelling ct ends the wait with an exception.
                    await Task.Delay(200 * (attempt + 1), ct).ConfigureAwait(false);
                }
            }
        }
    }
}
