using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A file as the document service keeps it (the services implement it).</summary>
  public interface DocFile : DocItem
  {
    bool CheckedOut { get; }

    string CheckedOutBy { get; }

    /// <summary>The machine the file was checked out on.</summary>
    string CheckOutMachine { get; }

    /// <summary>When the file was checked out, null when it is not.</summary>
    DateTime? CheckedOutTime { get; }

    /// <summary>When the file was last checked in.</summary>
    DateTime CheckedInTime { get; }

    /// <summary>The file's latest version.</summary>
    DocVersion Version { get; }
  }

  /// <summary>
  /// A document service a plant project's files are kept under (the cloud service, a vault):
  /// files are checked out to change them and checked in again.
  /// </summary>
  public abstract partial class DocumentServer
  {
    public abstract string Name { get; }

    public abstract bool SignedIn { get; }

    public abstract bool IsUnderDocumentControl(PnPProjectFile file);

    public abstract DocFile GetDocFile(PnPProjectFile file);

    public abstract bool CheckedOutByMe(PnPProjectFile file);

    public abstract void CheckOut(PnPProjectFile projectFile, string comments, bool bDownloadFile, SyncHandler syncHandler, out PnPSyncConflicts conflicts);

    public abstract void CheckIn(PnPProjectItem projectItem, string comments, bool bKeepCheckedOut, SyncHandler syncHandler, List<ProjectFileAssociation> assoc, out PnPSyncConflicts conflicts);

    /// <summary>Whether the item has been added to the service (not only made locally).</summary>
    public abstract bool WasAddedToServer(PnPProjectItem item);

    /// <summary>What the service holds for the part that the local copy does not (or holds otherwise).</summary>
    public abstract ProjectDifferences GetToLocalDiffs(Project project);
  }
}
