/*
 * Reacts to AutoCAD document and command events for the project manager control and chooses its
 * tool palette group. Document creation, activation and command events update the control's
 * enabled state, tree and bottom panel right away. Document destruction queues work instead:
 * check-ins and undo-checkouts go into m_DwgsToCheckin and m_DwgsToUncheck, tree refreshes go into
 * m_strDocGuidMapToBeDestroyed, and each batch is handled by one Application.Idle handler. That
 * handler is attached when its queue goes from empty to non-empty, and it detaches itself and
 * clears the queue. Destruction also settles the drawing's work history entry from m_docDataMap,
 * and closing the symbol and style cache drawing schedules synchStylesOnIdle, which runs
 * synchStyles on each open drawing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using MultiSelectTreeView;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.AcPp3dDataLinks;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.PnP3dPlantContentUpgrade;
using Autodesk.ProcessPower.PnPDataGrid;
using Autodesk.ProcessPower.PnID;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PnIDDwgValidation;
using Autodesk.ProcessPower.PnIDGUIUtil;

using DataManagerDataCache;
using Autodesk.ProcessPower.PnPDataManager;

using Application = System.Windows.Forms.Application;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public abstract partial class PrjMgrBaseUsrCtrl : UserControl
    {
        /// <summary>
        /// Finds a fallback palette group from the product and P&amp;ID standard, then activates
        /// the project's configured group. If activation fails it tries the fallback, then "All
        /// Palettes".
        /// </summary>
        public void DoLoadToolPalette()
        {
            PnIdProject oProject = (PnIdProject)PlantApplication.ProjectPart("PnId");

            // The P&ID part must be loaded even when the product is Plant 3D and the piping
            // palette is chosen.
            if(oProject == null || !oProject.Isloaded())
                return;

            string starPalette = null;
            // The product test comes first, so in Plant 3D the P&ID standard is never consulted. A
            // standard not matched below leaves starPalette null, so nothing is recorded or
            // activated.
            if (ProductInfo.isProductPlant3D())
            {
                starPalette = Utils.GetPalPipingCompString();
            }
            else if (oProject.PnidStandard == PnidStandard.PIP)
            {
                starPalette = Utils.GetPalPIPString();
            }
            else if (oProject.PnidStandard == PnidStandard.ISO)
            {
                starPalette = Utils.GetPalISOString();
            }
            else if (oProject.PnidStandard == PnidStandard.ISA)
            {
                starPalette = Utils.GetPalISAString();
            }
            else if (oProject.PnidStandard == PnidStandard.Proprietary)
            {
                // Proprietary projects share the PIP fallback string.
                starPalette = Utils.GetPalPIPString();
            }
            else if (oProject.PnidStandard == PnidStandard.DIN)
            {
                starPalette = Utils.GetPalDINString();
            }
            else if (oProject.PnidStandard == PnidStandard.JIS)
            {
                starPalette = Utils.GetPalJISString();
            }

            if (starPalette != null)
            {

              // Both configured group names are recorded before any activation is tried, so they
              // are stored even if activation falls back.
              string paletteToActivate = ProductInfo.isProductPlant3D() ? oProject.ToolPaletteGroupNameForPiping : oProject.ToolPaletteGroupNameForPnid;
              ProjectDetailsUserCtrl.CurrentPaletteForPnid = oProject.ToolPaletteGroupNameForPnid;
              ProjectDetailsUserCtrl.CurrentPaletteForPiping = oProject.ToolPaletteGroupNameForPiping;
              if (!string.IsNullOrEmpty(paletteToActivate))
              {

		        // Each setActivePaletteGroup call reports success, which drives the fallback
		        // chain. For example, if the configured group is missing and the fallback exists,
		        // the fallback becomes active and "All Palettes" is not tried.
		        if (!CommonUIUtils.setActivePaletteGroup(paletteToActivate))
                    {
			        if (!CommonUIUtils.setActivePaletteGroup(starPalette))
			        {
				        CommonUIUtils.setActivePaletteGroup("All Palettes");
				        return;
			        }
                    }
                }
                else
                    CommonUIUtils.setActivePaletteGroup(starPalette);
            }
        }

        /// <summary>
        /// Only the getter has an effect: the setter discards the value, so the result always
        /// reflects m_sPlantPrjXmlFileName.
        /// </summary>
        public string FileXML
        {
            get 
            { 
                return m_sPlantPrjXmlFileName; 
            }
            set 
            {
            }
        }

        /// <summary>
        /// Removes the given paths from the current project while holding a project lock taken with
        /// retry. The lock is released when the using block ends. Nothing happens when no project
        /// is current.
        /// </summary>
        public void RemovePaths(
            Dictionary<string, StringCollection> unresolvedPaths)
        {
            Autodesk.ProcessPower.ProjectManager.PlantProject oPlantPrj =
                PlantApplication.CurrentProject;
            if (oPlantPrj != null)
            {
                using (PnPCommonUtilClass.TryGetProjectLockWithRetry(this.Handle, oPlantPrj))
                {
                    oPlantPrj.RemovePaths(unresolvedPaths);
                }
            }
        }

        // CQ 200499: Check if drawing belongs to the current tab that this UserControl represents.
        protected bool IsDocFromCurrentTab(Document doc, out string parttype)
        {
            // Giving parttype a value first means callers see an empty string on either early
            // false return.
            parttype = String.Empty;
            PnPProjectFile pfile = Commands.FindProjectDrawingByDocument(doc);
            if (pfile == null)
            {
                return false;
            }
            Project docproject = pfile.OwnerProject;
            if(docproject == null)
            {
                return false;
            }
            parttype = docproject.PartName;
            // Whether the drawing counts for this tab depends only on its owner project's part
            // name.
            return IsPartTypeFromTab(parttype);
        }

        /// <summary>
        /// Convenience overload for callers that don't need the part name.
        /// </summary>
        protected bool IsDocFromCurrentTab(Document doc)
        {
            string part;
            return IsDocFromCurrentTab(doc, out part);   
        }
        /// <summary>
        /// Queues a drawing for check-in on the next idle pass. Its flag, true, is passed on to
        /// checkInP360ProjectFile, unlike the false queued on document destruction. Saving the same
        /// file twice just rewrites its entry. The handler is attached only when both queues are
        /// empty, because a non-empty queue means CheckinOnIdle is already pending.
        /// </summary>
        public void CheckinOnSave(PnPProjectFile pfile)
        {
            if (m_DwgsToCheckin.Count == 0 && m_DwgsToUncheck.Count == 0)
            {
                Application.Idle += new EventHandler(this.CheckinOnIdle);
            }

            m_DwgsToCheckin[pfile] = true;
        }
        protected void DocumentManager_DocumentToBeDestroyed(object sender,
                                         DocumentCollectionEventArgs e)
        {
            Document doc = e.Document;
            if (doc == null)
                return;
            // Detaches the handlers that DocumentManager_DocumentCreated attached. A new delegate
            // for the same target and method compares equal, so the removal matches.
            e.Document.CommandWillStart -= new CommandEventHandler(Document_CommandWillStart);
            e.Document.CommandEnded -= new CommandEventHandler(Document_CommandInputEnd);
            e.Document.CommandCancelled -= new CommandEventHandler(Document_CommandCancelled);
            try
            {
                Project pidproject = PlantApplication.ProjectPart("PnId"); 

                // Style synchronisation is scheduled only from the main tab, and only when a
                // loaded, writable P&ID part's symbol and style cache drawing is closing. The
                // match ignores case and any leading or trailing slashes, so "\C:\p\cache.dwg/"
                // matches "C:\p\cache.dwg". It is skipped when returning from an isometric or
                // orthographic edit.
                if(this is PrjMgrMainTab &&
                      pidproject != null && 
                      pidproject.Isloaded() &&       // BRAIN cell 2472991. If project has never been loaded, no future synchronization to worry about.
                      pidproject.ReadOnly == false &&
                      string.IsNullOrEmpty(doc.Name) == false &&
                      string.Compare(doc.Name.Trim(new char[] {'/', '\\'}), pidproject.SymbolAndStyleCacheFile.Trim(new char[] {'/', '\\'}), 
                                                                                        StringComparison.OrdinalIgnoreCase) == 0 &&
                      Commands.ReturnedFromIsometricEdit() == false
                      && Commands.ReturnedFromOrthographicEdit() == false)

                {
                   Application.Idle += new System.EventHandler(synchStylesOnIdle);                                              
                }

                // drawing not part of the current tab, no need to proceed.
                if (!IsDocFromCurrentTab(doc))
                    return;

                // The drawing's GUID keys a deferred tree refresh. A repeated GUID overwrites its
                // file name, and the Idle handler is attached only for the first entry of a batch.
                string sGuid = FindDocGuid(doc);
                if (string.IsNullOrEmpty(sGuid) == false)
                {
                    if (m_strDocGuidMapToBeDestroyed.Count == 0)
                    {
                        Application.Idle += new EventHandler(this.UpdateFileStatusOnIdle);
                    }
                    m_strDocGuidMapToBeDestroyed[sGuid] = doc.Name;

                    // Document is being destroyed -- so it should not be in the
                    // OpenReadOnlyFileMap, if it is found, remove it.
                    if((ValidationUtils.OpenReadOnlyFileMap != null) &&
                        ValidationUtils.OpenReadOnlyFileMap.Contains(doc.Name))
                    {
                        ValidationUtils.OpenReadOnlyFileMap.Remove(doc.Name);
                    }
                }

                // Mode 2 queues a silent check-in and mode 1 queues an undo of the checkout; other
                // modes queue nothing. The file is looked up from the document being destroyed.
                if (Commands.P360AutoCheckInMode == 2 || Commands.P360AutoCheckInMode == 1)
                {
                    // m_DocDestroyedCheckinEnabled can turn off automatic check-in handling on
                    // close without changing the mode.
                    if (m_DocDestroyedCheckinEnabled)
                    {
                        PlantProject P360Proj = PlantApplication.CurrentProject;
                        if (P360Proj != null && DocumentServerUtils.IsP360Project(P360Proj))
                        {
                            PnPProjectFile pfile = Commands.FindProjectDrawingByDocument(doc);
                            // Only files the current user has checked out are queued. Others are
                            // left untouched.
                            if (pfile != null && 
                                P360Proj.DocumentService != null &&
                                P360Proj.DocumentService.CheckedOutByMe(pfile))
                            {                                                               
                                // This uses the same pending-handler test as CheckinOnSave, since
                                // one CheckinOnIdle pass empties both queues.
                                if (m_DwgsToCheckin.Count == 0 && m_DwgsToUncheck.Count == 0)
                                {
                                    Application.Idle += new EventHandler(this.CheckinOnIdle);
                                }
                                if (Commands.P360AutoCheckInMode == 2)
                                {
                                    m_DwgsToCheckin[pfile] = false; // false => No UI from CheckIn in CheckinOnIdle
                                }
                                else if (Commands.P360AutoCheckInMode == 1)
                                {
                                    m_DwgsToUncheck.Add(pfile);
                                }
                            }
                        }
                    }
                }
                // The work history step needs the DrawingHistoryHelper cached when the drawing was
                // opened. Drawings without one stop here.
                if (m_docDataMap == null || sGuid == null || m_docDataMap.ContainsKey(sGuid)==false)
                    return;


                //get the document guid and workhistory id from cache before cache is removed.
                DrawingHistoryHelper docHistoryHelper = m_docDataMap[sGuid];
                string drawingGuid = docHistoryHelper.DrawingGuid;
                string workhistoryId = docHistoryHelper.DrawingWorkHistory;

                // The cache entry is dropped before any later early return, so a second destroy
                // for the same GUID does nothing here.
                m_docDataMap.Remove(sGuid);

                // Any difference between the cached time and the file's current UTC write time
                // counts as modified, whether the file is newer or older.
                DateTime dtLastWriteTime = System.IO.File.GetLastWriteTimeUtc(doc.Name);
                bool bModified = docHistoryHelper.LastModifiedTime != dtLastWriteTime;

                string sOwnerProjectFile;
                // Without a project XML file name, the owner is resolved from the drawing itself.
                // An empty result ends processing.
                if (String.IsNullOrEmpty(m_sPlantPrjXmlFileName))
                {
                   PnPProjectUtils.DoesDrawingBelongToOtherProject(m_curPrjPart, doc.Name,
                                                                   doc.Database, out sOwnerProjectFile);
                }
                else
                {
                    sOwnerProjectFile = m_sPlantPrjXmlFileName;
                }

                if (String.IsNullOrEmpty(sOwnerProjectFile))
                {
                    // document belongs to current project.
                    return;
                }

                string prjType = PnPProjectUtils.GetProjectPartTypeFromDrawingFile(doc.Database);
                // The part type stored in the drawing picks the project part. A missing type, a
                // missing part, or a read-only part or document ends processing.
                Project prj = (!string.IsNullOrEmpty(prjType)) ? PlantApplication.ProjectPart(prjType) : null;
                if (prj == null || prj.ReadOnly || doc.IsReadOnly)
                {
                    // No work history for read-only project/document
                    return;
                }

                WorkHistoryPromptType prompt = WorkHistoryPromptType.Unknown;
                // Non-P&ID parts such as Piping or Ortho use the P&ID part's prompt setting. Only
                // a P&ID drawing uses its own part's setting.
                if (string.Compare(prjType, "PnId", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    prompt = PlantApplication.ProjectPart("PnId").WorkHistoryPromptType;
                }
                else
                {
                    prompt = prj.WorkHistoryPromptType;
                }
                string drawingName = doc.Name; //Document.Name is folder qualified.

                if (bModified)
                {
                    string sStatus = null;
                    string sNote = null;

                    // The dialog is shown only when prompting is Always and the drawing is not
                    // Ortho. If it is cancelled or not shown, status and note stay null.
                    if (prompt == WorkHistoryPromptType.Always &&
                        ( string.Compare(prjType, "Ortho", StringComparison.OrdinalIgnoreCase) != 0))                    
                    {
                        using (frmDrawingHistory dlg = new frmDrawingHistory(drawingName, workhistoryId,
                                                                             prj))
                        {
                            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, dlg) == DialogResult.OK)
                            {
                                sStatus = dlg.Status;
                                sNote = dlg.Notes;
                            }
                        }
                    }


                    // With no existing entry, a new one is added with the user name, the current
                    // time as both start and end, status DWGHIST_UNASSIGNED and an empty note. Any
                    // dialog input is not used in this branch.
                    if (workhistoryId == null)
                    {
                        DateTime start = System.DateTime.Now;
                        prj.AddDrawingHistoryEntry(drawingGuid,
                            new DrawingHistoryEntry(
                                System.Environment.UserName,
                                start, start,
                                PnPProjectUtils.DWGHIST_UNASSIGNED,
                                string.Empty));
                    }
                    else
                    {
                        // An existing entry is updated with the end time set to now and the
                        // dialog's status and note, which may be null. The user is passed as null
                        // and the start as DateTime.MinValue.
                        prj.UpdateDrawingHistoryEntry(workhistoryId,
                            new DrawingHistoryEntry(
                                null, DateTime.MinValue, DateTime.Now,
                                sStatus, sNote));
                    }
                }
                else
                {
                    // For an unmodified drawing the cached entry is removed by its id, which may
                    // be null when none existed.
                    prj.RemoveDrawingHistoryEntry(workhistoryId, false);
                }

                // The work history grid is refreshed only for projects that aren't Vault-based.
                if (!IsProjectVaultBased())
                {
                    m_AdditionalInfoUserCtrl.PopulateWorkHistoryGrid(true);
                }
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
            }
        }

        unsafe protected void CheckinOnIdle(object sender, EventArgs e)
        {
            // Detaching first makes this run once per batch. Anything queued afterwards
            // re-attaches the handler because the queues are cleared below.
            Application.Idle -= new EventHandler(this.CheckinOnIdle);

            DocumentServer ds = null;

            // Queued work is processed only for a Vault-based project whose document server is
            // signed in. Otherwise it is discarded by the clears at the end.
            if (IsProjectVaultBased(out ds) &&
                ds.SignedIn)
            {
                if (m_DwgsToCheckin.Count > 0)
                {
                    using (frmProgressDialog Progdlg = 
                        new frmProgressDialog(ds, LocalResources.IDS_VAULT_CHECKIN_TITLE,
                        (m_DwgsToCheckin.Count > 1 ? LocalResources.IDS_VAULT_CHECKIN_IN_PROGRESS_MULTIPLE :
                        LocalResources.IDS_VAULT_CHECKIN_IN_PROGRESS),
                        m_DwgsToCheckin.Count))
                    {
                        Progdlg.ShowAsModeless(0);
                        foreach (KeyValuePair<PnPProjectFile, bool> pair in m_DwgsToCheckin)
                        {
                            // Each file's check-in failure is swallowed, so one failing file
                            // doesn't stop the others from being processed.
                            try
                            {
                                Progdlg.UpdateProgress(String.Format(LocalResources.IDS_PROGRESS_ADD_FORMAT_STRING, pair.Key.Name));
                                checkInP360ProjectFile(pair.Key, pair.Value, false);

                            }
                            catch { }
                        }
                    }
                }
                // Undo-checkouts run after all check-ins, each in its own progress dialog sized to
                // the queue.
                if (m_DwgsToUncheck.Count > 0)
                {
                    using (frmProgressDialog Progdlg = new frmProgressDialog(ds, LocalResources.IDS_UNDO_CHECKOUT_TITLE,
                                LocalResources.IDS_PROGRESS_UNDO_CHECKOUT_MSG,
                                m_DwgsToUncheck.Count))
                    {
                        Progdlg.ShowAsModeless(0);

                        foreach (PnPProjectFile pFile in m_DwgsToUncheck)
                        {

                            try
                            {
                                Progdlg.UpdateProgress(String.Format(LocalResources.IDS_PROGRESS_UNDO_FORMAT_STRING, pFile.Name));
                                checkOutUndo(pFile, true, false, false/*Non-interactive*/, false);
                            }
                            catch { }
                        }
                    }
                }
            }

            // Both queues are emptied whether or not any work ran, which lets the next enqueue
            // attach a new Idle handler.
            m_DwgsToCheckin.Clear();
            m_DwgsToUncheck.Clear();
        }
        protected void DocumentManager_DocumentCreated(object sender,
                                                       DocumentCollectionEventArgs e)
        {
            // Command handlers are attached to every new document before the enable check, so
            // command tracking works even while this handler is disabled.
            e.Document.CommandWillStart += new CommandEventHandler(Document_CommandWillStart);
            e.Document.CommandEnded += new CommandEventHandler(Document_CommandInputEnd);
            e.Document.CommandCancelled += new CommandEventHandler(Document_CommandCancelled);


            if (!m_DocCreatedHandlerEnabled)
                return;

            try
            {
                // drawing not part of the current tab, no need to proceed.
                string parttype = string.Empty;
                // The part type from the tab check selects the project part used for the sync
                // test.
                if (!IsDocFromCurrentTab(e.Document, out parttype))
                    return;

                Project oProject = PlantApplication.ProjectPart(parttype);
                if (oProject == null)
                    return;

                if (oProject.IsDrawingOutOfSync(e.Document.Name, e.Document.Database))
                {
                    // A drawing that is out of sync with the project triggers the merge task
                    // dialog for its file.
                    PnPUtilClass.acppDrawingsToMergeTaskDialog(new StringCollection() {e.Document.Name});
                    
                    //drawing was opened readWrite but has been modified recently. 
                    //So we are forcing it to be opened ReadOnly even though it is in readwrite mode
                    if (!e.Document.IsReadOnly)
                    {
                        e.Document.DowngradeDocOpen(false);
                        // The name is recorded once, and DocumentManager_DocumentToBeDestroyed
                        // removes it when the drawing closes.
                        if(!ValidationUtils.OpenReadOnlyFileMap.Contains(e.Document.Name))
                            ValidationUtils.OpenReadOnlyFileMap.Add(e.Document.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
            }
        }

        /// <summary>
        /// Refreshes buttons, tree selection, the bottom panel and ribbon file buttons when a
        /// drawing of this tab becomes current. This is skipped while
        /// m_DocBecameCurrentHandlerEnabled is false.
        /// </summary>
        protected virtual void DocumentManager_DocumentBecameCurrent(object sender,
                                                                     DocumentCollectionEventArgs e)
        {
            if (e.Document == null)
                return;

            if (!m_DocBecameCurrentHandlerEnabled)
                return;

            try
            {
                // drawing not part of the current tab, no need to proceed.
                if (!IsDocFromCurrentTab(e.Document))
                    return;

                TreeNode n = m_treeView.SelectedNode;
                bool isInMiscFiles = false;
                if (n != null)
                {
                    isInMiscFiles = isUnderMiscFiles(n);
                }
                // Buttons are enabled only if the project is loaded, it has drawings, and the
                // selected node is not under miscellaneous files. With no selected node, the last
                // condition counts as met.
                m_ButtonCollection.Enabled = ProjectLoaded && m_bProjectHasDrawings && !isInMiscFiles;
                UpdateProjectTreeSelectedNode();
                // update the bottom panel, the office style won't update itself while waiting for mouse hover signal from
                // application.doidle() as AutoCAD had doc focus
                UpdateBottomPanel(m_iActivePanelIndex);
                VaultRibbonUtils.UpdateFileButtonStatus();
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
            }
        }

        protected void UpdateFileStatusOnIdle(object sender, System.EventArgs e)
        {
            // Detaching first makes this run once per batch of closed drawings.
            Application.Idle -= new EventHandler(this.UpdateFileStatusOnIdle);

            // NCP-3129 : In method "UpdateFileStatusInTreeView", we get the Icon and call expensive OpenImageFile() call
            if (ProjectLoaded)
            {
                foreach (KeyValuePair<string, string> map in m_strDocGuidMapToBeDestroyed)
                {
                    try
                    {
                        // Each queued GUID is looked up in the tree. Missing nodes are skipped,
                        // and per-node errors are ignored so the rest still refresh.
                        TreeNode n = FindNodeById(m_treeView.Nodes, map.Key);
                        if (n != null)
                        {
                            UpdateFileStatusInTreeView(map.Key, map.Value, n);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // The queue is cleared even when no project is loaded, so stale GUIDs don't carry into
            // the next batch.
            m_strDocGuidMapToBeDestroyed.Clear();
            try
            {
                // When no drawing is active, the control is re-enabled, since the command handlers
                // in this file may have left it disabled.
                if (AcadApp.DocumentManager.MdiActiveDocument == null)
                {
                    Enabled = true;
                    UpdateBottomPanel(m_iActivePanelIndex);
                }
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
            }
        }

        /// <summary>
        /// Base behaviour ignores the GUID and refreshes only the file icon. Derived tabs can
        /// override this to use the GUID.
        /// </summary>
        protected virtual void UpdateFileStatusInTreeView(string sGuid, string sFileName, TreeNode node)
        {
            UpdateFileIconInTreeView(sFileName, node, true);
        }

        protected void synchStylesOnIdle(object sender, System.EventArgs e)
        {
            // Detaching first makes one scheduled synchronisation run once.
            Application.Idle -= new EventHandler(this.synchStylesOnIdle);

            // ProjectSetupEnded subscribers are notified before any early return, even if setup
            // was cancelled.
            if (Commands.GetProjectManager().ProjectSetupEnded != null)
            {
                Commands.GetProjectManager().ProjectSetupEnded(this);
            }

            if (Commands.IsProjectSetupCancelled() && !Commands.WereProjectSetupSettingsSaved())
                return;

            // The mode is a bit mask. For example, a mode with only SyncPiping set passes this
            // test and later enables only the piping path.
            int mode = GetSyncStyleMode();

            // Skip synchstyle if styles auto synch is turned off
            if ((mode & (int)Autodesk.ProcessPower.PnPDataManager.SyncStyleModes.SyncPnId) == 0 &&
                (mode & (int)Autodesk.ProcessPower.PnPDataManager.SyncStyleModes.SyncPiping) == 0 &&
                (mode & (int)Autodesk.ProcessPower.PnPDataManager.SyncStyleModes.SyncOrtho) == 0)
                return;

            DocumentCollection dc = AcadApp.DocumentManager;
            Document olddoc = dc.MdiActiveDocument;

            string sProjectPartName = string.Empty;
            string CurrentProjectFile = string.Empty;

            // Lock the Down DataView cache so that it is not reloaded during the
            // synchstyles operation that optimizes style/manufacturer records.  If
            // the cache is reloaded while we are editing it, we get all sorts of
            // dangling references.
            Autodesk.ProcessPower.PnPDataManager.PnPDataManager pnpDataMgr = Autodesk.ProcessPower.PnPDataManager.PnPDataManager.DataManager;
            if (pnpDataMgr != null)
                pnpDataMgr.DMDataView.SetIsEditInProgress(true);

            // synchStyles is called only for documents whose DoesDocumentBelongToCurrentProject
            // result is DwgProject_None. It uses the part name that call leaves in
            // sProjectPartName.
            foreach (Document doc in dc)
            {
                DwgProject projectPart = PnPProjectUtils.DoesDocumentBelongToCurrentProject(doc, ref sProjectPartName, ref CurrentProjectFile);
                if (projectPart != DwgProject.DwgProject_None)
                    continue;

                synchStyles(doc, sProjectPartName, (mode & (int)Autodesk.ProcessPower.PnPDataManager.SyncStyleModes.SyncPnId) != 0,
                                                  (mode & (int)Autodesk.ProcessPower.PnPDataManager.SyncStyleModes.SyncPiping) != 0,
                                                  (mode & (int)Autodesk.ProcessPower.PnPDataManager.SyncStyleModes.SyncOrtho) != 0,
                                                  true, false);


            }

            // synchStyles may make another drawing active, so the drawing active before the loop
            // is restored.
            if (dc.MdiActiveDocument != olddoc)       // resume ctrl-c utility if any
                dc.MdiActiveDocument = olddoc;


            // The edit-in-progress flag is cleared only after every document has been processed.
            if (pnpDataMgr != null)
                pnpDataMgr.DMDataView.SetIsEditInProgress(false);
        }
        /// <summary>
        /// The part name, matched case-insensitively, decides the path: P&amp;ID syncs styles here,
        /// while piping and ortho raise project manager events. Any other name does nothing.
        /// </summary>
        public void synchStyles(Document oDoc, string /* IN */ sProjectPartName, bool bEnabledPnID, bool bEnabledPiping, bool bEnabledOrtho,
                                                bool bCheckQuiescent, bool bForce)
        {
            
            bool isPnIDDwgObsolete = String.Compare(sProjectPartName, "pnid", StringComparison.OrdinalIgnoreCase) == 0;
            bool isPipingDwgObsolete = String.Compare(sProjectPartName, "piping", StringComparison.OrdinalIgnoreCase) == 0;
            bool isOrthoObsolete = String.Compare(sProjectPartName, "ortho", StringComparison.OrdinalIgnoreCase) == 0;

            if (!isPnIDDwgObsolete && !isPipingDwgObsolete && !isOrthoObsolete)
                return;
            // A recognised part whose flag is off does nothing. For example, "Piping" with
            // bEnabledPiping false returns here.
            if ((isPnIDDwgObsolete && !bEnabledPnID) ||
                isPipingDwgObsolete && !bEnabledPiping ||
                isOrthoObsolete && !bEnabledOrtho)
                return;

            // If the editor is busy, the string "\x03\x03" is queued, then the SYNCHSTYLES
            // command. The work then happens later through that command, not in this call.
            if (bCheckQuiescent && (oDoc.Editor.IsQuiescent == false))
            {
                oDoc.SendStringToExecute("\x03\x03", true, false, false);
                oDoc.SendStringToExecute("_.SYNCHSTYLES\r", true, false, false);
                return;
            }

            if (isOrthoObsolete)
            {
                // Ortho and piping work is handed to subscribers of the project manager's events.
                // Nothing happens if there are none.
                if (Commands.GetProjectManager() != null && Commands.GetProjectManager().SyncOrthoDrawings != null)
                {
                    Commands.GetProjectManager().SyncOrthoDrawings(this, new SyncDwgsEventArgs(oDoc));
                }
            }
            else if (isPipingDwgObsolete)
            {
                if (Commands.GetProjectManager() != null && Commands.GetProjectManager().SyncDrawings != null)
                {
                    Commands.GetProjectManager().SyncDrawings(this, new SyncDwgsEventArgs(oDoc));
                }
            }
            else
            {
                // For P&ID, oDoc is made the active document if it isn't already.
                // synchStylesOnIdle restores the earlier one afterwards.
                if (oDoc != AcadApp.DocumentManager.MdiActiveDocument)
                {
                    AcadApp.DocumentManager.MdiActiveDocument = oDoc;
                }
                using (Autodesk.ProcessPower.PnIDGUIUtil.SyncStyles oSyncStyles = new Autodesk.ProcessPower.PnIDGUIUtil.SyncStyles(oDoc.Database))
                {
                    if (bForce)
                    {
                        oSyncStyles.ForceSyncStyles = true;
                    }
                    // bForce skips the out-of-date test and forces a full sync. An up-to-date
                    // database gets only annotation, dynamic asset and line gap refreshes, done
                    // under a document lock.
                    if (bForce || oSyncStyles.IsDatabaseOutOfDate())
                    {
                        oSyncStyles.Document = oDoc;
                        oSyncStyles.ExecuteSyncStyles();
                    }
                    else
                    {
                        using (oDoc.LockDocument())
                        {
                            oSyncStyles.RefreshAnnotations();
                            oSyncStyles.RefreshDynamicAssets();
                            oSyncStyles.RefreshLineGaps();
                        }
                    }
                }
                // A P&ID regeneration is queued after either sync branch.
                oDoc.SendStringToExecute("_.-pnpregen\r", true, false, false);

                try
                {
                    // The override is cleared before SYNCASSETSTYLEMODE is restored from
                    // CurrentMode. A failure is ignored and is not retried on a later call.
                    if (Autodesk.ProcessPower.Migration.MigrateISASymbolsTo2025.SyncAssetStyleModeOverride)
                    {
                        Autodesk.ProcessPower.Migration.MigrateISASymbolsTo2025.SyncAssetStyleModeOverride = false;
                        AcadApp.SetSystemVariable("SYNCASSETSTYLEMODE", Autodesk.ProcessPower.Migration.MigrateISASymbolsTo2025.CurrentMode);
                    }
                }
                catch { }
    
            }
        }
        

        private void Document_CommandWillStart(object sender, CommandEventArgs e)
        {
            try
            {
                // Opening the Block Editor disables the control. Every command is still forwarded
                // to m_PMCommands.
                if (e.GlobalCommandName == "BEDIT" || e.GlobalCommandName == "-BEDIT")
                {
                    // Disable Project Manager controls while editing symbols in Block Editor
                    Enabled = false;
                }
                Commands.m_PMCommands.CommandWillStart(e);
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
            }
        }

        private void Document_CommandCancelled(object sender, CommandEventArgs e)
        {
            try
            {
                // A cancelled BEDIT re-enables the control only if the BLOCKEDITOR system variable
                // reports the editor closed (0).
                if (e.GlobalCommandName == "BEDIT" || e.GlobalCommandName == "-BEDIT")
                {
                    short isBlockEditor = (short)AcadApp.GetSystemVariable("BLOCKEDITOR");
                    Enabled = (isBlockEditor == 0);     // While in block editor, Project Manager shouldn't be enabled.
                }
                Commands.m_PMCommands.CommandCancelled(e);
            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
            }
        }

        
        protected virtual void Document_CommandInputEnd(object sender, CommandEventArgs e)
        {
            try
            {
                // BLOCKEDITOR is read for every command because the last branch below depends on
                // it.
                short isBlockEditor = (short)AcadApp.GetSystemVariable("BLOCKEDITOR");
                if (e.GlobalCommandName == "CLEANSCREENON")
                {
                    // CLEANSCREENON hides the palette set and CLEANSCREENOFF shows it again. Each
                    // acts only when visibility actually changes.
                    if (m_PaletteSet != null && m_PaletteSet.Visible)
                    {
                        m_PaletteSet.Visible = false;
                    }
                }
                else if (e.GlobalCommandName == "CLEANSCREENOFF")
                {
                    if (m_PaletteSet != null && !m_PaletteSet.Visible)
                    {
                        m_PaletteSet.Visible = true;
                    }
                }
                else if (e.GlobalCommandName == "ZOOM")
                {
                    // Update selected node in project tree
                    UpdateProjectTreeSelectedNode();
                }
                else if (e.GlobalCommandName == "PROJECTSETUP")
                {
                    // After a completed project setup, the root node's ProjectDescription is
                    // copied from the P&ID part and the bottom panel is refreshed. Cancelled
                    // setups change nothing.
                    if (!Commands.IsProjectSetupCancelled())
                    {
                        Project pidproject = PlantApplication.ProjectPart("PnId");
                        TreeNode projectNode = null;
                        if (m_treeView != null && m_treeView.Nodes.Count > 0)
                        {
                            projectNode = m_treeView.Nodes[0];
                        }
                        if (pidproject != null && projectNode != null)
                        {
                            //always update db propertiesf from project xml. If cancel is close the cancel project setup dialog, discard change, don't update
                            //if not update db propeties, project attribute/PropertiesView/DetailView etc won't update with latest setup change
                            SetTreeNodeExtendedProperty(projectNode, "ProjectDescription", pidproject.ProjectDescription);
                            UpdateBottomPanel(m_iActivePanelIndex);
                        }
                    }
                }
                else if (e.GlobalCommandName == "BCLOSE" || isBlockEditor != 1)
                {
                    // BCLOSE is not asynchronous. Update Project Manager states immediately
                    short isISOTBEDITOR = (short)AcadApp.GetSystemVariable("ISOTBEDITOR");
                    short isORTHOTBEDITOR = (short)AcadApp.GetSystemVariable("ORTHOTBEDITOR");
                    short isPLANTPSSEDITOR = (short)AcadApp.GetSystemVariable("PLANTPSSEDITOR");
                    bool isBedit = (isISOTBEDITOR == 1 || isORTHOTBEDITOR == 1 || isPLANTPSSEDITOR == 1);
                    if (isBedit == false)
                    {
                        Enabled = true;
                    }
                }
                // keep this as last call.
                Commands.m_PMCommands.CommandEnded(e);

            }
            catch (Exception ex)
            {
                Utils.AssertOnException(ex, true, false, false);
            }
        }
        /// <summary>
        /// Forwards activation to m_PMCommands when present, then sets Enabled from the editor
        /// system variables.
        /// </summary>
        private void col_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                if (Commands.m_PMCommands != null)
                {
                    Commands.m_PMCommands.DocumentManager_DocumentActivated(sender, e);
                }
                if (e.Document != null)
                {
                    // Catch rare switch to Block Editor via project tree (block node), P&ID explorer ribbon, etc.
                    // Allow switching to other tabs via project tree if Block Editor was previously called.
                    short isBlockEditor = (short)AcadApp.GetSystemVariable("BLOCKEDITOR");
                    short isISOTBEDITOR = 0;
                    short isORTHOTBEDITOR = 0;
                    short isPLANTPSSEDITOR = 0;
                    isISOTBEDITOR = (short)AcadApp.GetSystemVariable("ISOTBEDITOR");
                    isORTHOTBEDITOR = (short)AcadApp.GetSystemVariable("ORTHOTBEDITOR");
                    isPLANTPSSEDITOR = (short)AcadApp.GetSystemVariable("PLANTPSSEDITOR");
                    bool isBedit = (isISOTBEDITOR == 1 || isORTHOTBEDITOR == 1 || isPLANTPSSEDITOR == 1);
                    // For example, BLOCKEDITOR 0 with ORTHOTBEDITOR 1 leaves the control disabled.
                    Enabled = (isBlockEditor == 0 && !isBedit);    // Tab switches cannot be done while Block Editor is open
                }
            }
            catch
            {
                // If any system variable read fails, the control is enabled rather than left
                // disabled.
                Enabled = true;
            }
        }
    }
}
