// Stands in for the host's web services manager (Autodesk.WebServicesMgd): the sign-in and entitlement service of the
// maker's account. The user signed in is the one the setting PLANT_SIGNIN_USER (an environment variable) names; the
// access token is that user's name, which the cloud stand-in takes as the user. Unset, nobody is signed in. The
// entitlement service cannot be reached: every entitlement request is refused.
using System;

namespace Autodesk.WebServicesMgd
{
  public class WebServicesManager
  {
    private static readonly WebServicesManager s_instance = new WebServicesManager();

    public static WebServicesManager Instance
    {
      get { return s_instance; }
    }

    private static string SignedInUser
    {
      get { return Environment.GetEnvironmentVariable("PLANT_SIGNIN_USER"); }
    }

    /// <summary>The entitlement service cannot be reached: the user is never entitled.</summary>
    public bool getServiceEntitlements()
    {
      return false;
    }

    /// <summary>The signed-in user's access token; null while nobody is signed in.</summary>
    public string GetOAuth2AccessToken(bool refresh)
    {
      return string.IsNullOrEmpty(SignedInUser) ? null : SignedInUser;
    }

    /// <summary>There is no sign-in page here: the user the setting names is signed in already, or nobody is.</summary>
    public string InitiateLogin()
    {
      return null;
    }
  }
}
