using System;

namespace Autodesk.ProcessPower.ProjectManager
{
  // The document service's session as the create-project wizard (015) uses it through the base class: sign in with a
  // login, whether the service is set up for plant projects, the user's permissions, the working folder the service
  // enforces, its root folder and its projects. The services (059 vault, 044 cloud) override them.
  public abstract partial class DocumentServer : IDisposable
  {
    /// <summary>Signs in with the login at the service's own address.</summary>
    public void SignIn(DocLogIn login)
    {
      SignIn(login, null);
    }

    public virtual void SignIn(DocLogIn login, string url)
    {
      throw new NotSupportedException(Name + " does not sign in.");
    }

    /// <summary>Whether the service holds the folders plant projects need (an administrator sets them up).</summary>
    public virtual bool ReadyForUse
    {
      get { return false; }
    }

    public virtual bool HasPermissionTo(AccessPermission perm)
    {
      return false;
    }

    /// <summary>Whether every project of the service must be kept in RequiredWorkingFolder.</summary>
    public virtual bool IsWorkingFolderEnforced
    {
      get { return false; }
    }

    public virtual string RequiredWorkingFolder
    {
      get { return null; }
    }

    /// <summary>The service's folder that holds the plant projects.</summary>
    public virtual string RootFolderName
    {
      get { throw new NotSupportedException(Name); }
    }

    /// <summary>The plant projects the service holds.</summary>
    public virtual DocProject[] GetDocProjects()
    {
      throw new NotSupportedException(Name);
    }

    /// <summary>Fetches the service's project into the local folder (missing or empty) and gives it opened, kept under this service.</summary>
    public virtual PlantProject DownloadProject(DocProject docprj, string localpath, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken))
    {
      throw new NotSupportedException(Name);
    }

    /// <summary>Ends the session.</summary>
    public virtual void Dispose()
    {
    }

    /// <summary>Writes the service's settings (which server, vault and project) to a file its factory's Load reads back.</summary>
    public virtual void Serialize(string fname)
    {
      throw new NotSupportedException(Name);
    }
  }

  /// <summary>The document service factories by kind ("Vault", ...), names compared without case; each service registers its own.</summary>
  public static class PnPDocumentServerFactoryRegistry
  {
    private static readonly System.Collections.Generic.Dictionary<string, PnPDocumentServerFactory> s_factories =
      new System.Collections.Generic.Dictionary<string, PnPDocumentServerFactory>(StringComparer.OrdinalIgnoreCase);

    public static void RegisterFactory(string kind, PnPDocumentServerFactory factory)
    {
      s_factories[kind] = factory;
    }

    /// <summary>The factory registered for the kind, or null.</summary>
    public static PnPDocumentServerFactory GetFactory(string kind)
    {
      PnPDocumentServerFactory factory;
      return s_factories.TryGetValue(kind, out factory) ? factory : null;
    }
  }
}
