/*
 * A settings panel for the ortho project part's drawing template. It shows the template path, lets
 * the user browse to a new .dwt, previews the template's title block in an embedded graphics
 * control and raises EditBlockClick so the host can open that block for editing. The path comes
 * from the project's DwtTemplateFile, and Initialize must be called to build the first preview.
 * InitializePreview creates the preview control once and reloads the drawing into a private
 * Database each time, and ShowPreview then renders the title-block symbol from it.
 * SaveOrthoTitleBlockAndDisplaySettings writes the path back and adds a pipe insulation block to
 * the project's symbol and style drawing if it lacks one.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Data.SqlTypes;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ProjectManagerUI;


namespace Autodesk.ProcessPower.PnPProjectSetup
{
    public class OrthographicConfigureTitleBlockUserControl : UserControl
    {
        #region Private Members
        /// <summary>
        /// Created on demand by InitializePreview and placed over m_previewLabel; stays null until
        /// a template file exists.
        /// </summary>
        private IsoGsPreviewCtrl m_previewCtrl;
        /// <summary>
        /// Holds the loaded template drawing; owned by this control, replaced on every
        /// InitializePreview and released through DisposeDb.
        /// </summary>
        private Database m_db;
        /// <summary>
        /// Path of the template being previewed; the read-only text box mirrors it and the browse
        /// handler changes both together.
        /// </summary>
        private string m_strOrthoTemplatePath;
        private OrthoProject m_OrthoProject;
        #endregion Private Members

        public OrthographicConfigureTitleBlockUserControl()
        {
            InitializeComponent();
            m_db = null;
            m_previewCtrl = null;
            this.m_strOrthoTemplatePath = null;
            toolTip.SetToolTip(btnSetupBlk, LocalResources.IDS_ORTHO_PREVIEW_BROWSE_TOOLTIP);

            m_OrthoProject = PlantApplication.ProjectPart("Ortho") as OrthoProject;
            // Without an ortho part the path stays null, so InitializePreview later finds no file
            // and saving does nothing.
            if (m_OrthoProject == null)
                return;

            InitializePaths();
        }

        private void InitializePaths()
        {
            this.m_strOrthoTemplatePath = m_OrthoProject.DwtTemplateFile;

            this.m_txtDWTPath.Text = this.m_strOrthoTemplatePath;
        }

        #region Public Methods
        /// <summary>
        /// Call after the control is built; ShowPreview does nothing when no template file was
        /// found, because the preview control is then never created.
        /// </summary>
        public void Initialize()
        {
            InitializePreview();
            ShowPreview(true);
        }

        /// <summary>
        /// Safe to call repeatedly because the field is set to null after disposal.
        /// </summary>
        private void DisposeDb()
        {
            if (null != this.m_db)
            {
                this.m_db.Dispose();
                this.m_db = null;
            }
        }
        #endregion Public Methods

        #region Private Methods
        private void btnSetupBlk_Click(object sender, System.EventArgs e)
        {
            EditBlock();
        }

        private void EditBlock()
        {
            // Only raised when a handler is attached; the handler receives EditFileBlockEventArgs
            // carrying the template path and the ortho title-block symbol name, and must cast from
            // EventArgs to reach them.
            if (EditBlockClick != null)
            {
                string blkDwg = m_strOrthoTemplatePath;
                string blkName = Util.GetTitleBlockSymbolName("Ortho");

                EditFileBlockEventArgs xrefEdit = new EditFileBlockEventArgs(blkDwg, blkName);

                EditBlockClick(this, xrefEdit);
            }
        }
        private void txtDWTPath_Validating(object sender, CancelEventArgs e)
        {
            string rsPath = m_txtDWTPath.Text;
            System.Collections.Specialized.StringCollection strTmplFiterTokens = 
            new System.Collections.Specialized.StringCollection();
            strTmplFiterTokens.Add("dwt");
            // Cancelling keeps focus in the path box and reselects its text so the user sees which
            // value failed.
            if (!Util.ValidFileName(rsPath, strTmplFiterTokens, true))
            {
                e.Cancel = true;
                MessageBox.Show(this, LocalResources.IDS_ERR_INVALID_FOLDER_NAME, LocalResources.IDS_ERR_DIALOG_TITLE,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
                m_txtDWTPath.Focus();
                m_txtDWTPath.SelectAll();
                return;
            }
        }
        private void m_txtDWTPath_Validated(object sender, System.EventArgs e)
        {

        }

        private void btnDWTBrowse_Click(object sender, System.EventArgs e)
        {
            string filename;
            System.Collections.Specialized.StringCollection tmplFiterTokens =
            new System.Collections.Specialized.StringCollection();
            tmplFiterTokens.Add("dwt");
            if (Util.SelectFile(out filename, LocalResources.IDS_PS_SELECT_TEMPLATE, "dwt", tmplFiterTokens, true))
            {
                this.m_txtDWTPath.Text = filename;
                // The ordinal comparison means choosing the same path again skips the reload,
                // while a path that differs only in letter case reloads the preview.
                if (string.Compare(m_strOrthoTemplatePath, filename, StringComparison.Ordinal) != 0)
                {
                    this.m_strOrthoTemplatePath = filename;
                    InitializePreview();
                    ShowPreview(true);
                }
            }

        }


        #endregion Private Methods

        #region Events
        public event EventHandler EditBlockClick;
        #endregion Events

        #region Colors
        private System.Drawing.Color m_colSel = System.Drawing.Color.Empty;
        private System.Drawing.Color m_colUnsel = System.Drawing.Color.Empty;
        private System.Drawing.Color m_colHilite = System.Drawing.Color.Empty;

        #endregion Colors



        #region ProjectSetupGSPreview
        private void InitializePreview()
        {
            //Open the dwt again..
            if (!File.Exists(m_strOrthoTemplatePath))
                return;

            // Built only once; later calls reuse it and only reload the drawing.
            if (null == this.m_previewCtrl)
            {
                this.previewPanel.SuspendLayout();
                this.SuspendLayout();

                // 
                // previewCtrl (This is the graphics view control. That's why we can't use
                // autolayout)
                // 
                this.m_previewCtrl = new IsoGsPreviewCtrl();
                this.m_previewCtrl.Location = this.m_previewLabel.Location;
                this.m_previewCtrl.Size = this.m_previewLabel.Size;
                this.m_previewCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)(
                System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top |
                System.Windows.Forms.AnchorStyles.Right));
                this.m_previewCtrl.TabStop = false;
                this.m_previewCtrl.Visible = true;

                this.previewPanel.Controls.Add(this.m_previewCtrl);

                this.previewPanel.ResumeLayout(false);
                this.ResumeLayout(false);
            }
            bool bNewInit = false;
            // ClearPreviewAndDb sets m_db to null, so the next check always creates a fresh
            // Database and loads the file.
            if (null != this.m_db)
            {
                // Clear the preview and the old db
                ClearPreviewAndDb();
            }

            if (null == this.m_db)
            {
                // An empty database with no default drawing content that is not tied to a
                // document, ready for a file to be read into it.
                m_db = new Database(false, true);
                bNewInit = true;
            }

            if (bNewInit)
            {
                // Determine if we should load a dxf or a dwg.
                string sExt = Path.GetExtension(m_strOrthoTemplatePath);

                // Only a .dxf extension, in any letter case, is read with DxfIn; every other
                // extension, including .dwt or none, goes through ReadDwgFile with shared
                // read-write access.
                if (!string.IsNullOrEmpty(sExt) && string.Compare(sExt, ".dxf", StringComparison.OrdinalIgnoreCase) == 0)
                    this.m_db.DxfIn(m_strOrthoTemplatePath, null);
                else
                    this.m_db.ReadDwgFile(m_strOrthoTemplatePath, FileShare.ReadWrite, true, null);

                // Lock the document and call doc.SetDocument();
                Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = null;

                try
                {
                    // Saves the active document's modification state, which PopDbmod restores in
                    // the finally block, and takes a document lock while Init binds the preview.
                    doc.PushDbmod();
                    docLock = doc.LockDocument();
                    
                    // The initialize method will set doc and new dwg as the database.
                    // It will add commands to the new document.
                    // So first call push db modification from the doc first.
                    m_previewCtrl.Init(doc, m_db, true);
                }
                //Currectly need a defensive programing technique in IsoGsPreviewCtrl.Init to avoid problem for readonly dwg
                //This try-catch block try to avoid ALL exception, after that this exception should catch in IsoGsPreviewCtrl.Init.
                catch
                {

                }
                finally
                {
                    
                    // Objects should be disposed in order of creation, in this case: lock
                    // then doc.
                    if (null != docLock)
                        docLock.Dispose();
                    // The lock is released before the modification state is restored.
                    if (null != doc)
                        doc.PopDbmod();
                }
            }
        }

        /// <summary>
        /// Renders the ortho title-block symbol from m_db into the preview control; if rendering
        /// throws, ShowPreview(false) shows the label instead, which returns before calling back
        /// here.
        /// </summary>
        private void GeneratePreview()
        {
            if (null == this.m_previewCtrl)
                return;
            // Push to the doc so that the Fine Detail Title Block calls don't mess
            //with the database
            Autodesk.AutoCAD.ApplicationServices.Document doc =
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            try
            {
                doc.PushDbmod();

                // Generate new view...
                m_previewCtrl.GenerateView(m_db, Util.GetTitleBlockSymbolName("Ortho"));
            }
            // generate view may throw exceptions on locked dwg:
            catch 
            {
                ShowPreview(false);
            }
            finally
            {
                if (null != doc)
                    doc.PopDbmod();
            }
            
        }

        /// <summary>
        /// The label and the graphics control occupy the same area, so exactly one of them is made
        /// visible.
        /// </summary>
        public void ShowPreview(bool bShow)
        {
            if (null == this.m_previewCtrl)
                return;

            this.m_previewLabel.Visible = !bShow;
            this.m_previewCtrl.Visible = bShow;

            if (!bShow)
                return;

            this.m_previewCtrl.BringToFront();
            GeneratePreview();

            // *Some users are reporting that the preview control is hiding behind
            // the panel. Force the focus.
            if (this.m_previewCtrl.CanFocus)
                this.m_previewCtrl.Focus();
        }

        /// <summary>
        /// Repaints the existing view without regenerating it from the database.
        /// </summary>
        public void RefreshPreview()
        {
            if (null == this.m_previewCtrl || null == this.m_previewCtrl.m_View)
                return;

            this.m_previewCtrl.m_View.Invalidate();
            this.m_previewCtrl.m_View.Update();
        }

        /// <summary>
        /// Used both before reloading a template and during disposal, so the preview drops its
        /// drawing before the database is released.
        /// </summary>
        public void ClearPreviewAndDb()
        {
            if (null != this.m_previewCtrl)
            {
                this.m_previewCtrl.ClearAll();
            }
            // Dispose of the database.
            DisposeDb();
        }        
#endregion ProjectSetupGSPreview

#region ProjectSetupSave

        public void SaveOrthoTitleBlockAndDisplaySettings()
        {
            if (m_OrthoProject == null)
                return;

            // save the template file name
            if (Util.ValidateFileNameOrFolder(m_txtDWTPath.Text, null, false))
            {
                m_OrthoProject.DwtTemplateFile = m_txtDWTPath.Text;
            }

            string blockName = "PlantPipeInsulation";

            // The symbol and style drawing is changed and saved only when it does not yet contain
            // the block.
            if (!m_OrthoProject.HasSymbolBlockInPss(blockName))
            {
                Database pssDb = m_OrthoProject.SymbolAndStyleDwg;
                ObjectId pssBlock = OrthoProject.CopySymbolBlockFromInstall(pssDb, blockName);

                // A null id means the copy from the installation produced no block, so the cache
                // file is left as it was.
                if (!pssBlock.IsNull)
                {
                    // Saves to the project's symbol and style cache file in the AC1032 drawing
                    // format.
                    try { pssDb.SaveAs(m_OrthoProject.SymbolAndStyleCacheFile, DwgVersion.AC1032); }
                    catch { }
                }
            }
        }


#endregion ProjectSetupSave
      
#region Implementation
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The preview is cleared and the database released while the child controls still
                // exist, before base.Dispose disposes them.
                ClearPreviewAndDb();

                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
            if (disposing && m_db != null)
            {
                m_db.Dispose();
                m_db = null;
            }
        }

        #region Component Designer generated code
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.Panel editPanel;

        private System.Windows.Forms.Button btnDWTBrowse;
        private System.Windows.Forms.TextBox m_txtDWTPath;
        private System.Windows.Forms.Label labelDWT;
        private System.Windows.Forms.Button btnSetupBlk;

        private System.Windows.Forms.ToolTip toolTip;
        private Panel previewPanel;
        private Label m_previewLabel;

        /// <summary>
        /// The path box is read-only, so the path changes only through Browse; Browse has
        /// CausesValidation turned off, so clicking it does not run the path check first.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();   
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrthographicConfigureTitleBlockUserControl));
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.previewPanel = new System.Windows.Forms.Panel();
            this.m_previewLabel = new System.Windows.Forms.Label();
            this.editPanel = new System.Windows.Forms.Panel();
            this.btnSetupBlk = new System.Windows.Forms.Button();
            this.labelDWT = new System.Windows.Forms.Label();
            this.m_txtDWTPath = new System.Windows.Forms.TextBox();
            this.btnDWTBrowse = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox.SuspendLayout();
            this.previewPanel.SuspendLayout();
            this.editPanel.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.previewPanel);
            this.groupBox.Controls.Add(this.editPanel);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;

            resources.ApplyResources(this.previewPanel, "previewPanel");
            this.previewPanel.BackColor = System.Drawing.Color.FromArgb(30, 40, 48);
            this.previewPanel.Controls.Add(this.m_previewLabel);
            this.previewPanel.Name = "previewPanel";

            resources.ApplyResources(this.m_previewLabel, "m_previewLabel");
            this.m_previewLabel.BackColor = System.Drawing.Color.Black;
            this.m_previewLabel.ForeColor = System.Drawing.Color.White;
            this.m_previewLabel.Name = "m_previewLabel";
            // 
            // editPanel
            // 
            resources.ApplyResources(this.editPanel, "editPanel");
            this.editPanel.Controls.Add(this.btnSetupBlk);
            this.editPanel.Controls.Add(this.labelDWT);
            this.editPanel.Controls.Add(this.m_txtDWTPath);
            this.editPanel.Controls.Add(this.btnDWTBrowse);
            this.editPanel.Name = "editPanel";
            //            
            // btnSetupBlk
            // 
            resources.ApplyResources(this.btnSetupBlk, "btnSetupBlk");
            this.btnSetupBlk.Name = "btnSetupBlk";
            this.btnSetupBlk.UseVisualStyleBackColor = true;
            this.btnSetupBlk.Click += new System.EventHandler(this.btnSetupBlk_Click);
            //
            // labelDWT
            // 
            resources.ApplyResources(this.labelDWT, "labelDWT");
            this.labelDWT.Name = "labelDWT";
            // 
            // m_txtDWTPath
            //             
            resources.ApplyResources(this.m_txtDWTPath, "m_txtDWTPath");
            this.m_txtDWTPath.Name = "m_txtDWTPath";
            this.m_txtDWTPath.ReadOnly = true;
            this.m_txtDWTPath.Validating += new CancelEventHandler(txtDWTPath_Validating);
            this.m_txtDWTPath.Validated += new EventHandler(m_txtDWTPath_Validated);
            // 
            // btnDWTBrowse
            // 
            resources.ApplyResources(this.btnDWTBrowse, "btnDWTBrowse");
            this.btnDWTBrowse.CausesValidation = false;
            this.btnDWTBrowse.Name = "btnDWTBrowse";
            this.btnDWTBrowse.UseVisualStyleBackColor = true;
            this.btnDWTBrowse.Click += new System.EventHandler(this.btnDWTBrowse_Click);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox);
            this.Name = "OrthographicConfigureTitleBlockUserControl";
            this.groupBox.ResumeLayout(false);
            this.previewPanel.ResumeLayout(false);
            this.editPanel.ResumeLayout(false);
            this.editPanel.PerformLayout();
            this.ResumeLayout(false);

        }
      
#endregion Component Designer generated code

#endregion Implementation
    }
}
