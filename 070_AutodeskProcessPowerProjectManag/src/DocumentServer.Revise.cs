using System;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  // The revision, sign-out and file-state members the project manager UI (015) calls on the base class; the services
  // (059 vault, 044 cloud) override the ones they keep. A service without revisions has no schemes and no life cycle.
  public abstract partial class DocumentServer
  {
    /// <summary>The service's revision schemes.</summary>
    public virtual DocRevDef[] GetRevisionDefinitions()
    {
      return new DocRevDef[0];
    }

    /// <summary>The revision labels the file may take next under the scheme.</summary>
    public virtual string[] GetNextFileRevisionNumber(PnPProjectFile pfile, DocRevDef revdef)
    {
      throw new NotSupportedException(Name + " keeps no revisions.");
    }

    /// <summary>Gives each file the revision label under its scheme.</summary>
    public virtual void ReviseDocFiles(PnPProjectFile[] pfiles, DocRevDef[] revdefs, string[] revnumbers, string comments)
    {
      throw new NotSupportedException(Name + " keeps no revisions.");
    }

    /// <summary>Whether the local copy holds the service's latest version of the file.</summary>
    public virtual bool HaveHeadRevisionData(PnPProjectFile pfile)
    {
      throw new NotSupportedException(Name);
    }

    /// <summary>Whether the local file is the same as the service's copy.</summary>
    public virtual bool IsLocalFileTheSame(PnPProjectFile pfile)
    {
      throw new NotSupportedException(Name);
    }

    /// <summary>Whether the file is new locally and another user added one of its name on the service.</summary>
    public virtual bool IsNewDuplicate(PnPProjectFile pfile)
    {
      throw new NotSupportedException(Name);
    }

    public virtual bool CheckedOutByMe(DocFile docfile)
    {
      throw new NotSupportedException(Name);
    }

    /// <summary>Whether the item's life cycle state lets the user do it; a service without life cycles lets every state.</summary>
    public virtual bool HasLifeCycleStatePermissionTo(DocItem item, LifeCycleAccessPermission perm)
    {
      return true;
    }

    /// <summary>Whether the service serves this product version.</summary>
    public virtual bool IsProductVersionOk(string productName, string productVersion)
    {
      throw new NotSupportedException(Name);
    }

    /// <summary>Ends the sign-in.</summary>
    public virtual void SignOut()
    {
      throw new NotSupportedException(Name + " does not sign out.");
    }

    /// <summary>The links the service keeps from the file's version (null: its latest) to other files (xrefs ...).</summary>
    public virtual ProjectFileAssociation[] GetAssociations(PnPProjectFile item, DocVersion ver)
    {
      return new ProjectFileAssociation[0];
    }

    /// <summary>Replaces the links the service keeps from the file's latest version.</summary>
    public virtual void SetAssociations(PnPProjectFile item, ProjectFileAssociation[] assocs, string comments)
    {
      throw new NotSupportedException(Name + " keeps no file links.");
    }

    /// <summary>Downloads the version of the project file to its local path (conflicts: what merging its data left).</summary>
    public virtual void DownloadDocVersion(PnPProjectFile pfile, DocVersion version, SyncHandler syncHandler, ref PnPSyncConflicts conflicts)
    {
      DownloadDocVersion(GetDocFile(pfile), version, LocalResolvedFilePath(pfile));
    }
  }
}
