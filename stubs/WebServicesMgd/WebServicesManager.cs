// Stands in for the host's web services manager (Autodesk.WebServicesMgd): the sign-in and entitlement
// service of the maker's account. It cannot be had here, so nobody is ever signed in and every entitlement
// request is refused.
namespace Autodesk.WebServicesMgd
{
  public class WebServicesManager
  {
    private static readonly WebServicesManager s_instance = new WebServicesManager();

    public static WebServicesManager Instance
    {
      get { return s_instance; }
    }

    /// <summary>The entitlement service cannot be reached: the user is never entitled.</summary>
    public bool getServiceEntitlements()
    {
      return false;
    }

    /// <summary>Nobody is signed in: there is no access token to give.</summary>
    public string GetOAuth2AccessToken(bool refresh)
    {
      return null;
    }

    /// <summary>The sign-in service cannot be reached: there is no sign-in page to open.</summary>
    public string InitiateLogin()
    {
      return null;
    }
  }
}
