using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections.Specialized;

using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// This class represents a wizard type dialog to allow the user to create the project custom drawing files 
    /// </summary>
    public partial class frmNewDWG_Revised : Form
    {
        // instance for drawing document
        Autodesk.AutoCAD.ApplicationServices.Document m_doc;
        // indicates that user wants to use existing file
        bool bIsReplace = false;
        // project part where new drawing should be created
        private string sProjectPartType;
        // indicates format object where information about name format and property map are received
        Autodesk.ProcessPower.PnPProjectSetup.FileNameFormatDefinition m_format = null;
        // indicates that delimiters for custom drawing name are empty strings (used in composing default name)
        bool m_bIsEmptyDelimiters = false;
        // indicates that cancel dialog button is pressed
        bool m_bIsCancelValidation = false;

        /// <summary>
        /// Constructor for dialog
        /// </summary>
        /// <param name="sTemplate">Initial open path for BrowseFile dialog</param>
        /// <param name="sFolderPath">Project path</param>
        /// <param name="sProjectType">Piping, PackageUnits etc.</param>
        public frmNewDWG_Revised(string sTemplate, string sFolderPath, string sProjectType)
        {
            InitializeComponent();
            tbFolderPath.Text = sFolderPath;
            tbDWGTemplate.Text = sTemplate;
            // Author defaults to the Windows user name.
            m_textBoxAuthor.Text = SystemInformation.UserName;
            sProjectPartType = sProjectType;
        }

        /// <summary>
        /// Read template definition, create entry fields (TextBox and ComboBox), 
        /// and compose file name.
        /// </summary>
        private void frmNewDWG1_Load(object sender, EventArgs e)
        {
            // Read project template and, create dialog lines for specified 
            // properties and set default values.
            m_format = new Autodesk.ProcessPower.PnPProjectSetup.FileNameFormatDefinition();
            m_format.Initialize();

            // adjust initial form size if needed
            int deltaH = m_panel_property_names.Height;
            // deltaH is the panel's designer height, taken before AutoSize. The form first shrinks
            // by that much and later grows by the panel's real height.
            m_panel_property_names.AutoSize = true;
            m_panel_property_names.Height = 0; // Control.AutoSize does not resize down
            Size = new Size(Size.Width, Size.Height - deltaH);

            int linesCount = 0;
            foreach (FileNameFormat fileNameFormat in m_format.FileNameFormat)
            {
                DrawingNamePropertyItem item = new DrawingNamePropertyItem(fileNameFormat);
                item.PropertyValueChanged += new EventHandler(ComposeFileName);
                item.Validating += item_Validating;
                item.Dock = DockStyle.Top;
                item.PropertyTextBoxWidth = this.m_tb_filename.Width;
                linesCount++;
                this.m_panel_property_names.Controls.Add(item);
                // Docked items are laid out from the highest child index down, so moving each new
                // item to index 0 puts it below the earlier ones. The lines then appear in format
                // order. The first format item ends up at the highest index.
                this.m_panel_property_names.Controls.SetChildIndex(item, 0);

                // The panel height is frozen once the fourth item is added, as the height of four
                // lines. A fifth or later item scrolls instead of growing the form.
                if (linesCount == 4)
                {
                    // if there are four or more lines then need to add vertical scrollbar
                    // to stack panel and fix its size to the first four lines
                    this.m_panel_property_names.AutoScroll = true;
                    this.m_panel_property_names.MaximumSize = new Size(this.m_gb_drawing_name.Width, this.m_panel_property_names.Height);
                    this.m_panel_property_names.Width = this.m_gb_drawing_name.ClientSize.Width;
                }

                // Once any delimiter is empty the flag stays true. Later non-empty delimiters do
                // not clear it.
                if (m_bIsEmptyDelimiters == false)
                {
                    m_bIsEmptyDelimiters = String.IsNullOrEmpty(fileNameFormat.Delimiter);
                }
            }

            // With no format lines the name can only be typed, so the override check box is hidden
            // and the name box is always enabled.
            if (m_format.FileNameFormat.Count == 0)
            {
                this.m_cb_override.Visible = false;
                this.m_cb_override.Enabled = false;
                this.m_tb_filename.Enabled = true;

                this.m_tb_filename.Width = this.m_textBoxAuthor.Width;
                this.m_panel_property_names.Hide();
                int height = this.m_panel_filename.Location.Y - this.m_panel_property_names.Location.Y;
                // Remove the gap the hidden property panel occupied.
                this.Height -= height;

                // avoid filename text box expanding 
                // (do not do this in case of when form contains property items)
                MinimumSize = Size;
                MaximumSize = new Size(Size.Width * 2, Size.Height);
            }
            else
            {
                this.m_cb_override.Visible = true;
                this.m_cb_override.Enabled = true;

                // calculate min and max size, taking the property items into account
                // because if there are four or more items then vertical scroll
                // should appear and form should be narrow to standard form width
                Size minimumSize = new Size(Size.Width, Size.Height + m_panel_property_names.Height);
                // minimumSize above equals the size after this growth, so the form cannot be
                // shrunk below the property lines.
                ClientSize = new Size(ClientSize.Width, ClientSize.Height + m_panel_property_names.Height);
                MinimumSize = minimumSize;
                // avoid filename text box expanding 
                // (do not do this in case of when form contains property items)
                MaximumSize = new Size(Size.Width * 2, Size.Height);
            }

            ComposeFileName(null, null);
        }

        void item_Validating(object sender, CancelEventArgs e)
        {
            // OK stays disabled while a property item fails validation, and comes back when it
            // passes.
            btnOK.Enabled = !e.Cancel;

            // set validation to false in case of cancel button is pressed
            if (m_bIsCancelValidation)
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Compose default file name
        /// </summary>
        private void ComposeFileName(object sender, EventArgs args)
        {
            // When the override box is checked, the typed name is kept as is.
            if (m_cb_override.Checked == false)
            {
                string sNewDrawingName = string.Empty;
                // Walk from the highest index down to rebuild format order. Example: items A, B, C
                // are added and end up stored as [C, B, A]. i = 2..0 gives A-value A-delim B-value
                // B-delim C-value C-delim, then ".dwg".
                for (int i = this.m_panel_property_names.Controls.Count - 1; i >=0; i--)
                {
                    DrawingNamePropertyItem item = this.m_panel_property_names.Controls[i] as DrawingNamePropertyItem;
                
                    sNewDrawingName += item.Value;
                    sNewDrawingName += item.Delimiter;
                }
                sNewDrawingName += ".dwg";

                this.m_tb_filename.Text = sNewDrawingName;
                this.m_tb_filename.TextAlign = HorizontalAlignment.Left;
            }
        }

        /// <summary>
        /// Public property to allow the user to interogate the DIalogResult: 
        /// Did the user indicate that the AutoCAD drawing already exists and should be used?
        /// </summary>
        public bool IsReplace
        {
            get { return bIsReplace; }
        }

        /// <summary>
        /// Public property for Author 
        /// </summary>
        public string Author
        {
            // Author and FileName return trimmed text.
            get { return m_textBoxAuthor.Text.Trim(); }
            set { m_textBoxAuthor.Text = value; }
        }

        /// <summary>
        /// Public property for FileName 
        /// </summary>
        public string FileName
        {
            get { return m_tb_filename.Text.Trim(); }
            set { m_tb_filename.Text = value; }
        }

        /// <summary>
        /// Public property to allow the user to retrieve the newly created AutoCAD drawing document
        /// </summary>
        public Autodesk.AutoCAD.ApplicationServices.Document NewDocument
        {
            get
            {
                return m_doc;
            }
        }

        /// <summary>
        /// Handle the OK button event handler
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Prevents a second click from starting another creation while this one runs.
            this.btnOK.Enabled = false;
            OnButtonOkClicked();
            this.btnOK.Enabled = true;
        }

        /// <summary>
        /// Handle OK button click event
        /// </summary>
        private void OnButtonOkClicked()
        {
            CreateAndSaveNewDrawing();
        }

        /// <summary>
        /// Create new drawing instance (m_doc)
        /// </summary>
        public void CreateAndSaveNewDrawing()
        {
            // Cleared first so that any failed or abandoned attempt leaves NewDocument null.
            m_doc = null;

            // For empty dwg file name
            string extention = @".dwg";
            // Trimmed text is written back so later checks and the saved name use the same value.
            // A bare ".dwg" counts as empty; it is what the composer yields when every value and
            // delimiter is empty.
            m_tb_filename.Text = m_tb_filename.Text.Trim();
            if (m_tb_filename.Text.Length == 0 || String.Equals(extention, m_tb_filename.Text))
            {
                MessageBox.Show(LocalResources.IDS_ERR_FILENAME_MUST_BE_NOT_EMPTY, LocalResources.IDS_ERR_REQUIRED_DIALOG_TITLE);
                // The last control in the panel is the first format item.
                if (this.m_cb_override.Checked == false &&   // override c/b is not checked
                    this.m_panel_property_names.Controls.Count > 0)
                {
                    (this.m_panel_property_names.Controls[this.m_panel_property_names.Controls.Count - 1] as DrawingNamePropertyItem).FocusFieldTextBoxError();
                }
                else
                {
                    m_tb_filename.Focus();
                }
                return;
            }

            // For invalid file name
            if (FileHelper.ErrorStatus.OK != FileHelper.IsValidFilename(this.FileName))
            {
                MessageBox.Show(this, LocalResources.IDS_ERR_INVALID_FILENAME, LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.m_tb_filename.SelectAll();
                this.m_tb_filename.Focus();
                return;
            }

            // For long path name
            string strPath = Path.Combine(tbFolderPath.Text, this.FileName);
            if (FileHelper.IsValidPathname(strPath) == FileHelper.ErrorStatus.FilenameTooLong)
            {
                MessageBox.Show(this, LocalResources.IDS_ERR_FILENAME_TOO_LONG, LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.m_tb_filename.SelectAll();
                this.m_tb_filename.Focus();
                return;
            }

            Project project = PlantInstance.PlantApplication.ProjectPart(sProjectPartType);

            // Ensure that the file extension is .dwg or nothing
            if (!Path.HasExtension(strPath) ||
                string.Compare(Path.GetExtension(strPath), ".dwg", StringComparison.OrdinalIgnoreCase) != 0)
            {
                strPath += ".dwg";
            }

            // For duplicate path and file name
            if (PrjMgrBaseUsrCtrl.FindDrawingByAbsolutePath(project, strPath) != null)
            {
                // A path already registered in the project is a hard stop. A plain file on disk
                // can still be replaced below.
                string sMessage = String.Format(LocalResources.IDS_ERR_DWG_ALREADY_INUSE, strPath);
                MessageBox.Show(this, sMessage, LocalResources.IDS_ERR_DWG_ALREADY_EXISTS_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.m_tb_filename.SelectAll();
                this.m_tb_filename.Focus();
                return;
            }

            // The existing file is only deleted after the folder and write checks pass. A failing
            // check therefore leaves it in place.
            bool shouldDeleteTheExisting = false;

            // For a file with the same name as what the user is trying to create either overwrite it, select a different name or press cancel
            if (File.Exists(strPath))
            {
                TaskDialogs.TaskDialogResult result = TaskDialogs.TaskDialogResult.Cancel;

                result = TaskDialogs.ShowNewDrawingFileAlreadyExists(this);
                switch (result)
                {
                    // First means replace the existing file.
                    case TaskDialogs.TaskDialogResult.First:
                        shouldDeleteTheExisting = true;
                        break;

                    // Second keeps this dialog open so another name can be entered.
                    case TaskDialogs.TaskDialogResult.Second: // Select a new name, close this message box
                        this.m_tb_filename.SelectAll();
                        this.m_tb_filename.Focus();
                        return;

                    case TaskDialogs.TaskDialogResult.Cancel:
                        // Setting DialogResult closes this dialog too, not just the message.
                        DialogResult = DialogResult.Cancel;
                        return;

                    default:
                        // If the user hit ESC, or cancel button then cancel.
                        DialogResult = DialogResult.Cancel;
                        return;
                }
            }

            AcadApplication acadApp = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;

            //Make sure the folder exists.  If it doesn't create it first.  We can't do this with FileHelper's validation
            //because we don't know how many folders we'd need to create
            string sFolderPath = Path.GetDirectoryName(strPath);
            // CreateDirectory creates every missing level of the path.
            if (!Directory.Exists(sFolderPath))
            {
                try
                {
                    Directory.CreateDirectory(sFolderPath);
                }
                catch (System.Exception e)
                {
                    string sMessage = LocalResources.IDS_ERR_ERROR_WITH_COLON + e.Message;
                    MessageBox.Show(this, sMessage, LocalResources.IDS_ERR_CREATE_FOLDER_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            //Check if we should be able to save to the folder
            string sTestFilePath = Path.Combine(sFolderPath, Guid.NewGuid().ToString("B") + ".txt");
            // A GUID-named probe file tests write access without touching an existing file. Any
            // failure in creating or deleting it is reported as access denied.
            try
            {
                using (FileStream fs = File.Create(sTestFilePath))
                {
                    fs.Close();
                }
                File.Delete(sTestFilePath);
            }
            catch
            {
                string sMessage = String.Format(LocalResources.IDS_ERR_FOLDER_ACCESS_DENIED, sFolderPath);
                MessageBox.Show(this, sMessage, LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            string sTemplate = this.tbDWGTemplate.Text.Trim();
            // This must run before Documents.Add so that the new drawing is built from the latest
            // revision of the template.
            this.GetHeadTemplateRevision(sTemplate);

            // The drawing is created from the template before any existing file is deleted.
            AcadDocument acadDoc;
            try
            {
                acadDoc = acadApp.Documents.Add(sTemplate);
            }
            catch
            {
                MessageBox.Show(this, string.Format(LocalResources.IDS_ERR_CREATE_DWG, strPath), LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.tbDWGTemplate.SelectAll();
                this.tbDWGTemplate.Focus();
                return;
            }

            if (shouldDeleteTheExisting)
            {
                string sHeaderText = LocalResources.IDS_2D_PRODUCT_NAME;
                sHeaderText = LocalResources.IDS_3D_PRODUCT_NAME;

                try
                {
                    // Each failure returns with the dialog open and the name selected. The
                    // exception type picks the message: in use, read-only, or the exception text.
                    File.Delete(strPath);
                }
                catch (System.IO.IOException)
                {
                    string sMessage;
                    sMessage = String.Format(LocalResources.IDS_FILE_IN_USE, strPath);
                    MessageBox.Show(this, sMessage, sHeaderText, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    acadDoc.Close(false, "x");
                    this.m_tb_filename.SelectAll();
                    this.m_tb_filename.Focus();
                    return;
                }
                catch (UnauthorizedAccessException)
                {
                    string sMessage;
                    sMessage = String.Format(LocalResources.IDS_FILE_READ_ONLY, strPath);
                    MessageBox.Show(this, sMessage, sHeaderText, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    acadDoc.Close(false, "x");
                    this.m_tb_filename.SelectAll();
                    this.m_tb_filename.Focus();
                    return;
                }
                catch(System.Exception ex)
                {
                    MessageBox.Show(this, ex.Message, LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    acadDoc.Close(false, "x");
                    this.m_tb_filename.SelectAll();
                    this.m_tb_filename.Focus();
                    return;
                }
            }


            // Save the new drawing
            try
            {
                acadDoc.SaveAs(strPath, AcSaveAsType.acNative, null);
                // NewDocument is read from the active document right after the save.
                m_doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            }
            catch
            {
                MessageBox.Show(string.Format(LocalResources.IDS_ERR_CREATE_DWG, strPath), LocalResources.IDS_ERR_DIALOG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The unsaved document is closed without saving. The dialog then closes with
                // Cancel.
                acadDoc.Close(false, "x");
                this.m_tb_filename.SelectAll();
                this.m_tb_filename.Focus();
                DialogResult = DialogResult.Cancel;
                return;
            }
            // Every earlier return without a DialogResult keeps the dialog open for another try.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Handle Cancel click event
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handle Help click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHelp_Click(object sender, EventArgs e)
        {
            HelpClass.InvokeHelp("NewDWGDialog");
        }

        private void NewDWGDlg_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set on the form, so F1 arrives here whichever control has focus.
            if (e.KeyCode == Keys.F1)
                btnHelp_Click(sender, e);
        }

        private void m_dwtBrowseButton_Click(object sender, EventArgs e)
        {
            string strSelectedFile;
            StringCollection oStringCollection = new StringCollection();
            // Only .dwt templates are offered.
            oStringCollection.Add("dwt");
            if (Util.SelectFile(out strSelectedFile, LocalResources.IDS_PS_SELECT_TEMPLATE, "dwt", oStringCollection, true))
            {
                tbDWGTemplate.Text = strSelectedFile;
            }

        }

        private void m_cb_override_CheckedChanged(object sender, EventArgs e)
        {
            this.m_tb_filename.Enabled = this.m_cb_override.Checked;
            this.m_panel_property_names.Enabled = !this.m_cb_override.Checked;
            if (this.m_cb_override.Checked == false)
            {
                // Unchecking the override replaces any typed name with the composed one.
                ComposeFileName(null, null);
            }
        }

        /// <summary>
        /// These enter/leave pairs bound the time during which item validation is not allowed to
        /// block focus.
        /// </summary>
        private void btnCancel_MouseEnter(object sender, EventArgs e)
        {
            m_bIsCancelValidation = true;
        }

        private void btnCancel_MouseLeave(object sender, EventArgs e)
        {
            m_bIsCancelValidation = false;
        }
        private void btnHelp_MouseEnter(object sender, EventArgs e)
        {
            m_bIsCancelValidation = true;
        }

        private void btnHelp_MouseLeave(object sender, EventArgs e)
        {
            m_bIsCancelValidation = false;
        }

        private void GetHeadTemplateRevision(string sTemplate)
        {
            if (!string.IsNullOrEmpty(sTemplate))
            {
                PlantProject project = PlantInstance.PlantApplication.CurrentProject;
                DocumentServer docSvr = project.DocumentService;
                if (DocumentServerUtils.IsVaultBasedProject(project) && docSvr.SignedIn)
                {
                    string sProjectFolder = project.ProjectFolderPath;
                    // The prefix test ignores case, as Windows paths do.
                    if (sTemplate.StartsWith(sProjectFolder, true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        // The + 1 skips the separator after the project folder, so the folder path
                        // is taken to have no trailing separator. Example: folder "C:\P" and
                        // template "C:\P\Templates\a.dwt" give "Templates\a.dwt".
                        string sFileName = sTemplate.Substring(sProjectFolder.Length + 1);
                        // Templates are looked up as files of the "Misc" project part.
                        Project miscProject = project.ProjectParts["Misc"]; //use active miscProject
                        if (miscProject != null)
                        {
                            PnPProjectFile projectFile = miscProject.FindProjectFileByPath(sFileName);
                            // A download happens only for a file under document control whose
                            // local copy is not the head revision.
                            if (projectFile != null && docSvr.IsUnderDocumentControl(projectFile) && !docSvr.HaveHeadRevision(projectFile)) //need to download head revision
                            {
                                try
                                {
                                    // Shown modeless for one file and disposed when the download
                                    // call returns.
                                    using (frmProgressDialog progressDialog = new frmProgressDialog(docSvr, 1))
                                    {
                                        progressDialog.ShowAsModeless(IntPtr.Zero);
                                        StringCollection fileGuids = new StringCollection();
                                        fileGuids.Add(projectFile.Guid);
                                        PnPSyncConflicts syncConflicts = null;
                                        DocumentServerUtils.DownloadHeadRevisionWithCIP(docSvr, miscProject, fileGuids, true, null, out syncConflicts);
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    // Download failures are caught here and passed to
                                    // Utils.AssertOnException.
                                    Utils.AssertOnException(ex, true, false, false);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
