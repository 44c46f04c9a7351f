using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A file as the document service keeps it.</summary>
  public class DocFile : DocItem
  {

    public bool CheckedOut { get; set; }

    public string CheckedOutBy { get; set; }

    /// <summary>When the file was last checked in.</summary>
    public DateTime CheckedInTime { get; set; }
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

    public abstract void CheckOut(PnPProjectFile file, string comment, bool download, object progress, out PnPSyncConflicts unresolvedConflicts);

    public abstract void CheckIn(PnPProjectFile file, string comment, bool keepCheckedOut, object progress, List<ProjectFileAssociation> associations, out PnPSyncConflicts conflicts);

    /// <summary>Whether the item has been added to the service (not only made locally).</summary>
    public abstract bool WasAddedToServer(PnPProjectItem item);

    /// <summary>What the service holds for the part that the local copy does not (or holds otherwise).</summary>
    public abstract ProjectDifferences GetToLocalDiffs(Project project);
  }
}
