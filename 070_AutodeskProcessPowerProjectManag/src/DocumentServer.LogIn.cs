namespace Autodesk.ProcessPower.ProjectManager
{
  // The sign-in 015's Commands.PlantVaultLogIn/PlantCloudLogin ask a service for (059 vault, 044 cloud override it).
  public abstract partial class DocumentServer
  {
    /// <summary>Signs the user in to the service and returns the login; a service without a sign-in gives none.</summary>
    public virtual DocLogIn LogIn()
    {
      return null;
    }
  }
}
