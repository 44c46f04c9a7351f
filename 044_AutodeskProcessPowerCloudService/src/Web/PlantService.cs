using System;

namespace Autodesk.ProcessPower.CloudService.Core
{
    /// <summary>
    /// Base of the cloud services (P360Service, ProjectsService): the request headers both put on their clients'
    /// options and the region a client falls back to.
    /// </summary>
    public abstract class PlantService
    {
        protected const string US = "US";
        protected const string x_ads_region = "x-ads-region";
        protected const string x_request_id = "x-request-id";
        protected const string session_id_key = "session-id";
        protected const string product_name = "product-name";
        protected const string product_version = "product-version";
        protected const string local_client_id = "local-client-id";
        protected const string accept_language = "Accept-Language";

        private static readonly string s_localClientId = Guid.NewGuid().ToString("N");

        /// <summary>One id for this running client, the same on every request it sends.</summary>
        protected static string GenerateLocalClientId()
        {
            return s_localClientId;
        }

        /// <summary>The session id a client sends: the caller's, or this client's own id when it has none.</summary>
        protected static string GetSessionId(string sessionId)
        {
            return string.IsNullOrEmpty(sessionId) ? s_localClientId : sessionId;
        }
    }
}
