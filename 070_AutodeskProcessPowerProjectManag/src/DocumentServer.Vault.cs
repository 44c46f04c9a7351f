using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A sign-in to a document service (the services implement it).</summary>
  public interface DocLogIn
  {
    bool LoggedIn { get; }

    /// <summary>The service's connection ("Server=..;UserId=.." and the like); empty when signed out.</summary>
    string ConnectionString { get; }

    /// <summary>The name the service knows the signed-in user by (the one its checkouts carry).</summary>
    string UserId { get; }

    /// <summary>Whether the signed-in user may do this on the service.</summary>
    bool HasPermission(AccessPermission perm);

    /// <summary>The cloud hubs the signed-in user reaches (none for a service without hubs).</summary>
    List<DocA360Hub> SelectA360Hubs(string whatever, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken));

    /// <summary>The projects of a cloud hub, the plant projects' hosts.</summary>
    List<DocA360Project> SelectA360ProjectsFromHub(DocA360Hub hub, System.Threading.CancellationToken ct = default(System.Threading.CancellationToken));
  }

  /// <summary>A label a document service puts on the versions of a project's files.</summary>
  public interface DocLabel
  {
  }

  /// <summary>A hub of the cloud service that holds projects.</summary>
  public interface DocA360Hub
  {
    string Name { get; }
  }

  /// <summary>A project of a cloud hub.</summary>
  public interface DocA360Project
  {
    string Name { get; }
  }

  /// <summary>What a user may do in a document service folder.</summary>
  [Flags]
  public enum FolderPermissions
  {
    None = 0,
    Read = 1,
    Write = 2,
    Delete = 4,
  }

  /// <summary>Makes the document service of a kind (registered for the kind, e.g. the vault).</summary>
  public interface PnPDocumentServerFactory
  {
    DocumentServer CreateInstance();

    DocumentServer CreateInstance(string projectId);

    /// <summary>Reads a document service from its settings file.</summary>
    DocumentServer Load(string fname);
  }

  /// <summary>
  /// The project items a document service keeps: adding, removing and locating them on the server.
  /// A server that keeps no project items does not support them.
  /// </summary>
  public abstract partial class DocumentServer
  {
    public virtual DocFolder GetDocFolder(PnPProjectFolder folder)
    {
      throw new NotSupportedException(Name);
    }

    public virtual DocFolder GetParentDocFolder(DocFolder folder)
    {
      throw new NotSupportedException(Name);
    }

    public virtual DocFolder GetFileDocFolder(DocFile file)
    {
      throw new NotSupportedException(Name);
    }

    /// <summary>Stores a file that is no project item (e.g. a support file) in a folder.</summary>
    public virtual void AddNonProjectFile(DocFolder folder, string filename, string comments)
    {
      throw new NotSupportedException(Name);
    }

    public virtual DocItem AddProjectItem(PnPProjectItem projectItem, string comments, bool bKeepCheckedOut, SyncHandler syncHandler, List<ProjectFileAssociation> assoc, out PnPSyncConflicts conflicts)
    {
      throw new NotSupportedException(Name);
    }

    public virtual DocItem AddProjectItem(PnPProjectItem projectItem, string comments, bool bKeepCheckedOut, bool bSyncMasterDb, SyncHandler syncHandler, List<ProjectFileAssociation> assoc, out PnPSyncConflicts conflicts)
    {
      throw new NotSupportedException(Name);
    }

    public virtual DocItem AddProjectFileToFolder(PnPProjectDrawing dwg, string comments, DocFolder docfolderparent, bool bSyncMasterDb, SyncHandler syncHandler, out PnPSyncConflicts conflicts)
    {
      throw new NotSupportedException(Name);
    }

    public virtual DocItem AddProjectMisc(PnPProjectMiscItem misc, string comments, DocFolder docfolderparent, bool bSyncMasterDb)
    {
      throw new NotSupportedException(Name);
    }

    public virtual DocItem AddProjectSpec(PnPProjectSpecItem spec, string comments, DocFolder docfolderparent, bool bSyncMasterDb)
    {
      throw new NotSupportedException(Name);
    }

    /// <summary>Stores a viewable of the file beside it.</summary>
    public virtual void AttachVisualization(PnPProjectFile pfile, string visualizationFile)
    {
      throw new NotSupportedException(Name);
    }

    public virtual void RemoveFile(DocFolder folder, DocFile file)
    {
      throw new NotSupportedException(Name);
    }

    public virtual void RemoveProjectItem(PnPProjectItem projectItem)
    {
      throw new NotSupportedException(Name);
    }

    public virtual void RemoveProjectItem(PnPProjectItem projectItem, bool isRecycle)
    {
      throw new NotSupportedException(Name);
    }

    public virtual void RemoveProjectItems(PnPProjectItem[] projectItems, bool isRecycle)
    {
      throw new NotSupportedException(Name);
    }
  }
}
