using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.SyncExtension;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>Whether an object's spec matches the spec of its line (P&amp;ID parts check it).</summary>
  public enum OffSpecCheckingStatus
  {
    NA,
    NoCheck,
    InSpec,
    OffSpec,
    SYNTAX_STATE_NON_SPEC,
    SYNTAX_STATE_SPEC,
    SYNTAX_STATE_OFF_SPEC
  }

  /// <summary>What was done to a part's pipe specs.</summary>
  public enum PipeSpecsOperation
  {
    ActiveSpec,
    UpdateSpec,
    FetchFromCatalog
  }

  public class PipeSpecsEventArgs : EventArgs
  {
    public PipeSpecsEventArgs(PipeSpecsOperation operation)
    {
      OpertionType = operation;
    }

    public PipeSpecsOperation OpertionType { get; set; }
  }

  public delegate void PipeSpecsModifiedEventHandler(object sender, PipeSpecsEventArgs args);

  /// <summary>
  /// The members a part kind (P&amp;ID, piping, ortho) overrides, with the plain behaviour of a part
  /// that has none of that kind's data: no tag formats, no specs, no groups, no extra sections.
  /// </summary>
  public abstract partial class Project
  {
    public event PipeSpecsModifiedEventHandler PipeSpecsModified;

    protected void RaisePipeSpecsModifiedEvent(PipeSpecsEventArgs args)
    {
      PipeSpecsModified?.Invoke(this, args);
    }

    /// <summary>Updates a drawing's values that come from outside the drawing; true when done.</summary>
    public virtual bool UpdateExternalAcquisitionValues(Database dwg, StringCollection tblNames)
    {
      return true;
    }

    public virtual bool SupportRevisionClouds
    {
      get { return false; }
    }

    public virtual bool IsSpecDrivenProject()
    {
      return false;
    }

    public virtual OffSpecCheckingStatus IsOnSpec(ObjectId id, DataLinksManager dlMgr)
    {
      return OffSpecCheckingStatus.NA;
    }

    public virtual StringCollection GetTagFormats(string strClassName, bool bIncludeInherited)
    {
      return new StringCollection();
    }

    public virtual Dictionary<string, Tuple<string, string>> GetAllTagFormats()
    {
      return new Dictionary<string, Tuple<string, string>>();
    }

    public virtual bool GetTagFormat(string strName, out string strValue, out string strBaseClass)
    {
      strValue = null;
      strBaseClass = null;
      return false;
    }

    public virtual bool SetTagFormat(string strName, string strValue, string strClassName, bool bCommit)
    {
      return false;
    }

    /// <summary>Removes the tag format of the name; false when the part keeps none of that name.</summary>
    public virtual bool DeleteTagFormat(string strName, bool bCommit)
    {
      return false;
    }

    /// <summary>The row ids of the part's line groups (of one drawing, or all when dwg is null).</summary>
    public virtual PnPRowIdArray GetGroupIds(Database dwg, bool bHasItems)
    {
      return new PnPRowIdArray();
    }

    /// <summary>Selects, in the diffs, what the selected conflicts need merged with them.</summary>
    public virtual void SelectDependenciesToMerge(ProjectDiffs diffs)
    {
    }

    /// <summary>
    /// The files a project file takes with it (project file, reference type, read only, virtual,
    /// timestamp); the base names none.
    /// </summary>
    public virtual List<Tuple<PnPProjectFile, string, bool, bool, long>> SelectRelatedProjectFiles(PnPProjectFile pfile, Database db)
    {
      return new List<Tuple<PnPProjectFile, string, bool, bool, long>>();
    }

    /// <summary>Removes the drawing of that guid from the part's cache; false when the part does not hold it.</summary>
    public virtual bool RemovePnPDrawingFile(string drawinguid)
    {
      DataLinksManager dlm = this.DataLinksManager;
      int dwgId = null == dlm ? -1 : dlm.GetDrawingId(drawinguid);
      if (dwgId <= 0)
      {
        return false;
      }
      dlm.RemoveDrawing(dwgId);
      return true;
    }

    /// <summary>The resolver of the changes of the local workspace relayed to the part's data source.</summary>
    public virtual PnPSyncDirectFilteredConflictResolver LocalWorkspaceConflictResolver
    {
      get { return new PnPSyncDirectFilteredConflictResolver(PnPSyncDirection.eLocalWorkspaceToExternalDataSource, PnPSyncConflictResolution.eRelayChangesForEachRow); }
    }

    public virtual bool ContainsImportExportSection()
    {
      return false;
    }

    public virtual bool ContainsReportSection()
    {
      return false;
    }

    /// <summary>Whether a settings section ("ProjectFiles/...", "ProjectDirectories/...") names a file or folder.</summary>
    protected virtual bool ContainsReferenceTo(string section)
    {
      return false;
    }

    /// <summary>Adds the row ids of the part's own metadata tables (during acquisition, sync or commit).</summary>
    protected virtual void CollectCustomMetadataRowIds(PnPRowIdArray rowid)
    {
    }

    /// <summary>Forgets values the part read from its cache, so they are read anew.</summary>
    public virtual void ClearCache()
    {
    }

    /// <summary>Drops the changes not yet saved to the part's cache database.</summary>
    public virtual void DiscardChanges()
    {
      PnPDatabase db = this.CacheDatabase;
      if (null != db)
      {
        db.RejectChanges();
      }
    }
  }
}
