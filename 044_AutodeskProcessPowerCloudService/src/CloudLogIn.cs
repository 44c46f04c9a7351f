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
    }
}
