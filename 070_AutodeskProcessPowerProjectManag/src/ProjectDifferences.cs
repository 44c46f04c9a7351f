using System.Collections.Generic;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// The differences between a part on the document service and its local copy, one list per kind;
  /// each entry's Data is the item concerned.
  /// </summary>
  public class ProjectDifferences
  {
    public List<PnPSyncConflict> AddedFolders { get; } = new List<PnPSyncConflict>();

    public List<PnPSyncConflict> RemovedFolders { get; } = new List<PnPSyncConflict>();

    public List<PnPSyncConflict> UpdatedFolders { get; } = new List<PnPSyncConflict>();

    public List<PnPSyncConflict> AddedFiles { get; } = new List<PnPSyncConflict>();

    public List<PnPSyncConflict> RemovedFiles { get; } = new List<PnPSyncConflict>();

    public List<PnPSyncConflict> UpdatedFiles { get; } = new List<PnPSyncConflict>();

    /// <summary>The differences that are no project item's.</summary>
    public List<PnPSyncConflict> Others { get; } = new List<PnPSyncConflict>();
  }
}
