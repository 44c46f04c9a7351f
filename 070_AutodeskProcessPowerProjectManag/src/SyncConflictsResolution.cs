using System.Collections.Specialized;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>Told of the conflicts of a synchronization of the given kind; may resolve or cancel them.</summary>
  public delegate void SyncHandler(SyncType type, SyncConflictsResolution resolution);

  /// <summary>Told of the settings and metadata conflicts (and changed files) of a project synchronization.</summary>
  public delegate void MetadataSyncHandler(SyncType type, SyncMetadataConflictsResolution resolution);

  /// <summary>
  /// The conflicts of one part's synchronization as a document service hands them to its SyncHandler, with the
  /// overrides the handler sets on target rows.
  /// </summary>
  public abstract class SyncConflictsResolution
  {
    /// <summary>Conflict statuses of document files, after the synchronization's own (PnPSyncConflict).</summary>
    public const int DOCUMENT_SYNC_SERVER_FILE_EXITS = PnPSyncConflict.SYNC_CUSTOME_ERROR_BASE + 1;
    public const int DOCUMENT_SYNC_LOCAL_FILE_EXITS = PnPSyncConflict.SYNC_CUSTOME_ERROR_BASE + 2;
    public const int DOCUMENT_SYNC_LOCAL_FILE_RENAMED = PnPSyncConflict.SYNC_CUSTOME_ERROR_BASE + 3;
    public const int DOCUMENT_SYNC_LOCAL_FILE_RENAME_FAILED = PnPSyncConflict.SYNC_CUSTOME_ERROR_BASE + 4;

    public abstract bool Cancel { get; set; }

    public abstract PnPSyncConflicts Conflicts { get; }

    /// <summary>A new override for the target row.</summary>
    public abstract SyncOverride CreateOverride(int rowid);

    /// <summary>Merges the source row into the override's target.</summary>
    public abstract void AddOverride(int srcrid, SyncOverride target);

    public abstract bool TryGetOverride(int srcrid, ref SyncOverride target);
  }

  /// <summary>Property values that replace the merged ones on a target row.</summary>
  public abstract class SyncOverride
  {
    public abstract void AddValueOverride(string name, object val);

    public abstract StringCollection OverridenProperties { get; }

    public abstract bool TryGetOverrideValue(string name, ref object val);
  }

  /// <summary>The metadata conflicts of each part of a project (by part name) and the project's changed files.</summary>
  public class SyncMetadataConflictsResolution
  {
    protected Dictionary<string, PnPSyncConflicts> m_pdbconflicts = new Dictionary<string, PnPSyncConflicts>();

    public bool Cancel { get; set; }

    public ChangedFiles ChangedFiles { get; } = new ChangedFiles();

    /// <summary>The part's conflicts, or null when it has none.</summary>
    public PnPSyncConflicts GetConflicts(string partname)
    {
      return m_pdbconflicts.TryGetValue(partname, out PnPSyncConflicts conflicts) ? conflicts : null;
    }
  }
}
