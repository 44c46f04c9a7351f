/*
 * Validation of project drawings happens here: drawings are chosen, opened or loaded, locked,
 * checked against enabled rules, and the results are reported. `ValidateWithSummary` reads rule
 * settings, builds the rule set and calls `doValidate`. `doValidate` wraps the drawing GUIDs in a
 * `DemandOpenCloseDrawingManager`, whose load, acquire and release delegates give the validation
 * manager each drawing's `Database` by index. Before and after the run, errors stored per drawing
 * are snapshotted, and their ignored status is copied onto the new errors. The rest are static
 * helpers for geometry tests, project-part lookups, data-link object ids and showing or clearing
 * the report.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.Validation;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    /// <summary>
    /// Holds only static members plus two nested helper classes, so all state it keeps, such as the
    /// read-only file map, is shared across every caller in the process.
    /// </summary>
    public class ValidationUtils
    {
        /// <summary>
        /// Exposes the shared static collection directly, so callers mutate the same instance, and
        /// the setter can replace it for every later caller.
        /// </summary>
        public static StringCollection OpenReadOnlyFileMap
        {
            get { return m_readOnlyFileMap; }
            set { m_readOnlyFileMap = value; }
        }

        private static StringCollection m_readOnlyFileMap = new StringCollection();

        public const string FileColumnName = "Files";
        public const string ObjectsColumnName = "Objects";
        public const string ErrTypeColumnName = "Error Type";
        public const string ErrActionColumnName = "Error Action";
        public const string ErrDespColumnName = "Error Description";

        //--- Demand Open/Close **
        private sealed class DemandOpenCloseDrawingManager : IAcPpValidationDrawingManager, IDisposable
        {
            /// <summary>
            /// Resolves each GUID to a project drawing up front; any GUID not found in a loaded
            /// project part gets a message and is skipped. The drawing list is therefore compacted:
            /// for GUIDs [A, B, C] with B missing, index 0 is A and index 1 is C, and every later
            /// index refers to this list, not to the input positions.
            /// </summary>
            public DemandOpenCloseDrawingManager(StringCollection drawingGuids)
            {
                // The close mode is read once here and governs every later release and dispose for
                // this instance.
                m_mode = GetDemandCloseMode();
                m_drawings = new List<PnPProjectDrawing>();
                // The lock, opened-document and loaded-database maps are all keyed by the same
                // index into `m_drawings`, which lets `Dispose` find each entry's owning project.
                m_locks = new Dictionary<Int32, DocumentLock>();
                m_messages = new StringCollection();
                m_opened = new Dictionary<int, Document>();
                m_loaded = new Dictionary<int, Database>();

                foreach (String drawingGuid in drawingGuids)
                {
                    PnPProjectDrawing projdwg = ValidationUtils.GetProjectDrawingFromDrawingGuid(drawingGuid);
                    if (projdwg == null)
                    {
                        m_messages.Add(String.Format(LocalResources.IDS_SKIPPING_MISSING_DWG_GUID_IN_PROJECT, Environment.NewLine, drawingGuid));
                        continue;
                    }
                    m_drawings.Add(projdwg);
                }
            }
            /// <summary>
            /// Cleans up in a fixed order: document locks first, then documents this instance
            /// opened, then side databases. Locks must be released before a document can be closed.
            /// Entries set to null by `ReleaseDrawing` are skipped by the null checks.
            /// </summary>
            public void Dispose()
            {
                foreach (KeyValuePair<Int32, DocumentLock> entry in m_locks)
                {
                    DocumentLock locker = entry.Value;
                    if (locker != null)
                        locker.Dispose();
                }
                m_locks.Clear();

                // In OFF mode, documents opened here stay open. Side databases are still
                // unenlisted and disposed.
                if (m_mode != DemandCloseMode.OFF)
                {
                    foreach (KeyValuePair<Int32, Document> entry in m_opened)
                    {
                        Document doc = entry.Value;
                        if (doc != null)
                            CloseDocumentWorker(doc);
                    }
                    m_opened.Clear();
                }

                foreach (KeyValuePair<Int32, Database> entry in m_loaded)
                {
                    Database db = entry.Value;
                    if (db != null)
                    {
                        // A side database is unenlisted from the project's data links before
                        // disposal, mirroring the `EnlistDrawing` call made when it was loaded.
                        m_drawings[entry.Key].OwnerProject.DataLinksManager.UnenlistDrawing(db);
                        db.Dispose();
                    }
                }
                m_loaded.Clear();
            }
            /// <summary>
            /// Messages collected during construction and loading are written to the active
            /// document's command line. The list is cleared even when there is no active editor, so
            /// in that case those messages are dropped.
            /// </summary>
            public void FlushMessages()
            {
                Document currentDoc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = currentDoc == null ? null : currentDoc.Editor;
                if (ed != null)
                {
                    foreach (String message in m_messages)
                    {
                        ed.WriteMessage(message);
                    }
                }
                m_messages.Clear();
            }
            /// <summary>
            /// Returns a database for the drawing at the given index without opening it in the
            /// editor. If the drawing is already open, its document is locked and its database is
            /// returned. Otherwise the file is read into a side database that is enlisted in data
            /// links and tracked for release. It returns null for a bad index, a missing file, an
            /// out-of-sync drawing or a read failure.
            /// </summary>
            private Database LoadDatabase(int dwgInx)
            {
                if (!IsValidIndex(dwgInx))
                    return null;
                PnPProjectDrawing projdwg = m_drawings[dwgInx];
                if (projdwg == null)
                    return null;
                Database db = null;
                Document opendoc = ValidationUtils.GetProjectDrawingDocument(projdwg);

                if (opendoc != null)
                {
                    // An open document that is out of sync with the project is skipped without
                    // taking a lock, so nothing needs releasing for it.
                    if (projdwg.OwnerProject.IsDrawingOutOfSync(opendoc.Name, opendoc.Database))
                    {
                        m_messages.Add(String.Format(LocalResources.IDS_SKIPPING_OUT_OF_SYNC_DRAWINGS, Environment.NewLine, projdwg.RelativeFileName));
                        return null;
                    }

                    m_locks[dwgInx] = opendoc.LockDocument();
                    return opendoc.Database;
                }

                // The side-database path comes from the project's workspace path resolution, not
                // from the document-name match used for open documents.
                String drawingPath = projdwg.OwnerProject.GetResolvedWorkspaceFilePath(projdwg, true);
                if (!FileExistsChecker.FileExists(drawingPath, 3000))
                {
                    return null;
                }

                try
                {
                    // Builds an empty database with no default drawing and not tied to a document,
                    // ready to be filled by `ReadDwgFile`.
                    db = new Database(false, true);
                    db.ReadDwgFile(drawingPath, FileShare.Read, true, null);

                    // A drawing that loads but is out of sync is disposed at once and never enters
                    // `m_loaded`, so `ReleaseDrawing` finds nothing to undo for it.
                    if (projdwg.OwnerProject.IsDrawingOutOfSync(drawingPath, db))
                    {
                        m_messages.Add(String.Format(LocalResources.IDS_SKIPPING_OUT_OF_SYNC_DRAWINGS, Environment.NewLine, projdwg.RelativeFileName));
                        db.Dispose();
                        db = null;
                    }
                    else
                    {
                        projdwg.OwnerProject.DataLinksManager.EnlistDrawing(db);
                        m_loaded[dwgInx] = db;
                    }
                }
                catch
                {
                    if (db != null)
                    {
                        db.Dispose();
                        db = null;
                    }
                }
                return db;
            }
            /// <summary>
            /// Returns a database by making the drawing an open document: an already open document
            /// is reused, otherwise the drawing is opened in the editor. Only documents opened by
            /// this method go into `m_opened`, so release and dispose never close a document the
            /// user had open before. Both paths lock the document.
            /// </summary>
            private Database AcquireDrawing(int dwgInx)
            {
                if (!IsValidIndex(dwgInx))
                    return null;
                PnPProjectDrawing projdwg = m_drawings[dwgInx];
                if (projdwg == null)
                    return null;

                Document doc = null;
                Database db = null;
                Document opendoc = ValidationUtils.GetProjectDrawingDocument(projdwg);
                if (opendoc == null)
                {
                    opendoc = ValidationUtils.OpenProjectDrawingDocument(projdwg);
                    doc = opendoc;
                }

                if (opendoc != null)
                {
                    // An out-of-sync document is reported and not locked. If this method just
                    // opened it, `doc` stays non-null and is handled by the close check below.
                    if (projdwg.OwnerProject.IsDrawingOutOfSync(opendoc.Name, opendoc.Database))
                    {
                        m_messages.Add(String.Format(LocalResources.IDS_SKIPPING_OUT_OF_SYNC_DRAWINGS, Environment.NewLine, projdwg.RelativeFileName));
                    }
                    else
                    {
                        m_locks[dwgInx] = opendoc.LockDocument();
                        if (doc != null)
                        {
                            // Clearing `doc` after recording it marks that ownership has moved to
                            // `m_opened`, so the close step below does not close a document that
                            // is in use.
                            m_opened[dwgInx] = doc;
                            doc = null;
                        }
                        db = opendoc.Database;
                    }
                }

                // Only a document opened here and then rejected reaches this point with `doc` set.
                // It is closed unless the mode is OFF, where it stays open in the editor.
                if (doc != null && m_mode != DemandCloseMode.OFF)
                {
                    CloseDocumentWorker(doc);
                }

                return db;
            }
            /// <summary>
            /// Closes without saving, so any changes made to the document are discarded. In
            /// CLOSEWAIT mode the call waits for pending finalizers between closing and disposing
            /// the document.
            /// </summary>
            private void CloseDocumentWorker(Document doc)
            {
                doc.CloseAndDiscard();
                if (m_mode == DemandCloseMode.CLOSEWAIT)
                    GC.WaitForPendingFinalizers();
                doc.Dispose();
            }
            /// <summary>
            /// Reads the `PLANTVALIDATEDEMANDCLOSE` system variable and parses it
            /// case-insensitively, so a value such as "closewait" selects CLOSEWAIT. A missing,
            /// non-string or unknown value throws inside the try block and leaves the default OFF.
            /// </summary>
            private DemandCloseMode GetDemandCloseMode()
            {
                DemandCloseMode retMode = DemandCloseMode.OFF;
                try
                {
                    String envMode = Application.GetSystemVariable("PLANTVALIDATEDEMANDCLOSE") as String;
                    retMode = (DemandCloseMode)Enum.Parse(typeof(DemandCloseMode), envMode, true);
                }
                catch (Exception)
                {
                }
                return retMode;
            }
            /// <summary>
            /// Each get returns a new delegate bound to this instance, so the delegate keeps
            /// working only while the instance has not been disposed.
            /// </summary>
            public Converter<int, Database> LoadDatabaseAction
            {
                get { return new Converter<int, Database>(LoadDatabase); }
            }
            public Converter<int, Database> AcquireDrawingAction
            {
                get { return new Converter<int, Database>(AcquireDrawing); }
            }
            /// <summary>
            /// Valid indices run from 0 to `Count - 1`; for three resolved drawings, -1 and 3 are
            /// rejected and 0 to 2 are accepted.
            /// </summary>
            private bool IsValidIndex(int dwgInx)
            {
                if (dwgInx < 0)
                    return false;
                if (dwgInx >= m_drawings.Count)
                    return false;
                return true;
            }
            public int Count
            {
                get { return m_drawings.Count; }
            }
            /// <summary>
            /// Undoes whichever of load or acquire was used for the index. A side database is
            /// unenlisted, disposed and nulled, and the method returns early because such drawings
            /// have no lock or opened document. Otherwise the lock is released, and in any mode
            /// other than OFF a document this instance opened is closed. Slots are set to null
            /// rather than removed, so `Dispose` skips them.
            /// </summary>
            private void ReleaseDrawing(int dwgInx)
            {
                if (!IsValidIndex(dwgInx))
                    return;

                Database db = null;
                if (m_loaded.TryGetValue(dwgInx, out db) && db != null)
                {
                    m_drawings[dwgInx].OwnerProject.DataLinksManager.UnenlistDrawing(db);
                    db.Dispose();
                    m_loaded[dwgInx] = null;
                    return;
                }

                DocumentLock locker = null;
                if (m_locks.TryGetValue(dwgInx, out locker))
                {
                    locker.Dispose();
                    m_locks[dwgInx] = null;
                }

                // In OFF mode the lock is released, but documents this instance opened stay open
                // in the editor.
                if (m_mode == DemandCloseMode.OFF)
                    return;

                Document doc = null;
                if (m_opened.TryGetValue(dwgInx, out doc))
                {
                    CloseDocumentWorker(doc);
                    m_opened[dwgInx] = null;
                }

            }
            public Action<int> ReleaseDrawingAction
            {
                get { return new Action<int>(ReleaseDrawing); }
            }
            public List<PnPProjectDrawing> ProjectDrawings
            {
                get { return m_drawings; }
            }


            /// <summary>
            /// OFF keeps opened documents open; CLOSENOWAIT closes and disposes them; CLOSEWAIT
            /// also waits for pending finalizers between those two steps.
            /// </summary>
            private enum DemandCloseMode
            {
                OFF,
                CLOSENOWAIT,
                CLOSEWAIT
            }
            private List<PnPProjectDrawing>                     m_drawings;
            private Dictionary<Int32, DocumentLock>             m_locks;
            private StringCollection                            m_messages;
            private DemandCloseMode                             m_mode;
            private Dictionary<Int32, Document>                 m_opened;
            private Dictionary<Int32, Database>                 m_loaded;
        }

        #region Validation
        /// <summary>
        /// Picks the message by how many drawings were validated. With a five-drawing project, a
        /// count of 5 gives the project message, 1 gives the single-drawing message, and 3 gives
        /// the plural one. The project check comes first, so in a one-drawing project a count of 1
        /// gives the project message.
        /// </summary>
        internal static void ShowNoValidationErrorsDialog(int targetCount)
        {
            int prjCount = GetProjectDrawingCountForValidation();
            string msg = String.Empty;
            if (targetCount == prjCount)
                msg = LocalResources.IDS_PROJECT_NOERROR;
            else if (targetCount == 1)
                msg = LocalResources.IDS_DWG_NOERROR;
            else
                msg = LocalResources.IDS_DWGS_NOERROR;
            TaskDialogs.ShowMessageWarningOK(msg, LocalResources.IDS_VALIDATION_NOERROR_MSGBOXTITLE);
        }

        //--- Use Demand Open/Close Begin
        internal static bool doValidate(AcPpValidationManager validationMgr, StringCollection drawingGuids, DrawingRuleSet ruleSet, bool isValidatingProject)
        {
            DocumentCollection docMgr = Application.DocumentManager;
            Document currentActiveDocumentId = docMgr.MdiActiveDocument;
            bool bValidated = false;
            
            // Errors from the previous run are cleared first, so after this call the error
            // collection holds only this run's results.
            validationMgr.Errors.Clear();
            using (DemandOpenCloseDrawingManager demandLoader = new DemandOpenCloseDrawingManager(drawingGuids))
            {
                // This first flush prints the skipped-GUID messages from the constructor before
                // validation starts; messages from loading during the run are flushed after it.
                demandLoader.FlushMessages();

                // Stored errors are captured before validation, because the run refreshes the
                // error collection and post-processing needs the old statuses.
                Dictionary<PnPProjectDrawing, ValidationErrorManager> oobjPnPErrors = PnPErrorsPreValidate(demandLoader.ProjectDrawings);
                
                // The progress object is disposed on leaving this block, even when validation is
                // cancelled or throws.
                using (new ValidationProgress(validationMgr))
                {
                    try
                    {
                        //do validation for all drawings in the project
                        if (isValidatingProject)
                        {
                            // The loader is passed as the drawing manager, so validation reaches
                            // drawings through its load, acquire and release delegates by index.
                            validationMgr.ValidateProject(demandLoader);
                            bValidated = true;
                        }
                        //only do validation for all changed drawings, the drawings informtion is in the drawingGuids
                        else if (demandLoader.Count > 0)
                        {
                            validationMgr.ValidateDrawings(demandLoader);
                            bValidated = true;
                        }

                        //if have active document, bring it to document manager window
                        if (docMgr.DocumentActivationEnabled && currentActiveDocumentId != null && 
                            !currentActiveDocumentId.IsDisposed && !currentActiveDocumentId.IsActive)
                        {
                            docMgr.MdiActiveDocument = currentActiveDocumentId;
                        }
                    }
                    catch (PnIDProgressCancelException)
                    {
                    }
                    catch (System.SystemException)
                    {
                    }
                }
                demandLoader.FlushMessages();
                // Copies the ignored status onto matching new errors while the loader is still
                // alive, before its `Dispose` closes drawings and releases databases.
                PnPErrorsPostValidate(oobjPnPErrors, validationMgr.Errors);
            }
            return bValidated;
        }

        //--- Use Demand Open/Close End

        public static bool IsPointOnLineSegment(LineSegment oLine, Point3d point, double equalPoint = 0.1)
        {
            //Make a Curve3d.
            PolylineCurve3d oCurve = new PolylineCurve3d(oLine.Vertices);
            Tolerance tol = new Tolerance(1e-12, equalPoint);
            return oCurve.IsOn(point, tol);        
        }

        /// <summary>
        /// Uses a strict absolute tolerance of 0.0001: 1.00005 against 1.0 is equal, while a
        /// difference of 0.0002 is not.
        /// </summary>
        public static bool FuzzyEqualTo(double f1, double f2)
        {
            double offSetOfTree = f1 - f2;
            return (offSetOfTree < 0.0001 && offSetOfTree > -0.0001);
        }

        /// <summary>
        /// Requires every axis, including Z, to be within the tolerance, so points that match in X
        /// and Y but differ by 0.001 in Z are not equal.
        /// </summary>
        public static bool FuzzyPointEqualTo(Point3d pt1, Point3d pt2)
        {
            return (FuzzyEqualTo(pt1.X, pt2.X) && FuzzyEqualTo(pt1.Y, pt2.Y) && FuzzyEqualTo(pt1.Z, pt2.Z));
        }

        /// <summary>
        /// Parses with the current culture. A null, empty or unparsable string gives 0, because
        /// `TryParse` sets its output to 0 on failure.
        /// </summary>
        public static float SafeStringToFloat(String strFloat)
        {
            float fValue = 0.0f;
            float.TryParse(strFloat, out fValue);
            return fValue;
        }
        /// <summary>
        /// Returns false for an invalid id, an erased object or an AutoCAD runtime exception while
        /// opening it. Opening with erased objects allowed is what lets the `IsErased` test run
        /// instead of the open failing.
        /// </summary>
        public static bool IsValidEntity(ObjectId entityId)
        {
            //if entityId is invalid, return false
            if (!entityId.IsValid)
                return false;

            //try to open entity. if the entity is not valid or have been erased return false
            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans =
                entityId.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    if (trans.GetObject(entityId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, true, true).IsErased)
                        return false;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// All six bounds are inclusive, so a point lying on any face of the box counts as inside;
        /// the nested ifs act as one AND.
        /// </summary>
        public static bool IsPointInsideBoundingBox(Point3d point, Extents3d extents)
        {
            bool isInside = false;

            if (point.X >= extents.MinPoint.X)
                if (point.Y >= extents.MinPoint.Y)
                    if (point.Z >= extents.MinPoint.Z)
                        if (point.X <= extents.MaxPoint.X)
                            if (point.Y <= extents.MaxPoint.Y)
                                if (point.Z <= extents.MaxPoint.Z)
                                    isInside = true;
            return isInside;
        }

        /// <summary>
        /// Works on the working database and walks model space only, so entities in other block
        /// definitions keep their highlighting.
        /// </summary>
        public static void UnHighlightAllInActiveDoc()
        {
            //Unhigth all the entities in the database.
            Database db = HostApplicationServices.WorkingDatabase;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans =
                db.TransactionManager.StartTransaction())
            {
                try
                {
                    BlockTable blkTable =
                        trans.GetObject(db.BlockTableId, OpenMode.ForRead, false) as Autodesk.AutoCAD.DatabaseServices.BlockTable;

                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr =
                        trans.GetObject(blkTable[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], OpenMode.ForRead, false) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in btr)
                    {
                        Autodesk.AutoCAD.DatabaseServices.Entity ent =
                            trans.GetObject(id, OpenMode.ForRead, false) as Autodesk.AutoCAD.DatabaseServices.Entity;
                        ent.Unhighlight();
                        ent.Dispose();
                    }

                    // After committing, a control string is sent to the active document's command
                    // queue. Any exception skips the commit and the send and is swallowed.
                    trans.Commit();
                    Document currentDoc = Application.DocumentManager.MdiActiveDocument;
                    if (currentDoc != null)
                        currentDoc.SendStringToExecute("\x03\x03", false, false, false);
                    return;
                }
                catch (System.Exception)
                {
                }
            }
        }

        public static void ShowNoNewValidationErrorDialog()
        {
            TaskDialogs.ShowMessageWarningOK(LocalResources.IDS_VALIDATION_NONEWERR_MAIN_DWG, LocalResources.IDS_VALIDATION_NONEWERR_TITLE);
        }

        #endregion

        #region Open/Close ValidationReport

        /// <summary>
        /// close the validation report
        /// </summary>
        public static void ClearValidationReport()
        {
            try
            {              
                if (ShowReport.ps != null)
                    ShowReport.ps.Visible = false;

                if (ShowReport.oReportSummaryESW != null)
                {
                    ValidationSingleton.Manager.Errors.Clear();
                    ShowReport.oReportSummaryESW.RefreshTreeView();
                    ShowReport.oReportSummaryESW.RefreshProjectName(String.Empty);
                }
                ValidationSingleton.ErrorHistory.Clear();
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// this function closes or shows the new ECW and ESW combination
        /// </summary>
        /// <param name="bShow">to show (true) or hide (false) the ECW or ESW</param>
        public static void DisplayValidationSummaryESW(bool bShow)
        {
            if (ValidationSingleton.ErrorHistory.IsMatchingCurrentProject && ShowReport.ps != null)
            {
                ShowReport.ps.Visible = bShow;
            }
        }

        /// <summary>
        /// this function calculates the distance from the given wcs point to
        /// the given extents 
        /// </summary>
        /// <param name="basePt">(ip) base point</param>
        /// <param name="ext">(ip) extents</param>
        /// <returns>the distance</returns>
        public static float GetDistOfPtAndExtent(Point3d basePt, Extents3d ext)
        {
            float xDis = 0.0f;
            float yDis = 0.0f;
            if (basePt.X < ext.MinPoint.X || basePt.X > ext.MaxPoint.X)
            {
                float f1 = (float)Math.Abs(basePt.X - ext.MinPoint.X);
                float f2 = (float)Math.Abs(basePt.X - ext.MaxPoint.X);
                xDis = (float)Math.Min(f1, f2);
            }
            if (basePt.Y < ext.MinPoint.Y || basePt.Y > ext.MaxPoint.Y)
            {
                float f1 = (float)Math.Abs(basePt.Y - ext.MinPoint.Y);
                float f2 = (float)Math.Abs(basePt.Y - ext.MaxPoint.Y);
                yDis = (float)Math.Min(f1, f2);
            }

            return (float)System.Math.Sqrt(xDis * xDis + yDis * yDis);
        }

        /// <summary>
        /// Returns 1.0 when there is no active document, no database, or the drawing units are
        /// undefined. Otherwise it returns the library factor between inches and the drawing's
        /// insert units.
        /// </summary>
        public static double getConvertedScale()
        {
            double dConvertScalar = 1.0;
            Document activeDoc = Application.DocumentManager.MdiActiveDocument;
            if (activeDoc == null)
                return dConvertScalar;
            Database db = activeDoc.Database;
            if (db == null)
                return dConvertScalar;
            
            UnitsValue drawingUnits = db.Insunits;
            if (drawingUnits == UnitsValue.Undefined)
                return dConvertScalar;
            
            dConvertScalar = UnitsConverter.GetConversionFactor(UnitsValue.Inches, drawingUnits);
            return dConvertScalar;
        }

        #endregion

        #region Pre/Post Validation PnP Errors Handling

        /// <summary>
        /// Loads the stored error set of each drawing and keeps only drawings that have at least
        /// one stored error, so the lookup in post-processing needs no emptiness check.
        /// </summary>
        static private Dictionary<PnPProjectDrawing, ValidationErrorManager> 
            PnPErrorsPreValidate(ICollection<PnPProjectDrawing> ppdwgs)
        {
            Dictionary<PnPProjectDrawing, ValidationErrorManager> oobjPnPErrors = new Dictionary<PnPProjectDrawing, ValidationErrorManager>();

            foreach (PnPProjectDrawing ppdwg in ppdwgs)
            {
                ValidationErrorManager oobjErrorMgr = ValidationErrorManager.Load(ppdwg);
                if (oobjErrorMgr != null && oobjErrorMgr.Errors.Count > 0)
                    oobjPnPErrors[ppdwg] = oobjErrorMgr;
            }
            
            return oobjPnPErrors;
        }

        /// <summary>
        /// Each new error must pass every filter in turn: it must be a base error and a drawing
        /// error, its drawing must resolve and have a snapshot, and the snapshot must contain the
        /// same error. Only then is the ignored status carried over; any other cached status leaves
        /// the new error as it is.
        /// </summary>
        static private void PnPErrorsPostValidate(Dictionary<PnPProjectDrawing, ValidationErrorManager> pnperrors, AcPpValidationErrorCollection errors)
        {
            //**Begin* mark the status to RMP validation manager errors if they were found ignored
            foreach (IAcPpValidationError error in errors)
            {
                BaseValidationError oobjRMPError = error as BaseValidationError;
                if (oobjRMPError == null)
                    continue;

                DrawingError oobjDWGError = error as DrawingError;
                if (oobjDWGError == null)
                    continue;

                PnPProjectDrawing ppdwg = ValidationUtils.GetProjectDrawingFromDrawingGuid(oobjDWGError.DrawingGuid);
                if (ppdwg == null)
                    continue;

                ValidationErrorManager oobjErrorMgr = null;
                if (!pnperrors.TryGetValue(ppdwg, out oobjErrorMgr))
                    continue;

                ValidationError oobjRMPValError = oobjRMPError.GetValidationError();
                if (!oobjErrorMgr.Errors.Contains(oobjRMPValError))
                    continue;

                // `Contains` has already confirmed a match, so `Find` is expected to return an
                // entry whose value is the cached copy.
                ValidationError oobjCachedError = oobjErrorMgr.Errors.Find(oobjRMPValError).Value;
                if (oobjCachedError.Status == ValidationError.ErrorStatus.kIgnored)
                    oobjRMPValError.Status = oobjCachedError.Status;
            }
            //**End *
        }


        #endregion

        #region Validation Settings Reade/Writer

        /// <summary>
        /// Bridges the manager's rules to the settings object. Writing stores the GUIDs of rules
        /// enabled in the current project; reading sets each rule's enabled flag for the current
        /// project from the stored GUIDs.
        /// </summary>
        sealed class ValidationSettingsReaderWriter :
            IAcPpValidationSettingsReader,
            IAcPpValidationSettingsWriter
        {
            private AcPpValidationManager validationMgr;

            public ValidationSettingsReaderWriter(AcPpValidationManager validationMgr)
            {
                this.validationMgr = validationMgr;
            }

            #region IAcPpValidationSettingsWriter Members

            public void ToSettings(AcPpValidationSettings settings)
            {
                // The list is cleared first, so after writing it holds exactly the currently
                // enabled rules, with no stale GUIDs.
                settings.EnabledRuleGuids.Clear();
                foreach (AcPpValidationRule rule in validationMgr.Rules)
                {
                    String strGuid = rule.Guid;
                    ValidationRule dwgRule = rule as ValidationRule;
                    if (dwgRule.GetEnabledFromCurrentProject())
                        settings.EnabledRuleGuids.Add(strGuid);
                }
            }

            #endregion

            #region IAcPpValidationSettingsReader Members

            public void FromSettings(AcPpValidationSettings settings)
            {
                // Each rule ends up enabled only if its GUID appears in the manager's own
                // `Settings.EnabledRuleGuids`; rules with no GUID listed are disabled.
                StringCollection EnabledGuids = validationMgr.Settings.EnabledRuleGuids;
                foreach (AcPpValidationRule rule in validationMgr.Rules)
                {
                    String strGuid = rule.Guid;
                    ValidationRule dwgRule = rule as ValidationRule;
                    dwgRule.SetEnabledToCurrentProject(EnabledGuids.Contains(strGuid));
                }
            }

            #endregion
        }

        /// <summary>
        /// Settings call back into a new adapter for this manager; `ValidateWithSummary` calls this
        /// before building the rule set so the enabled GUIDs are current.
        /// </summary>
        internal static void ReadSettings(AcPpValidationManager vmgr)
        {
            ValidationSettingsReaderWriter rw = new ValidationSettingsReaderWriter(vmgr);
            vmgr.Settings.Read(rw);
        }

        internal static void WriteSettings(AcPpValidationManager vmgr)
        {
            ValidationSettingsReaderWriter rw = new ValidationSettingsReaderWriter(vmgr);
            vmgr.Settings.Write(rw);
        }


        #endregion

        #region Project drawings
        //used as a list of source of drawings for validation.
        static StringCollection s_validationDrawingProjectParts = new StringCollection { "PnId", "Piping" };

        /// <summary>
        /// Returns the first match across loaded parts in list order; the result is null when no
        /// loaded part knows the GUID or no part is loaded.
        /// </summary>
        internal static PnPProjectDrawing GetProjectDrawingFromDrawingGuid(String guid)
        {
            PnPProjectDrawing retDrawing = null;
            foreach (String prt in s_validationDrawingProjectParts)
            {

                Project oProj = PlantInstance.PlantApplication.ProjectPart(prt);
                if ((oProj != null) && (oProj.Isloaded()))
                {
                    retDrawing = oProj.GetDwgFile(guid);
                    //if found break out of the loop
                    if (retDrawing != null)
                        break;

                    //otherwise look in the next project part, if any
                }
            }
            return retDrawing;
        }

        /// <summary>
        /// Matches an open document by comparing its name with the drawing's resolved path, ordinal
        /// and ignoring case. It returns the first match, or null when the drawing is not open.
        /// </summary>
        public static Document GetProjectDrawingDocument(PnPProjectDrawing ppdwg)
        {
            DocumentCollection mgr = Application.DocumentManager;
            String sFileName = ppdwg.ResolvedFilePath;
            Document retDoc = null;
            foreach (Document doc in mgr)
            {
                if (String.Compare(doc.Name, sFileName, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    retDoc = doc;
                    break;
                }
            }
            return retDoc;
        }

        /// <summary>
        /// Returns null without opening anything when the file is not found or document activation
        /// is disabled; in the second case the user also sees a warning. An exception from `Open`
        /// is swallowed and also gives null.
        /// </summary>
        static Document OpenProjectDrawingDocument(PnPProjectDrawing ppdwg)
        {
            DocumentCollection mgr = Application.DocumentManager;
            String sFileName = ppdwg.OwnerProject.GetResolvedWorkspaceFilePath(ppdwg, true);

            if (!FileExistsChecker.FileExists(sFileName, 3000))
            {
                return null;
            }


            // If document activation is disabled, show message box and return;
            if (!mgr.DocumentActivationEnabled)
            {
                TaskDialogs.ShowMessageWarningOK(String.Format(LocalResources.IDS_SKIPPING_DRAWING_DOCUMENT_ACTIVATION_DISABLED, sFileName),
                        LocalResources.IDS_VALIDATION_MESSAGE_TITLE);

                return null;
            }

            Boolean forReadOnly = false;
            Document retDoc = null;
            try
            {
                // Open document without toggling the read only mode
                retDoc = mgr.Open(sFileName, forReadOnly);
            }
            catch (System.Exception)
            {
            }

            return retDoc;
        }

        /// <summary>
        /// Collects the GUIDs of every drawing in each loaded part, PnId ones first. When the same
        /// parts are loaded, the count matches `GetProjectDrawingCountForValidation`, which
        /// `ShowNoValidationErrorsDialog` relies on for its project-wide case.
        /// </summary>
        public static StringCollection GetProjectDrawingsForValidation()
        {
            StringCollection retList = new StringCollection();
            foreach (String prt in s_validationDrawingProjectParts)
            {
                Project oProj = PlantInstance.PlantApplication.ProjectPart(prt);
                if ((oProj != null) && (oProj.Isloaded()))
                {
                    List<PnPProjectDrawing> projDrawings = oProj.GetPnPDrawingFiles();
                    foreach (PnPProjectDrawing ppdwg in projDrawings)
                    {
                        retList.Add(ppdwg.Guid);
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// this function returns the piping project part of the current project
        /// </summary>
        /// <returns>the project part, or null if it is not found</returns>
        internal static Project GetCurrentProjectPipingPart()
        {
            if (PlantInstance.PlantApplication.CurrentProject == null)
                return null;
            Project oProj = PlantInstance.PlantApplication.ProjectPart("Piping");
            if ((oProj == null) || (!oProj.Isloaded()))
            {
                return null;
            }
            return oProj;
        }

        /// <summary>
        /// this function returns the PnID project part of the current project
        /// </summary>
        /// <returns>the project part, or null if it is not found</returns>
        internal static Project GetCurrentProjectPnIDPart()
        {
            if (PlantInstance.PlantApplication.CurrentProject == null)
                return null;

            Project oProj = PlantInstance.PlantApplication.ProjectPart("PnId");
            if ((oProj == null) || (!oProj.Isloaded()))
            {
                return null;
            }
            return oProj;
        }

        internal static String GetDrawingNameForDisplay(PnPProjectDrawing ppdwg)
        {
            // Drops the folder and extension, so a name such as "Area1\\P-101.dwg" displays as
            // "P-101".
            return Path.GetFileNameWithoutExtension(ppdwg.Name);
        }

        /// <summary>
        /// Returns true as soon as any loaded part's `GetDwgFile` recognizes the given string, and
        /// false when no part is loaded.
        /// </summary>
        public static bool GetIsCurrentProjectDwgFile(String filename)
        {
            foreach (String prt in s_validationDrawingProjectParts)
            {
                Project oProj = PlantInstance.PlantApplication.ProjectPart(prt);
                if ((oProj != null) && (oProj.Isloaded()))
                {
                    if (oProj.GetDwgFile(filename) != null)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// this function checks if there is any project loaded, for PnID it check for valid PnId project
        /// </summary>
        /// <returns>returns true if project is loaded</returns>
        internal static bool GetIsMinimalProjectLoaded()
        {
            // Only the PnId part is required; a project with just the Piping part loaded counts as
            // not loaded here.
            return GetCurrentProjectPnIDPart() != null;
        }

        public static int GetProjectDrawingCountForValidation()
        {
            int iCount = 0;
            foreach (String prt in s_validationDrawingProjectParts)
            {
                Project oProj = PlantInstance.PlantApplication.ProjectPart(prt);
                if ((oProj != null) && (oProj.Isloaded()))
                {
                    List<PnPProjectDrawing> projDrawings = oProj.GetPnPDrawingFiles();
                    iCount += projDrawings.Count;
                }
            }
            return iCount;
        }
        #endregion Project drawings

        #region Some other utility functions

        //Get PpObjectId (with DwgId equal dwgId, which is the acPaletteSet doucmnet id in the Database Manager) according to the
        //row id from equpment/instrument table and the database object of this drawing
        public static PpObjectId GetPpObjectIdFromRowid(DataLinksManager oDataLinksManager, int nRowId, Database db)
        {
            int iDwgId = oDataLinksManager.GetDrawingId(db);

            return GetPpObjectIdFromRowid(oDataLinksManager, nRowId, iDwgId);
        }
        //Get PpObjectId (with DwgId equal iDwgId, which is the dwgid in data table drawing) according to the row id from equpment/instrument
        //and dwg id in datatable.
        public static PpObjectId GetPpObjectIdFromRowid(DataLinksManager oDataLinksManager, int nRowId, int dwgId)
        {
            PpObjectIdArray ppObjIdArray = oDataLinksManager.FindAcPpObjectIds(nRowId);
            PpObjectId oRetPPObjID = PpObjectId.Null;

            foreach (PpObjectId ppobjID in ppObjIdArray)
            {
                if (ppobjID.DwgId == dwgId)
                {
                    oRetPPObjID = ppobjID;
                    break;
                }
            }

            return oRetPPObjID;
        }
        //Get PpObjectId according to the row id from equpment/instrument table and the database object of this drawing
        public static PpObjectIdArray GetAllPpObjectIdsFromRowId(DataLinksManager oDataLinksManager, int nRowId, Database db)
        {
            int iDwgId = oDataLinksManager.GetDrawingId(db);

            return GetAllPpObjectIdsFromRowId(oDataLinksManager, nRowId, iDwgId);
        }

        //Get all PpObjectIds (with DwgId equal iDwgId, which is the dwgid in data table drawing) corresponding to a row id from equpment/instrument 
        //and dwg id in datatable
        public static PpObjectIdArray GetAllPpObjectIdsFromRowId(DataLinksManager oDataLinksManager, int nRowId, int dwgId)
        {
            PpObjectIdArray ppObjIdArray = oDataLinksManager.FindAcPpObjectIds(nRowId);
            PpObjectIdArray ppObjIdArrayInDwg = new PpObjectIdArray();

            foreach (PpObjectId ppobjID in ppObjIdArray)
            {
                if (ppobjID.DwgId == dwgId)
                    ppObjIdArrayInDwg.AddLast(ppobjID);
            }

            return ppObjIdArrayInDwg;
        }




        #endregion Some other utility functions

        #region DWG path lookup

        //This function gets the input DWG Id and returns the present path of the drawing as a string.
        public static void GetDWGPath(String dwgId, ref String dwgPath)
        {
            dwgPath = String.Empty;
            
            //get the current Project and the DwgConfig is stored in the Settings directory
            Project oProj = GetCurrentProjectPnIDPart();
            if (oProj == null)
                return;

            PnPDatabase pnpDb = oProj.DataLinksManager.GetPnPDatabase();

            try
            {
                int pnpId;
                // Parsing with the invariant culture accepts only an integer string, so "12" works
                // and "12a" returns early, before any query is built.
                if (!int.TryParse(dwgId, NumberStyles.Integer, CultureInfo.InvariantCulture, out pnpId))
                    return;

                PnPTable oPnPDrawingsTable = pnpDb.Tables["PnPDrawings"];
                // The filter is built from the parsed integer, not the raw input, so the filter
                // text is always `PnpID=` followed by digits.
                String strWhere = "PnpID=" + pnpId.ToString(CultureInfo.InvariantCulture);
                // When several rows match, each overwrites the result, so the last row with a path
                // wins.
                foreach (PnPRow oRow in oPnPDrawingsTable.Select(strWhere))
                {
                    if (!oRow.IsNull("Path"))
                    {
                        dwgPath = oRow["Path"].ToString();
                    }
                }
            }

            catch
            {
                return;
            }            
        }

        #endregion DWG path lookup

        //---- Validation functions ---

        /// <summary>
        /// this function validates the project drawing files against validation rules
        /// and shows the Error Summary.
        /// </summary>
        /// <param name="drawings">guid collection of project drawings</param>
        public static void ValidateWithSummary(StringCollection drawings, bool isValidatingProject)
        {
            AcPpValidationManager manager = ValidationSingleton.Manager;

            //initialize rules setting
            ReadSettings(manager);

            // The shared rule set is rebuilt from scratch, pairing every given drawing with every
            // enabled rule GUID just read from settings.
            DrawingRuleSet ruleSet = ValidationSingleton.RuleSet;
            ruleSet.Clear();
            ruleSet.AddDrawingRulePairs(drawings, manager.Settings.EnabledRuleGuids);

            //validate drawings
            bool bValidated = doValidate(manager, drawings, ruleSet, isValidatingProject);

            AcPpValidationErrorCollection errors = manager.Errors;
            // The no-errors dialog appears only when a validation actually ran; the report is
            // still shown afterwards.
            if (bValidated && errors.Count == 0)
                ShowNoValidationErrorsDialog(drawings.Count);

            //if there are errors, include the error summary
            ValidationErrorHistory eh = ValidationSingleton.ErrorHistory;
            // The comparison has to run before `SetHistoryFromCurrent`, because it checks the
            // current errors against the previous run's history, which that call then overwrites.
            bool bSameErrorsAgain = (errors.Count > 0
                && eh.IsMatchingCurrentProject && eh.CurrentHasSameErrors());
            eh.SetHistoryFromCurrent();

            //if the same errors reoccured, give the key hint for bright side.
            if (bSameErrorsAgain)
            {
                ShowReport.RefreshTreeView();
                ShowNoNewValidationErrorDialog();
            }

            ShowReport.ValidationReport(manager);

        }

        /// <summary>
        /// This function is a utility function which checks the required condition for executing PflValidation Command.
        ///  Only exception is when Active document is not a valid document.
        /// </summary>
        /// <returns>whether PflValidate command can be executed.</returns>
        public static bool IsOkayForValidateCommand()
        {
            return GetIsMinimalProjectLoaded();
        }

        /// <summary>
        /// This function is a utility function which checks the required condition for executing Pfl Validation Settings Command.
        /// </summary>
        /// <returns>whether PflValidationSettingsDlg can be executed.</returns>
        public static bool IsOkayForValidateConfigCommand()
        {
            return GetIsMinimalProjectLoaded();
        }

        /// <summary>
        /// Check if the validation error summary can be executed.
        /// 1. Must be inside a minimal project (PnID)
        /// 2. Validation history must be valid (errors are not old or anything)
        /// 3. Any error exists
        /// </summary>
        /// <returns></returns>
        public static bool IsOkayForValidationSummaryReport()
        {
            return GetIsMinimalProjectLoaded() 
                && ValidationSingleton.ErrorHistory.IsMatchingCurrentProject
                && ValidationSingleton.Manager.Errors.Count > 0;
        }

    }
}
