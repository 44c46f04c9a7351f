/*
 * Shows a graphics preview of the drawing that holds a chosen OPC inside a WinForms panel.
 * PreviewOPC drives the sequence. It resolves the drawing's workspace path from the "PnId" project
 * part and creates the preview control on first use, in place of a placeholder control. It then
 * reads the file into a separate Database, as DXF or DWG, and generates a model-space view, using
 * the database of an already open document with the same path when there is one.
 * InitializeDataRowExtent and ZoomToOPC rely on that loaded database to find an OPC entity's
 * extent and zoom to it. The helper owns the control and the database, and DisposePreviewCtrl
 * releases both.
 */
using System;
using System.IO;
using System.Linq;

using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.ApplicationServices;
    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.ProcessPower.Common;
    using Autodesk.ProcessPower.DataLinks;
    using Autodesk.ProcessPower.PnIDDrawingTools;
    using Autodesk.ProcessPower.PnIDObjects;
    using Autodesk.ProcessPower.ProjectManager;

    internal class OPCPreviewHelper: IDisposable
    {
        /// <summary>
        /// Created by InitializePreview and set back to null by DisposePreviewCtrl;
        /// IsPreviewAvailable reports whether it exists.
        /// </summary>
        private OPCGsPreviewCtrl m_previewCtrl;
        /// <summary>
        /// The database read from the drawing file; null when nothing is loaded or the last load or
        /// view generation failed.
        /// </summary>
        private Database m_db;
        private string m_sFilePath;
        /// <summary>
        /// Starts at -1 so the first PreviewOPC call always runs; a repeated id returns early.
        /// </summary>
        private int m_dwgId;
        private Form m_parent;
        private Panel m_previewPanel;
        /// <summary>
        /// Placeholder control whose location and size the preview control copies; it is shown
        /// instead of the preview whenever no database is loaded.
        /// </summary>
        private Control m_positionCtrl;
        
        #region Construction
        public OPCPreviewHelper(Form form, Panel panel, Control ctrl)
        {
            m_parent = form;
            m_previewPanel = panel;
            m_positionCtrl = ctrl;
            m_sFilePath = string.Empty;
            m_dwgId = -1;
        }
        public void Dispose()
        {
            this.DisposePreviewCtrl();
        }
        #endregion
        #region Public Method
        public bool IsPreviewAvailable()
        {
            return (this.m_previewCtrl != null);
        }
        /// <summary>
        /// Exceptions while clearing or disposing the control are swallowed, and the finally block
        /// releases the database in every case.
        /// </summary>
        public void DisposePreviewCtrl()
        {
            try 
            {
                if (this.m_previewCtrl != null)
                {
                    this.m_previewCtrl.ClearAll();
                    this.m_previewCtrl.Dispose();
                    this.m_previewCtrl = null;
                }
            } 
            catch (System.Exception) 
            {
            }
            finally
            {
                this.DisposeDb();
            }
        }
        /// <summary>
        /// Unlike DisposePreviewCtrl, this keeps the control alive so it can be reused for the next
        /// drawing.
        /// </summary>
        public void ClearPreviewAndDb()
        {
            if (this.m_previewCtrl != null)
            {
                this.m_previewCtrl.ClearAll();
            }
            this.DisposeDb();
        }
        #endregion
        #region Private Preview/DB Methods
        private void DisposeDb()
        {
            if (this.m_db != null)
            {
                this.m_db.Dispose();
                this.m_db = null;
            }
        }
        /// <summary>
        /// Returns whether a database is loaded afterwards; any failure disposes it and returns
        /// false. The new Database has no default drawing contents and is not tied to a document.
        /// </summary>
        private bool LoadDbForPreview()
        {
            // file not avaliable
            String filePath = this.m_sFilePath;
            if (string.IsNullOrEmpty(filePath))
                return false;

            // A previously loaded database is released and its preview cleared, so each call
            // starts from a fresh database.
            if (this.m_db != null)
                ClearPreviewAndDb();

            // load drawing without active doc database
            if (this.m_db == null)
            {
                this.m_db = new Database(false, true);
            }

            Document doc = Application.DocumentManager.MdiActiveDocument;
            DocumentLock _mLock = null;
            bool bRet = false; // handle Dbmod push/pop
            try
            {
                String ext = Path.GetExtension(filePath);
                // The extension is matched case-insensitively; any file that is not .dxf is read
                // as a DWG.
                if (!string.IsNullOrEmpty(ext) &&
                        (0 == string.Compare(ext, ".dxf", System.StringComparison.OrdinalIgnoreCase)))
                {
                    // DXF
                    this.m_db.DxfIn(filePath, null);
                }
                else
                {
                    // DWG
                    if (!FileExistsChecker.FileExists(filePath, 3000))
                        throw new FileNotFoundException();
                    // The existence check throws when the file is not found, so a missing drawing
                    // ends in the catch block and the method returns false.
                    m_db.ReadDwgFile(filePath, FileOpenMode.OpenTryForReadShare, true, null);
                }

                // avoid ZoomExtent modifies Dbmod 
                doc.PushDbmod();
                // Records that PushDbmod ran, so the finally block pops only a push that actually
                // happened.
                bRet = true;

                // must also lock document here
                _mLock = doc.LockDocument();

                // init preview
                this.m_previewCtrl.Init(doc, this.m_db, true);
            }
            catch (System.Exception)
            {
                // Any failure, including in Init, drops the database, which makes the method
                // return false.
                this.DisposeDb();
            }
            finally 
            {
                // The document lock is released before the Dbmod pop, the reverse of the order
                // they were taken in.
                if (_mLock != null)
                    _mLock.Dispose();

                if (bRet)
                    doc.PopDbmod();
            }
            return (this.m_db != null);
        }
        /// <summary>
        /// Finds an open document whose Name equals the resolved path, ignoring case; returns null
        /// when there is no path, no document manager or no match.
        /// </summary>
        private Database GetProjectDrawingDocument()
        {
            Database resultDb = null;
            DocumentCollection docManager = Application.DocumentManager;
            if (docManager == null || string.IsNullOrEmpty(this.m_sFilePath))
                return resultDb;

            // try to find opened document through the drawing full path
            foreach (Document doc in docManager)
            {
                if (0 == string.Compare(doc.Name, this.m_sFilePath, StringComparison.OrdinalIgnoreCase))
                {
                    resultDb = doc.Database;
                    break;
                }
            }

            return resultDb;
        }
        /// <summary>
        /// Needs both the control and a loaded database. The view is taken from the matching open
        /// document if there is one, otherwise from the side database.
        /// </summary>
        private bool GeneratePreview()
        {
            if (this.m_previewCtrl == null || this.m_db == null)
                return false;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            bool bRet = false;
            try 
            {
                // avoid ZoomExtent modifies Dbmod
                doc.PushDbmod();

                Database db = GetProjectDrawingDocument();
                if (db == null)
                {
                    this.m_previewCtrl.GenerateView(this.m_db, BlockTableRecord.ModelSpace);
                }
                else
                {
                    // data searching can be speed-up if OPC exists in a drawing document
                    this.m_previewCtrl.GenerateView(db, BlockTableRecord.ModelSpace);
                }
                bRet = true;
            } 
            catch (System.Exception) 
            {
                // On failure the side database is dropped, so the following ShowPreviewCtrl shows
                // the placeholder instead of a stale preview.
                this.DisposeDb();
            }
            finally 
            {
                doc.PopDbmod();
            }
            return bRet;
        }
        /// <summary>
        /// Layout is suspended while the control is added, and ResumeLayout(false) does not force
        /// an immediate layout pass. The database is loaded on every call, whether the control is
        /// new or reused.
        /// </summary>
        private bool InitializePreview()
        {
            if (this.m_previewCtrl == null)
            {
                this.m_previewPanel.SuspendLayout();
                this.m_parent.SuspendLayout();
                this.m_previewCtrl = new OPCGsPreviewCtrl();
                this.m_previewCtrl.Location = this.m_positionCtrl.Location;
                this.m_previewCtrl.Size = this.m_positionCtrl.Size;
                this.m_previewCtrl.Anchor = (System.Windows.Forms.AnchorStyles.Bottom |
                        System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right |
                        System.Windows.Forms.AnchorStyles.Top);
                this.m_previewCtrl.TabStop = false;

                this.m_previewCtrl.Visible = true;
                this.m_previewPanel.Controls.Add(this.m_previewCtrl);
                this.m_previewPanel.ResumeLayout(false);
                this.m_parent.ResumeLayout(false);
            }
            return LoadDbForPreview();
        }
        private void ShowPreviewCtrl()
        {
            // show m_previewCtrl if db available
            bool bPreview = (this.m_db != null);
            // The placeholder and the preview control are shown alternately, depending only on
            // whether a database is loaded.
            this.m_positionCtrl.Visible = !bPreview;
            if (this.m_previewCtrl != null)
                this.m_previewCtrl.Visible = bPreview;

            if (bPreview)
                this.m_previewCtrl.BringToFront();
            else
                this.m_positionCtrl.BringToFront();

            if (this.m_previewCtrl != null)
                this.m_previewCtrl.Update();
        }
        /// <summary>
        /// If the project part or a drawing item for the id is not found, m_sFilePath keeps its
        /// previous value.
        /// </summary>
        private void ResolveFilePath()
        {
            Project prj = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId");
            if (prj == null)
                return;
            
            PnPProjectItem item = prj.FindProjectItem(m_dwgId);
            if (item == null || !(item is PnPProjectDrawing))
                return;

            this.m_sFilePath = prj.GetResolvedWorkspaceFilePath(item as PnPProjectDrawing, true);
        }
        private void ShowPreview(bool show)
        {
            if (this.m_previewCtrl == null)
                return;
            // A false flag leaves whatever preview is currently displayed unchanged.
            if (!show)
            {
                return;
            }
            this.GeneratePreview();
            this.ShowPreviewCtrl();
        }
        /// <summary>
        /// Returns a default extent when no database is loaded, the handle is not found, the object
        /// is not an entity or is an attribute definition, or reading the extents throws. A default
        /// result leaves the row uninitialized, so the lookup is tried again on the next call.
        /// </summary>
        private Extents3d GetOPCExtent(Handle opcHandle)
        {
            Extents3d ext = new Extents3d();
            if (this.m_db == null)
                return ext;

            // The open document's database is preferred, because the handles come from the data
            // links and are looked up there first.
            Database db = GetProjectDrawingDocument();
            if (db == null)
                db = this.m_db;

            using (Transaction transaction = db.TransactionManager.StartOpenCloseTransaction())
            { 
                // no handle matches for OPC of a closed document
                ObjectId opcId = ObjectId.Null;
                if (!db.TryGetObjectId(opcHandle, out opcId) || opcId.IsNull || 
                        !opcId.IsValid)
                    return ext;

                Entity ent = transaction.GetObject(opcId, OpenMode.ForRead, false) as Entity;
                if (ent == null)
                    return ext;

                if (ent is AttributeDefinition)
                    return ext;

                // get OPC geometric extent error if no geometric data is read, e.g. deferred
                try 
                {
                    ext = ent.GeometricExtents;
                }
                catch (System.Exception)
                {
                }
                finally
                {
                    if (ent != null)
                        ent.Dispose();
                    transaction.Commit();
                }
            }
            return ext;
        }
        #endregion
        #region Public View Methods
        /// <summary>
        /// Does nothing if the row already has an extent or no database is loaded. Otherwise it
        /// takes the first AutoCAD object id linked to the row's OPC row id and looks up the extent
        /// of the entity with that handle.
        /// </summary>
        public void InitializeDataRowExtent(OPCListDataRow dataRow)
        {
            if (dataRow.IsExtentInitialized() || this.m_db == null)
                return;

            Project prj = Autodesk.ProcessPower.PlantInstance.PlantApplication.ProjectPart("PnId");
            if (prj == null)
                return;

            DataLinksManager dm = prj.DataLinksManager;
            if (dm == null)
                return;

            PpObjectIdArray pp_Id_Array = dm.FindAcPpObjectIds(dataRow.OPCRowId);
            if (pp_Id_Array.Count <= 0)
                return;

            PpObjectId ppId = pp_Id_Array.First.Value;
            dataRow.Extent = this.GetOPCExtent(new Handle(ppId.dbHandle));
        }
        public void PreviewOPC(int dwgId)
        {
            // no need to create preview if it is the same as current is
            if (dwgId == this.m_dwgId)
                return;

            // store the SELECTED dwgId and resolve file path
            this.m_dwgId = dwgId;
            // The path is resolved before InitializePreview, because loading the database reads
            // m_sFilePath.
            this.ResolveFilePath();

            // Ctrl for preview and (external) database for preview
            bool bPreview = InitializePreview();

            // show preview
            this.ShowPreview(bPreview);

            // InitializePreview always creates the control, so it is non-null here even when
            // loading failed.
            if (this.m_previewCtrl.CanFocus)
                this.m_previewCtrl.Focus();
        }
        /// <summary>
        /// Does nothing before the first preview has created the control.
        /// </summary>
        public void ZoomToOPC(Extents3d ext)
        {
            if (this.m_previewCtrl == null)
                return;

            this.m_previewCtrl.ZoomToExtent(ext);
            this.m_previewCtrl.Update();
        }
        #endregion
    }
}
