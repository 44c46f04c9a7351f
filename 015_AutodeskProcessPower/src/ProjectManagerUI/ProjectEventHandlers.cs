/*
 * Keeps Plant project state in step with the AutoCAD session by hooking application, document,
 * database and project events. When a project opens, it attaches handlers for document creation
 * and destruction, per-database save handlers, and project error and drawing-add handlers; closing
 * the project detaches the same set. Before a DWG or DXF is saved, the drawing hint is stamped
 * with the current drawing version. After a project drawing is saved it may be checked in, and its
 * tree icon is refreshed. Project errors become dialogs; instance and static flags limit repeats,
 * and follow-up work is deferred to idle events.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using DesktopConnectorInterop;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.Storage;
using System.Collections.Specialized;
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.ProjectManager.AutoCAD;
using Autodesk.ProcessPower.P3dPipeServices;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnPCommonUI;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.Windows;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using TaskDialog = Autodesk.Windows.TaskDialog;
using PnPDrawingHintInfo = Autodesk.ProcessPower.Iso.PnPDrawingHintInfo;
using TaskDialogIcon = Autodesk.Windows.TaskDialogIcon;
using TaskDialogCommonButtons = Autodesk.Windows.TaskDialogCommonButtons;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Subscribes to PlantApplication project events on construction and unsubscribes in Dispose,
    /// so its lifetime bounds when any project, document or database hooks can be attached.
    /// </summary>
    class ProjectEventHandlers : IDisposable
    {
        /// <summary>
        /// Static, so shared by every instance. It is true while the connection-lost dialog is open
        /// or a reopen chosen from it is still pending, which keeps a second copy from appearing.
        /// It is cleared by the dialog's other buttons or by ReopenProject_Idle.
        /// </summary>
        private static bool isShowing = false;
        /// <summary>
        /// Set by the first REMOTE_DATABASE_READONLY error so later ones are not shown again. Once
        /// set, any generic error dialog that is shown also schedules ShutDownOnIdle. Only
        /// AddEventHandlers resets it.
        /// </summary>
        private bool m_bCorruptOccurred = false;

        /// <summary>
        /// Environment.TickCount, in milliseconds, when a connection-lost dialog was last shown or
        /// a document service error arrived; 0 means neither has happened since AddEventHandlers.
        /// </summary>
        private long m_tsDisconnected = 0;
        /// <summary>
        /// Window in milliseconds within which a repeated connection-lost error is not prompted
        /// again.
        /// </summary>
        private const long DisconnectShowInterval = 10000; //10 sec

        /// <summary>
        /// Alive only between DrawingBeginAdd and DrawingEndAdd of a piping drawing; while it is
        /// non-null, no second merger is created.
        /// </summary>
        private PipingDrawingBlobMerger m_blobmerger = null;
        /// <summary>
        /// PnId project whose BlobMerging event is hooked while a drawing is being added;
        /// DataLinksManager_PnidBlobMerging reads it.
        /// </summary>
        private PnIdProject m_pnidProj = null;

        public ProjectEventHandlers()
        {
            // Only these application events are attached here; document and database hooks wait
            // for CurrentProjectOpened, which the constructor does not call for a project that is
            // already open.
            PlantApplication.CurrentProjectToBeClosedEvent += new PlantApplication.CurrentProjectToBeClosedEventHandler(CurrentProjectToBeClosed);
            PlantApplication.CurrentProjectOpenedEvent += new PlantApplication.CurrentProjectOpenedEventHandler(CurrentProjectOpened);
            PlantApplication.CurrentProjectModifiedEvent += new PlantApplication.CurrentProjectModifiedEventHandler(CurrentProjectModified);
        }

        public void Dispose()
        {            
            // Removal uses new delegate instances; delegate equality compares target and method,
            // so these match the ones added in the constructor.
            PlantApplication.CurrentProjectToBeClosedEvent -= new PlantApplication.CurrentProjectToBeClosedEventHandler(CurrentProjectToBeClosed);
            PlantApplication.CurrentProjectOpenedEvent -= new PlantApplication.CurrentProjectOpenedEventHandler(CurrentProjectOpened);
            PlantApplication.CurrentProjectModifiedEvent -= new PlantApplication.CurrentProjectModifiedEventHandler(CurrentProjectModified);            
        }

        /// <summary>
        /// Mirrors CurrentProjectOpened: project, document and database hooks are detached first.
        /// BeginSave is removed from every open database, including those CurrentProjectOpened
        /// skipped, so no stamp hook outlives the project.
        /// </summary>
        void CurrentProjectToBeClosed()
        {
            Project.AddOrRemoveDrawingEvent -= new AddOrRemoveDrawingEventHandler(ProjectAddOrRemoveDrawing);
            DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            dm.DocumentCreated -= new DocumentCollectionEventHandler(DocumentCreated);
            dm.DocumentToBeDestroyed -= new DocumentCollectionEventHandler(DocumentToBeDestroyed);
            ProjectEventHandlersUtils.ForEachDatabase(dm, (Database db) => { db.BeginSave -= new DatabaseIOEventHandler(DatabaseBeginSave); return true; });
            ProjectEventHandlersUtils.ForEachDatabase(dm, (Database db) => { db.SaveComplete -= new DatabaseIOEventHandler(db_SaveComplete); return true; });

            // removes handlers.
            RemoveEventHandlers(PlantApplication.CurrentProject);

            // The command layer is told only after every hook is detached; project setup editing
            // is then ended and the ribbon status updated.
            Commands.m_PMCommands.CurrentProjectToBeClosed();

            Commands.m_PMCommands.EndEditProjectSetup();

            VaultRibbonUtils.UpdateStatusWhenProjectClose();
        }

        /// <summary>
        /// Only refreshes the active Project Manager tab; no hooks change.
        /// </summary>
        void CurrentProjectModified()
        {
            PrjMgrRefreshCommand.refreshActiveTab();
        }

        /// <summary>
        /// Without a current project file name nothing is attached, not even the project-level
        /// error handlers.
        /// </summary>
        void CurrentProjectOpened()
        {
            string curProjPpXml = SafeCurrentPlantProjectXml();
            if (curProjPpXml == null)
                return;
            Project.AddOrRemoveDrawingEvent += new AddOrRemoveDrawingEventHandler(ProjectAddOrRemoveDrawing);
            DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            dm.DocumentCreated += new DocumentCollectionEventHandler(DocumentCreated);
            dm.DocumentToBeDestroyed += new DocumentCollectionEventHandler(DocumentToBeDestroyed);
            // set BeginSave handler for database if needed
            ProjectEventHandlersUtils.ForEachDatabase(dm, (Database db) =>
            {
                // Only databases whose hint already names a project and was not last written as
                // non-project get the stamping hook.
                if (DatabaseNeedsBeginSave(curProjPpXml, db))
                    db.BeginSave += new DatabaseIOEventHandler(DatabaseBeginSave);
                return true;
            });
            // SaveComplete goes on every open database; db_SaveComplete itself drops drawings that
            // are not in the project.
            ProjectEventHandlersUtils.ForEachDatabase(dm, (Database db) => { db.SaveComplete += new DatabaseIOEventHandler(db_SaveComplete); return true; });

            // Add event handlers.
            AddEventHandlers(PlantApplication.CurrentProject);

            // Hooks are in place before the command layer and ribbon react to the open.
            Commands.m_PMCommands.CurrentProjectOpened();

            VaultRibbonUtils.UpdateButtonStatus();
        }

        /// <summary>
        /// Runs before AutoCAD writes a drawing and updates its PnPDrawingHintInfo in a short
        /// open-close transaction, so the stamp is written with the file. Every failure is
        /// swallowed so the save itself goes on.
        /// </summary>
        private void DatabaseBeginSave(object sender, DatabaseIOEventArgs args)
        {
            string curProjPpXml = SafeCurrentPlantProjectXml();
            if (curProjPpXml == null)
                return;

            //First assert that this is a DWG or DXF; may also be other file types.
            string fileName = args.FileName;
            // If either extension check throws, this stays false and the handler returns without
            // touching the drawing.
            bool isDwgOrDwt = false;
            try
            {
                isDwgOrDwt = PathUtilities.HasDwgExtension(fileName) || PathUtilities.HasDxfExtension(fileName);
            }
            catch
            {
            }
            if (!isDwgOrDwt)
                return;

            Database modifiedDb = sender as Database;
            if (modifiedDb == null)
                return;

            // Project membership is found by the in-memory Database and then confirmed by path. If
            // the save target differs from the drawing's resolved path, as in a save under a new
            // name, the save is handled as non-project.
            PnPProjectDrawing briefDrawing = Commands.FindProjectDrawingByDatabase(modifiedDb);
            if (briefDrawing != null)
            {
                //the project drawing matching this Database instance has a different filename attached
                string fname = briefDrawing.ResolvedFilePath;
                if (!PathUtilities.ComponentsEqual(fileName, fname))
                    briefDrawing = null;
            }

            if (briefDrawing != null)
            {
                //This is a Project drawing: stamp the drawing hint with the current version.
                try
                {
                    // Project drawing: Version is set to DWG_VERSION_CURRENT and nothing else in
                    // the hint changes.
                    using (OpenCloseTransaction tr = modifiedDb.TransactionManager.StartOpenCloseTransaction())
                    {
                        PnPDrawingHintInfo localHintInfo = new PnPDrawingHintInfo(tr, modifiedDb);
                        localHintInfo.Version = (PnPProjectUtils.DWG_VERSION_CURRENT);
                        tr.Commit();
                    }
                }
                catch
                {
                }
                return;
            }

            //Non-Project drawings
            try
            {
                // Non-project save: the hint is changed only when it names the current project
                // file. Otherwise the drawing keeps whatever version and flag another project gave
                // it.
                using (OpenCloseTransaction tr = modifiedDb.TransactionManager.StartOpenCloseTransaction())
                {
                    PnPDrawingHintInfo localHintInfo = new PnPDrawingHintInfo(tr, modifiedDb);

                    //Do not override the version of the drawing from a different project.
                    var xmlProjFromDwgHint = localHintInfo.PlantProjectXML;
                    // Example: a drawing whose hint names this project's file but is being saved
                    // under another path is flagged LastWriteNonProject and versioned. A drawing
                    // with an empty hint, or one naming another project, is left alone.
                    if (!string.IsNullOrEmpty(xmlProjFromDwgHint) && PathUtilities.ComponentsEqual(xmlProjFromDwgHint, curProjPpXml))
                    {
                        localHintInfo.LastWriteNonProject = true;
                        localHintInfo.Version = PnPProjectUtils.DWG_VERSION_CURRENT;
                    }

                    // Commit also runs when nothing changed, ending the transaction normally.
                    tr.Commit();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Reads the drawing hint and returns true only when it names a project file and the last
        /// write was not flagged non-project. Any failure to read the hint yields false, so the
        /// database gets no BeginSave hook.
        /// </summary>
        bool DatabaseNeedsBeginSave(string plantProjXml, Database db)
        {
            bool needstouch = false;
            try
            {
                using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
                {
                    PnPDrawingHintInfo localHintInfo = new PnPDrawingHintInfo(tr, db);
                    if ( ! string.IsNullOrEmpty(localHintInfo.PlantProjectXML) && ! localHintInfo.LastWriteNonProject)
                        needstouch = true;
                    tr.Commit();
                }
            }
            catch (System.Exception)
            {
            }
            return needstouch;
        }

        /// <summary>
        /// Runs after a save completes and, for drawings of the current project, may check the file
        /// in and refresh its tree icon. Unlike DatabaseBeginSave, DWT is also accepted, and if the
        /// extension check throws the handler carries on instead of returning.
        /// </summary>
        void db_SaveComplete(object sender, DatabaseIOEventArgs e)
        {
            //First assert that this is a DWG or DWT; may also be other file types.
            try
            {
                if (!PathUtilities.HasDwgExtension(e.FileName) && !PathUtilities.HasDwtExtension(e.FileName) && !PathUtilities.HasDxfExtension(e.FileName))
                    return;
            }
            catch
            {
            }

            Database db = sender as Database;
            if (db == null)
                return;

            PnPProjectFile projectFile = null;

            // For the active document the lookup goes through the Document; any other database is
            // matched directly.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc != null && doc.Database == db)
            {
                projectFile = Commands.FindProjectDrawingByDocument(doc);
            }
            else
                projectFile = Commands.FindProjectDrawingByDatabase(db);
            if (projectFile == null)
                return; //if the modified drawing doesn't belong to this project, don't do anything.

            // Nothing happens unless a Project Manager tab holds this drawing, save check-in is
            // enabled and a project is current.
            var tab = Utils.GetTabFrom(projectFile);
            if (tab != null)
            {
                if (!PrjMgrBaseUsrCtrl.m_DocSaveCheckinEnabled)
                {
                    return;
                }

                var prj = PlantApplication.CurrentProject;
                if (prj == null)
                {
                    return;
                }

                var projectNode = tab.FindNodeById(projectFile);

                //Check-in-OnSave function
                if (DocumentServerUtils.IsP360Project(prj) && Commands.P360AutoCheckInMode == 1)
                {
                    // Check-in on save applies only to P360 projects in auto check-in mode 1, only
                    // when a document service exists, and only when the current user holds the
                    // checkout.
                    DocumentServer svc = prj.DocumentService;
                    if (svc != null && svc.CheckedOutByMe(projectFile))
                    {
                        tab.CheckinOnSave(projectFile);
                    }
                }

                // The vault status refresh runs whether or not a check-in happened, but it needs
                // the drawing's tree node.
                if (projectNode != null)
                {
                    tab.UpdateVaultFileStatusAndUpdateFileIconInTreeView(projectNode);
                }
            }
            return;
        }

        /// <summary>
        /// Gives each new document the same database hooks that CurrentProjectOpened gives existing
        /// ones, then optionally refreshes its Desktop Connector xrefs. With no current project
        /// file, nothing is attached and the xref refresh is skipped as well.
        /// </summary>
        void DocumentCreated(object sender, DocumentCollectionEventArgs args)
        {
            var db = SafeDocDatabase(args.Document);
            if (db == null) return;

            string curProjPpXml = SafeCurrentPlantProjectXml();
            if (curProjPpXml == null)
                return;

            // set BeginSave handler for database if needed
            if (DatabaseNeedsBeginSave(curProjPpXml, db))
                db.BeginSave += new DatabaseIOEventHandler(DatabaseBeginSave);
            db.SaveComplete += new DatabaseIOEventHandler(db_SaveComplete);

            //Refresh external references from Desktop Connector drive
            VerifyDCXrefs(args.Document);
        }

        /// <summary>
        /// Removes both save handlers before the document goes away, whether or not BeginSave was
        /// ever attached to its database.
        /// </summary>
        void DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs args)
        {
            var db = SafeDocDatabase(args.Document);
            if (db != null)
            {
                db.BeginSave -= new DatabaseIOEventHandler(DatabaseBeginSave);
                db.SaveComplete -= new DatabaseIOEventHandler(db_SaveComplete);
            }
        }

        /// <summary>
        /// When a drawing that is already open is added to the project, its database starts
        /// receiving BeginSave, so its next save stamps the hint. Removals are ignored.
        /// </summary>
        void ProjectAddOrRemoveDrawing(object sender, AddOrRemoveDrawingEventArgs args)
        {
            if (!args.AddDwgFlag) //args says remove drawing
                return;
            // See if currently opened database matches the project drawing.
            string guid = args.GuId;
            if (string.IsNullOrEmpty(guid))
                return;

            // Matches the open database by FingerprintGuid, ignoring case; the lambda returns
            // false after the first match and true otherwise.
            ProjectEventHandlersUtils.ForEachDatabase(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager, (Database db) =>
            {
                if (string.Compare(db.FingerprintGuid, guid, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    db.BeginSave += new DatabaseIOEventHandler(DatabaseBeginSave);
                    return false;
                }
                return true;
            });
        }

        /// <summary>
        /// Gets the full name con which the current PnP Project has been serialized.
        /// </summary>
        /// <returns>Project XML path name, else NULL, if there's no current project, or if given name otherwise can't be accessed</returns>

        private string SafeCurrentPlantProjectXml()
        {
            // Every handler that needs the project path calls this and stops early on null.
            var curProj = PlantApplication.CurrentProject;
            if (curProj == null)
                return null;

            string curProjPpXml = curProj.FileName;
            if (curProjPpXml == null)
                return null;
            return curProjPpXml;
        }

        /// <summary>
        /// Returns doc.Database directly; callers test the result for null.
        /// </summary>
        private Database SafeDocDatabase(Document doc)
        {
            return doc.Database;
        }

        /// <summary>
        /// Downloads xrefs held on a Desktop Connector drive and reloads them, repeating until a
        /// pass downloads nothing. It runs only when the PlantRefreshDCXrefs system variable is
        /// nonzero and the document has a name.
        /// </summary>
        void VerifyDCXrefs(Document doc)
        {
            int iRefresh = 0;//default NO auto refresh
            try
            {
                // Contain the possibility of the PlantRefreshDCXrefs variable not being defined. Default is no auto refresh.
                var varValue = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PlantRefreshDCXrefs");
                if (varValue != null)
                {
                    // If the variable is unknown or cannot be converted, iRefresh stays 0 and the
                    // refresh is off.
                    iRefresh = Convert.ToInt32(varValue);
                }
            }
            catch { }
            if (iRefresh == 0)
                return;

            string strDwgFile = doc.Name;
            if (string.IsNullOrEmpty(strDwgFile))
                return;

            //Connect to Desktop Connector
            DocsDrive drive = null;
            try
            {
                // If the drive cannot be created, or its availability is not SUCCESS, the refresh
                // ends quietly.
                drive = new DocsDrive();
                if (drive.GetAvailability() != CollaborationUtils.ReturnCode.SUCCESS)
                    return;
            }
            catch
            {
                return;
            }
            Database db = doc.Database;
            // Each block record is handled once across all passes, so the loop ends once a pass
            // finds no new record to download. Example: host A references B on the drive. Pass one
            // downloads and reloads B; pass two sees B's nested C as a new node and downloads it;
            // pass three downloads nothing and stops.
            HashSet<ObjectId> visitedRec = new HashSet<ObjectId>();
            //The objective of this code is to find all nested XREFs, even if there is only one uploaded XREF in each level
            //First pass - check all direct XREFs and download all that are in the Desktop Connector drive
            while (true)
            {
                XrefGraph graph;
                try
                {
                    // The graph is rebuilt on each pass because reloaded xrefs can bring in nested
                    // ones; if it cannot be built, the loop stops.
                    graph = db.GetHostDwgXrefGraph(false);
                }
                catch (System.Exception)
                {
                    break;
                }
                var toReload = new ObjectIdCollection();
                for (int i = 0; i < graph.NumNodes; ++i)
                {
                    var xr = graph.GetXrefNode(i).BlockTableRecordId;
                    if (xr.IsNull || visitedRec.Contains(xr))
                        continue;
                    visitedRec.Add(xr);
                    try
                    {
                        using (var t = new OpenCloseTransaction())
                        {
                            var btr = t.GetObject(xr, OpenMode.ForRead, false) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                            if (btr != null)
                            {
                                switch (btr.XrefStatus)
                                {
                                    // Only xrefs whose status is FileNotFound or Resolved are
                                    // considered; all other statuses are skipped.
                                    case XrefStatus.FileNotFound:
                                    case XrefStatus.Resolved:
                                        {
                                            if (!String.IsNullOrEmpty(btr.PathName))
                                            {
                                                string strXrefPath = btr.PathName;
                                                // Relative xref paths are resolved against the host
                                                // drawing's folder; for a host in C:\Proj and a path
                                                // ..\Ref\B.dwg this gives C:\Ref\B.dwg.
                                                if (!Path.IsPathRooted(strXrefPath))
                                                    strXrefPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(strDwgFile), strXrefPath));
                                                if (DesktopConnectorDrive.IsFileInDrives(strXrefPath))
                                                {
                                                    // Only files in the CheckedOut or None local state
                                                    // are downloaded, and a successful download queues
                                                    // the record for reload; every other state is left
                                                    // as it is.
                                                    switch (drive.GetLocalState(strXrefPath))
                                                    {
                                                        case LocalState.CheckedOut:
                                                        case LocalState.None:
                                                            if (drive.DownloadItem(strXrefPath) == CollaborationUtils.ReturnCode.SUCCESS)
                                                                toReload.Add(xr);
                                                            break;
                                                        case LocalState.OnDemand:
                                                        case LocalState.Latest:
                                                        case LocalState.Consumed:
                                                        case LocalState.Outdated:
                                                        case LocalState.NonExistent:
                                                        default:
                                                            break;
                                                    }
                                                }
                                            }
                                            break;
                                        }
                                }
                            }
                            // A failure on one record is swallowed and the loop moves to the next;
                            // that record stays marked visited and is not retried.
                            t.Commit();
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                //if there are no downloads, we are done
                if (toReload.Count <= 0)
                    break;
                try   //Second pass - reload those that have been updated
                {
                    // If the reload fails, the loop ends and the downloaded files stay unreloaded.
                    db.ReloadXrefs(toReload);
                }
                catch (System.Exception)
                {
                    break;
                }
            }//end while true
        }

        /// <summary>
        /// This method is called when we open PrjMgr for a project. Add Event Handlers for Plant Project.
        /// These event handlers will be removed before Plant Project is closed. 
        /// </summary>
        /// <param name="oPlantProject"></param>
        public void AddEventHandlers(PlantProject oPlantProject)
        {
            // Resets the corruption flag and the disconnect timestamp, so a newly opened project
            // starts with fresh error throttling.
            try
            {
                if (oPlantProject != null)
                {
                    m_bCorruptOccurred = false;
                    m_tsDisconnected = 0;
                    #region "Error Occurred Event Handler"
                    oPlantProject.ErrorOccurred += new ProjectErrorEventHandler(oPlantProject_ErrorOccurred);
                    #endregion

                    #region "Drawing Added Event Handler"
                    oPlantProject.DrawingBeginAdd += new DrawingBeginAddEventHandler(oPlantProject_DrawingBeginAdd);
                    oPlantProject.DrawingEndAdd += new DrawingEndAddEventHandler(oPlantProject_DrawingEndAdd);
                    #endregion
                }
            }
            catch
            {
                // Do whatever you want to do, Errors are handled in the called functions
            }
        }

        /// <summary>
        /// Polled on each AutoCAD idle event after the user picks reopen in the connection-lost
        /// dialog. It acts only when no command is running, or no document is active: it
        /// unsubscribes, reopens the project, then clears isShowing.
        /// </summary>
        private void ReopenProject_Idle(object sender, EventArgs e)
        {
            // wait until the drawing isn't busy
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null || String.IsNullOrEmpty(doc.CommandInProgress))
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle -= new System.EventHandler(ReopenProject_Idle);
                (Commands.GetProjectManager() as PrjMgrMainTab).ReopenProject();
                isShowing = false;
            }
        }

        /// <summary>
        /// This method is called before closing PrjMgrUI project. Remove Event Handlers from Plant Project.
        /// </summary>
        /// <param name="oPlantProject"></param>
        public void RemoveEventHandlers(PlantProject oPlantProject)
        {
            // Detaches the same three project events that AddEventHandlers attached; the
            // throttling flags are left unchanged.
            try
            {
                if (oPlantProject != null)
                {
                    oPlantProject.ErrorOccurred -= new ProjectErrorEventHandler(oPlantProject_ErrorOccurred);

                    #region "Drawing Added Event Handler"
                    oPlantProject.DrawingBeginAdd -= new DrawingBeginAddEventHandler(oPlantProject_DrawingBeginAdd);
                    oPlantProject.DrawingEndAdd -= new DrawingEndAddEventHandler(oPlantProject_DrawingEndAdd);
                    #endregion

                }
            }
            catch
            {
                // Do whatever you want to do, Errors are handled in the called functions
            }
        }


        /// <summary>
        /// This method handles errors reported by the project
        /// </summary>
        void oPlantProject_ErrorOccurred(object sender, ProjectErrorOccurredEventArgs e)
        {
            // Picks the dialog title, main instruction and content for the error, or suppresses
            // it. Defaults come from the event message and a formatted product title. Branches for
            // PnPException codes, document service exceptions and DataLink errors override them,
            // and one generic dialog is shown at the end if showGenericError survives.
            var projName = "";
            if (e.Project != null && e.Project.OwnerPlantProject != null)
            {
                projName = e.Project.OwnerPlantProject.ProjectPartName(e.Project);
            }

            PnPException pnpEx = e.Exception as PnPException;
            var Message = e.Message;
            var showGenericError = true;
            string caption = LocalResources.IDS_PRODUCT3D_TITLE;
            var titlefix = String.Format(LocalResources.IDS_ERR_PRJ_EVENT_DEFAULT_TITLE_FORMAT, caption);
            string titleDynamicMessageArgVar = string.Empty;

            if (pnpEx != null)
            {
                switch (pnpEx.ErrorCode)
                {
                    // Multi User Error Handler
                    case PnPCompletionStatus.REMOTE_DATABASE_READONLY:  // 72 error msg
                        // Critical read-only error: only the first occurrence is shown, and
                        // showing it also schedules the shutdown below.
                        titlefix = LocalResources.IDS_MULTIUSER_TITLE_CRITICALERROR;
                        Message = LocalResources.IDS_MULTIUSER_MESSAGE_CRITICALERROR;
                        // Corrupted Project doesn't need to be displayed multiple times - it can be fixed only with restarting
                        if (m_bCorruptOccurred == false)
                            m_bCorruptOccurred = true;
                        else
                            showGenericError = false; // It displays only the first dialog, all other are skipped
                        break;
                    case PnPCompletionStatus.REMOTE_PROJECT_IN_USE:     // 73 error msg
                        titlefix = LocalResources.IDS_MULTIUSER_TITLE_PROJECTINUSE;
                        Message = LocalResources.IDS_MULTIUSER_MESSAGE_PROJECTINUSE;
                        break;
                    case PnPCompletionStatus.DATABASE_LOCKED:           // 51 error msg
                        titlefix = LocalResources.IDS_MULTIUSER_TITLE_UNABLEPERFORM;
                        Message = LocalResources.IDS_ERR_DATABASE_LOCKED;
                        break;
                    // Following error codes are handled elsewhere - do not display message
                    case PnPCompletionStatus.INCORRECT_DATABASE_VERSION:  // 70 error msg
                    case PnPCompletionStatus.USER_PERMISSION_DENIED:      // 1 error msg
                    case PnPCompletionStatus.LOGIN_REQUEST_CANCELLED:     // 35 error msg
                    case PnPCompletionStatus.AUTHORIZATION_SERVER_EXPIRED:// 43 error msg
                    case PnPCompletionStatus.AUTHORIZATION_INVALID_PARAMETERS: // 44 error msg
                    case PnPCompletionStatus.LOAD_PROJECT_USER_CANCEL:    // 36 error msg
                    case PnPCompletionStatus.REMOTE_DATABASE_AUTH_FAILED: // 29 error msg
                        // These codes produce no dialog from this handler.
                        showGenericError = false;
                        break;
                    // Connection lost never uses the generic dialog. It has its own task dialog,
                    // which is skipped when one is already open or the last one was shown less
                    // than DisconnectShowInterval ago.
                    case PnPCompletionStatus.DATABASE_CONNECTION_LOST:     // 4 error msg
                        showGenericError = false;
                        bool doPrompt = true;
                        // Example: a dialog shown at tick 50000 and a new error at tick 56000 are
                        // 6000 ms apart, under 10000, so there is no prompt; at tick 61000 the gap
                        // is 11000 and the prompt returns. Math.Abs turns a negative difference,
                        // as after TickCount wraps, into a positive gap.
                        if (this.m_tsDisconnected != 0 && Math.Abs(Environment.TickCount - this.m_tsDisconnected) < DisconnectShowInterval)
                        {
                            doPrompt = false;
                        }
                        if (doPrompt && !isShowing)
                        {
                            showGenericError = false;
                            isShowing = true;
                            // The dialog layout is loaded by name from a resource dictionary; the
                            // callback reacts only to button clicks.
                            TaskDialog taskDialog = TaskDialog.CreateFromFile(TaskDialogs.ResourceDictUri, "Project Database Connection Lost", null);
                            taskDialog.Callback = (ActiveTaskDialog atd, TaskDialogCallbackArgs args, object callbackData) =>
                            {
                                if (args.Notification == TaskDialogNotification.ButtonClicked)
                                {
                                    switch (args.ButtonId)
                                    {
                                        // Button 0 cancels any running command and defers the
                                        // reopen to ReopenProject_Idle, leaving isShowing set
                                        // until the reopen runs; every other button just clears
                                        // isShowing.
                                        case 0:
                                            {
                                                // Cancel any running command
                                                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                                                if (doc != null && !String.IsNullOrEmpty(doc.CommandInProgress))
                                                {
                                                    doc.SendStringToExecute("\x3\x3", true, false, false);   // ctrl+c to cancel
                                                }
                                                // we have to wait while idle before closing the project in the Project Manager
                                                Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new System.EventHandler(ReopenProject_Idle);
                                                break;
                                            }
                                        case 1:
                                            {
                                                isShowing = false;
                                                break;
                                            }
                                        default:
                                            {
                                                isShowing = false;
                                                break;
                                            }
                                    }
                                }
                                return false;
                            };
                            // The timestamp is taken when this dialog is shown, which starts the
                            // suppression window for later connection-lost errors.
                            m_tsDisconnected = Environment.TickCount;
                            taskDialog.EnableVerificationHandler = false;
                            taskDialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                        }
                        break;
                    // The content is the chain of exception messages, each on its own line, under
                    // a fixed connection title and instruction.
                    case PnPCompletionStatus.REMOTE_PROJECT_CANT_BUILD: // 75 error msg
                        titlefix = LocalResources.IDS_ERR_CONNECTION_LOST_TITLE;
                        titleDynamicMessageArgVar = LocalResources.IDS_ERR_TITLE_UNABLE_TO_ESTABLISH_CONNECTION;
                        StringBuilder txt3 = new StringBuilder(1024);
                        CollectErrorMessages(txt3, pnpEx);
                        Message = txt3.ToString();
                        break;
                    // Default Generic Error Handler
                    default:
                        // Any other code shows the generic dialog, with the message chain inserted
                        // into a format string.
                        StringBuilder txt = new StringBuilder(1024);
                        CollectErrorMessages(txt, pnpEx);
                        titleDynamicMessageArgVar = LocalResources.IDS_ERR_PRJ_EVENT_DEFAULT_MAIN;
                        Message = string.Format(LocalResources.IDS_ERR_PRJ_EVENT_DEFAULT_CONTENT_FORMAT, txt.ToString());
                        break;
                }
            }
            else if (e.Exception is Autodesk.ProcessPower.ProjectManager.DocumentServiceException)
            {
                // Those are document connection problems.
                Utils.AssertOnException(e.Exception, true, false /*return*/, false /*gracefulshutdown*/ );
                // Document service errors show no generic dialog but refresh the timestamp, so a
                // connection-lost error that follows within the interval is not prompted.
                m_tsDisconnected = Environment.TickCount;
                showGenericError = false;
            }
            else
            {
                // Handle DataLink errors for PnPError events
                ErrorOccurredEventArgs DLMErrorArguments = e.DLMErrorArguments;
                if (DLMErrorArguments != null)
                {
                    // DLException errors stay silent. Other DataLink errors with an inner
                    // exception show the DLStatus name followed by the message chain; without an
                    // inner exception, the event's own message is kept.
                    if (e.Exception is DLException)
                        showGenericError = false;
                    else if (DLMErrorArguments.InnerException != null)
                    {
                        DLStatus errorCode = (DLStatus)DLMErrorArguments.ErrorCode;
                        StringBuilder txt = new StringBuilder(1024);
                        CollectErrorMessages(txt, DLMErrorArguments.InnerException);
                        Message = errorCode.ToString() + "\n" + txt.ToString();
                    }
                }
            }

            // An empty message suppresses the dialog even when showGenericError is still true.
            if (showGenericError && !String.IsNullOrEmpty(Message))
            {
                var taskDialog = new TaskDialog();
                taskDialog.WindowTitle = titlefix;
                taskDialog.MainInstruction = titleDynamicMessageArgVar;
                taskDialog.ContentText = Message;
                taskDialog.MainIcon = TaskDialogIcon.Error;
                taskDialog.CommonButtons = TaskDialogCommonButtons.Close;
                taskDialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);

                // Removing the handler before adding it keeps at most one ShutDownOnIdle
                // subscription, however many errors arrive before the next idle.
                if (m_bCorruptOccurred)
                {
                    // Start of graceful shutdown of the project on next idle cycle
                    System.Windows.Forms.Application.Idle -= new EventHandler(ShutDownOnIdle);
                    System.Windows.Forms.Application.Idle += new EventHandler(ShutDownOnIdle);
                }
            }
        }

        /// <summary>
        /// Walks from the outer exception to the innermost, putting a newline before each message;
        /// for an outer message A with inner B, the builder gains a newline, A, a newline, then B.
        /// </summary>
        private void CollectErrorMessages(StringBuilder txt, System.Exception ex)
        {
            for (System.Exception tmpEx = ex; tmpEx != null; tmpEx = tmpEx.InnerException)
            {
                if (tmpEx == null)
                    break;
                txt.Append("\n");
                txt.Append(tmpEx.Message);
            }
        }


        /// <summary>
        /// This method is called when idle event is fired.
        /// It stops all AutoCAD actions and gracefully closes all PnP/AutoCAD objects
        /// </summary>
        /// <param name="sender">Ref to the sender</param>
        /// <param name="e">Ref to EventArgs</param>
        internal void ShutDownOnIdle(object sender, EventArgs e)
        {
            // With no active document, the handler stays subscribed and tries again on the next
            // idle. Once a document is active it unsubscribes first, so the shutdown command is
            // queued only once.
            DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            if (dm.MdiActiveDocument != null)
            {
                System.Windows.Forms.Application.Idle -= new EventHandler(ShutDownOnIdle);
                var plantShutdownCommand = "\x3\x3_.PLANTSHUTDOWN\r";

                //Stop all AutoCAD actions 
                dm.MdiActiveDocument.SendStringToExecute(plantShutdownCommand, true, false, false);
            }
            return;
        }

        /// <summary>
        /// This method is called when Begining Drawing is added in PrjMgrUI project.
        /// </summary>
        /// <param name="sender">Referance of Sender</param>
        /// <param name="args">Drawing Event Arguments</param>
        private void oPlantProject_DrawingBeginAdd(object sender, DrawingBeginAddEventArgs args)
        {
            // A piping drawing gets one PipingDrawingBlobMerger for its project and drawing name,
            // unless one is still alive. A PnId drawing instead has its DataLinksManager
            // BlobMerging event hooked for the length of the add.
            if (args.Project is PipingProject && m_blobmerger == null)
            {
                m_blobmerger = new PipingDrawingBlobMerger(args.Project as PipingProject, args.DrawingName);
            }
            else if (args.Project is PnIdProject)
            {
                m_pnidProj = args.Project as PnIdProject;
                args.Project.DataLinksManager.BlobMerging += DataLinksManager_PnidBlobMerging;
            }
        }

        /// <summary>
        /// This method is called when Drawing is added in PrjMgrUI project.
        /// </summary>
        /// <param name="sender">Referance of Sender</param>
        /// <param name="args">Drawing Event Arguments</param>
        void oPlantProject_DrawingEndAdd(object sender, DrawingEndAddEventArgs args)
        {
            // Undoes whichever setup DrawingBeginAdd made: the merger is disposed if present;
            // otherwise the PnId BlobMerging hook is removed from the event's project.
            if (m_blobmerger != null)
            {
                m_blobmerger.Dispose();
                m_blobmerger = null;
            }
            else if (m_pnidProj != null)
            {
                args.Project.DataLinksManager.BlobMerging -= DataLinksManager_PnidBlobMerging;
                m_pnidProj = null;
            }
        }

        private static StringCollection s_projectPartNames = new StringCollection { "Iso", "Ortho", "Piping", "PnId" };

        /// <summary>
        /// While a PnId drawing is being added, checks that each PnPDataLinks row's RowClassName
        /// exists as a table in the project database. The first missing class shows a single
        /// warning and stops the scan, and any exception is ignored.
        /// </summary>
        void DataLinksManager_PnidBlobMerging(object sender, DrawingBlobMergeEventArgs e)
        {
            if (e == null || e.BlobDatabase == null || m_pnidProj == null)
                return;

            try
            {
                PnPDatabase projDb = m_pnidProj.DataLinksManager.GetPnPDatabase();
                PnPRow[] parentGraphics = e.BlobDatabase.Tables["PnPDataLinks"].Select();
                for (int i = 0; parentGraphics != null && i < parentGraphics.Length; i++)
                {
                    string lclasname = parentGraphics[i]["RowClassName"] as string;
                    if (!projDb.Tables.Contains(lclasname))
                    {
                        MessageBox.Show(LocalResources.IDS_CUSTOM_CLASSES, LocalResources.IDS_CUSTOM_CLASSES_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    }
                }
            }
            catch (System.Exception)
            { // ignore
            }
        }
    }
}
