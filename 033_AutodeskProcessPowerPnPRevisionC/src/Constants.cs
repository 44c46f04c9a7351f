/*
 * Defines the public entry point for the revision cloud manager: callers get an instance from
 * CreateManager, which returns the internal RevCloudManager, and then drive it through Initialize,
 * import-change processing, reset and Terminate. RevCloudManager keeps the data manager it works
 * against and a pointer to a native revision cloud manager, and passes project drawing-removal
 * events on to native code. A flag marks when its APIs are disabled: it is set while reactors are
 * removed or while a drawing-removal event is being handled, and cleared otherwise.
 */
using System;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.PnPRevisionCloud
{
  public abstract class RevisionCloudManager
  {
    /// <summary>
    /// Initializes the PnP Revision Cloud Manager
    /// </summary>
    /// <param name="dm">PnP Data Manager reference</param>
    public abstract void Initialize(PnPDataManager.PnPDataManager dm);

    /// <summary>
    /// Terminates the PnP Revision Cloud Manager
    /// </summary>
    public abstract void Terminate();

    /// <summary>
    /// Processes an import change event.
    /// </summary>
    /// <param name="prj">Project</param>
    /// <param name="pnpid">PnP Id</param>
    /// <param name="dwgid">Dwg Id</param>
    /// <param name="oid">ObjectId for which its value changed</param>
    /// <param name="ppoid">PnP object id</param>
    /// <param name="importEvent">The PnP Data Manager import event during which the change was made.</param>
    public abstract void ProcessImportChange(Project prj, int pnpid, int dwgid, ObjectId oid, 
                                             PpObjectId ppoid, PnPDataGridViewImportEventType importEvent);
 
    /// <summary>
    /// Invoked when an import reset event occurs.
    /// </summary>
    /// <param name="dm">PnPDataManager</param>
    public abstract void ImportChangesReset(PnPDataManager.PnPDataManager dm);

    /// <summary>
    /// Factory through which callers see only the abstract type; each call creates a new instance.
    /// </summary>
    public static RevisionCloudManager CreateManager()
    {
      return new RevCloudManager();
    }

    public RevisionCloudManager()
    {
    }
  }

  internal partial class RevCloudManager : RevisionCloudManager
  {
    private PnPDataManager.PnPDataManager m_dm = null;
    /// <summary>
    /// Native manager handed to Module1.DwgToBeRemoved when a project drawing is about to be
    /// removed.
    /// </summary>
    private unsafe PnPRevCloudManager* m_pPnPRevCloudManager;
    /// <summary>
    /// True while reactors are removed or a drawing-removal event is in progress; AddReactors and
    /// the handler's finally block set it back to false.
    /// </summary>
    private bool   m_bDisableApis = false;

    public unsafe AcPpDataLinksManager* GetDataLinksManager()
    {
     AcPpDataLinksManager* pRet = GetDataLinksManager(m_dm.CurrentProjectPart);
     // Keeps this instance reachable until the native pointer has been obtained from the current
     // project part.
     GC.KeepAlive(this);
     return pRet;
    }

    public ValueType GetObjectExtents(int rowId, int dwgId)
    {
      ValueType ext = (ValueType)m_dm.GetGeometricExtents(rowId, dwgId);
      GC.KeepAlive(this);
      return ext;
    }

    private void AddReactors(PnPDataManager.PnPDataManager dm)
    {
      Project.DrawingToBeRemovedEvent += new DrawingToBeRemovedEventHandler(DwgToBeRemovedEvent);
      m_bDisableApis = false;
    }

    private void RemoveReactors(PnPDataManager.PnPDataManager dm)
    {
      Project.DrawingToBeRemovedEvent -= new DrawingToBeRemovedEventHandler(DwgToBeRemovedEvent);
      m_bDisableApis = true;
    }

    private unsafe void DwgToBeRemovedEvent(object sender, DrawingToBeRemovedEventArgs args)
    {
      // Unsubscribes for the duration of the native call so a removal raised inside it cannot
      // re-enter this handler; the finally block resubscribes and clears the flag even if the call
      // throws.
      Project.DrawingToBeRemovedEvent -= new DrawingToBeRemovedEventHandler(DwgToBeRemovedEvent);
      m_bDisableApis = true;
      try
      {
        // Stays null when the event carries no database, so the native call then receives a null
        // database.
        AcDbDatabase* pDatabase = null;
        if (args.DwgDb != null)
          pDatabase = (AcDbDatabase*)args.DwgDb.UnmanagedObject.ToPointer();
        Module1.DwgToBeRemoved(m_pPnPRevCloudManager, args.DwgId, pDatabase);
      }
      finally
      {
        Project.DrawingToBeRemovedEvent += new DrawingToBeRemovedEventHandler(DwgToBeRemovedEvent);
        m_bDisableApis = false;
      }
    }

    private bool IsProjectMode(PnPDataManager.PnPDataManager dm)
    {
        if (dm != null && dm.DMModes.CurrentMode != null)
        {
            string mode = "ProjectView";
            // The comparison is case-sensitive, so only a ModeId of exactly "ProjectView" counts
            // as project mode.
            bool bRet = 0 == string.Compare(dm.DMModes.CurrentMode.ModeId, mode, false);
            GC.KeepAlive(this);
            return bRet;
        }
        GC.KeepAlive(this);
        return false;
    }

    private PnPDMToolStripButton GetHideRevCloudsButton()
    {
        PnPDataManager.PnPDataManager pPnPDataManager = m_dm;
        // Returns null when no data manager has been set, so callers must handle a missing button.
        if (pPnPDataManager == null)
            return null;

        PnPDMToolStripItemCollection pItems = pPnPDataManager.DMToolStripMenu.ImportToolStrip.Items;
        string hideRevCloudString = PnPDataManagerToolStripMenu.ImportButtonHideRevisionClouds;
        PnPDMToolStripItem pItem = pItems[hideRevCloudString];
        GC.KeepAlive(this);
        // The as cast yields null when the item found is not a PnPDMToolStripButton.
        return pItem as PnPDMToolStripButton;
    }
  }
}
