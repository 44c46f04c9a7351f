using Autodesk.WebServicesMgd;
namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>
    /// Static-only wrapper; entitlement state is read from the shared WebServicesManager instance
    /// on every call.
    /// </summary>
    public class EntitlementCheck
    {
        /// <summary>
        /// Returns the entitlement for the user. 
        /// This verifies if the user that is logged in has correct entitlement to use PnP.
        /// </summary>
        public static bool GetEntitlement()
        {
            // No result is cached here, so each call reaches the web services manager again.
            return  WebServicesManager.Instance.getServiceEntitlements();
        }

    }
}
