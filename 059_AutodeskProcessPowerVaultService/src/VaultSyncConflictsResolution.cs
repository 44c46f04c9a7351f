/*
 * Adapts the data-link merge event arguments to the SyncConflictsResolution API. Cancel and
 * Conflicts pass straight through to the event arguments. Per-row overrides are MergeTarget
 * objects wrapped in VaultSyncOverride. CreateOverride makes an unregistered target, AddOverride
 * registers it in the event's map under a source row id, and TryGetOverride wraps the mapped
 * target again. A separate subclass fills the base metadata resolution's per-part conflict table.
 */
using System;
using System.Collections.Specialized;
using Autodesk.Connectivity.WebServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.VaultService
{
  public class VaultSyncConflictsResolution : SyncConflictsResolution
  {
    private MergeConflictsEventArgs m_dlmdata;
    internal VaultSyncConflictsResolution(MergeConflictsEventArgs dlmdata)
    {
      m_dlmdata = dlmdata;
    }
    public override bool Cancel
    {
      get
      {
        return m_dlmdata.Cancel;
      }
      set
      {
        m_dlmdata.Cancel = value;
      }
    }
    public override PnPSyncConflicts Conflicts
    {
      get
      {
        return m_dlmdata.Conflicts;
      }
    }
    /// <summary>
    /// The new target is not registered until it is passed to AddOverride.
    /// </summary>
    public override SyncOverride CreateOverride(int rowid)
    {
      return new VaultSyncOverride(new MergeTarget(rowid));
    }
    /// <summary>
    /// Only a VaultSyncOverride is accepted. Any other SyncOverride, or null, throws
    /// ArgumentException.
    /// </summary>
    public override void AddOverride(int srcrid, SyncOverride target)
    {
      var target_ex = target as VaultSyncOverride;
      if (null == target_ex)
      {
        throw new ArgumentException();
      }
      m_dlmdata.AddMapEntry(srcrid, target_ex.Target);
    }
    /// <summary>
    /// On a hit, a new wrapper is made around the stored target. On a miss, target is left
    /// unchanged and false is returned.
    /// </summary>
    public override Boolean TryGetOverride(int srcrid, ref SyncOverride target)
    {
      MergeTarget tgt = null;
      if (m_dlmdata.TryGetMapEntry(srcrid, ref tgt))
      {
        target = new VaultSyncOverride(tgt);
        return true;
      }
      return false;
    }
  }

  public class VaultSyncOverride : SyncOverride
  {
    private MergeTarget m_tgt;
    internal VaultSyncOverride(MergeTarget tgt)
    {
      m_tgt = tgt;
    }
    internal MergeTarget Target
    {
      get { return m_tgt;  }
    }
    public override void AddValueOverride(String name, Object val)
    {
      m_tgt.AddValueOverride(name, val);
    }
    public override StringCollection OverridenProperties
    {
      get { return m_tgt.OverridenProperties; }
    }
    public override Boolean TryGetOverrideValue(string name, ref object val)
    {
      return m_tgt.TryGetOverrideValue(name, ref val);
    }
  }

  class VaultSyncMetadataConflictResolution : SyncMetadataConflictsResolution
  {
    internal VaultSyncMetadataConflictResolution()
      : base()
    {
    }
    /// <summary>
    /// Stores the conflicts by part name in the base class table, replacing any set stored earlier
    /// under the same name.
    /// </summary>
    internal void SetConflicts(string partname, PnPSyncConflicts conflicts)
    {
      m_pdbconflicts[partname] = conflicts;
    }
  }
}
