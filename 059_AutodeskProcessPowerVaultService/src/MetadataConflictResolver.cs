/*
 * Removes metadata synchronization conflicts on the Vault-maintained columns of the PnPDrawings
 * table, so those columns never reach conflict resolution. Every other conflict stays in the set
 * unchanged. The sync direction and resolution mode go straight to the default resolver base.
 */
using System;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using System.Collections;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.VaultService
{
  class MetadataConflictResolver : Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncDefaultConflictResolver
  {
    public MetadataConflictResolver(
      Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncDirection dir,
      Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflictResolution res
      )
      : base(dir, res)
    {
    }
    /// <summary>
    /// Works in two passes: it first collects matching conflicts and then removes them. Removing
    /// inside the index loop would shift the later conflicts down, so the entry after each removal
    /// would be skipped.
    /// </summary>
    public override bool StartResolving(Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts conflicts)
    {
      ArrayList tobeRemoved = new ArrayList();
      for (int cidx = 0; cidx < conflicts.MetadataConflictsCount; ++cidx)
      {
        var conflict = (Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncMetadataConflict)conflicts.GetMetadataConflict(cidx);
        // All four update/delete pairings qualify. Conflicts of any other type are never collected
        // and stay in the set.
        if (   conflict.Type == Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncMetadataConflictType.Update_Update
            || conflict.Type == Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncMetadataConflictType.Delete_Update
            || conflict.Type == Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncMetadataConflictType.Update_Delete
            || conflict.Type == Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncMetadataConflictType.Delete_Delete
           )
        {
          // Table and column names are compared ordinally and without case, so "pnpdrawings" and
          // "vaultfileid" also match.
          if (0 == String.Compare(conflict.TableName, "PnPDrawings", StringComparison.OrdinalIgnoreCase))
          {
            //only a small subset of columns might be potentially altered in Vault
            if (   0 == String.Compare(conflict.ColumnName, "VaultCheckedOut", StringComparison.OrdinalIgnoreCase)
                || 0 == String.Compare(conflict.ColumnName, "VaultCloaked", StringComparison.OrdinalIgnoreCase)
                || 0 == String.Compare(conflict.ColumnName, "VaultFileId", StringComparison.OrdinalIgnoreCase)
                || 0 == String.Compare(conflict.ColumnName, "VaultFileMasterId", StringComparison.OrdinalIgnoreCase)
               )
            {
              tobeRemoved.Add(conflict);
            }
          }
        }
      }
      // The removal happens only after the scan, so the indices used by GetMetadataConflict stay
      // valid while it runs.
      foreach (Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncMetadataConflict c in tobeRemoved)
      {
        conflicts.RemoveMetadataConflict(c);
      }
      // Returns true whatever was found, even when nothing was removed. The base StartResolving is
      // not called here.
      return true;
    }
  }
}
