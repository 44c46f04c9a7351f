using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// A sign-in to the cloud services for a region and session; logged in while the sign-in service hands out an
    /// access token.
    /// </summary>
    public class CloudLogIn : DocLogIn
    {
        public CloudLogIn(string region, string sessionId)
        {
            Region = region;
            SessionId = sessionId;
        }

        public string Region { get; }

        public string SessionId { get; }

        public bool LoggedIn => !string.IsNullOrEmpty(Autodesk.WebServicesMgd.WebServicesManager.Instance.GetOAuth2AccessToken(false));

        /// <summary>The name the service knows the signed-in user by, set at sign-in.</summary>
        public string UserId { get; set; } = string.Empty;

        /// <summary>A signed-in cloud user may do what the service's projects allow (as CloudDocumentService.HasPermissionTo).</summary>
        public bool HasPermission(AccessPermission perm) => LoggedIn;

        public string ConnectionString => LoggedIn ? string.Format("Server={0};SessionId={1};UserId={2}", Region, SessionId, UserId) : string.Empty;
    }
}
