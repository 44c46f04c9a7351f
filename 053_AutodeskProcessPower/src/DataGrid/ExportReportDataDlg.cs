/*
 * Lets the user choose which project reports to export and the file to write them to. The
 * constructor fills a sorted checked list with each report whose mapped file exists on disk, and
 * shows its localized name when the project string table has one. Checking and unchecking items
 * keeps ExportSheetName in step with the reports' internal names. Load proposes a default path in
 * My Documents, which the Select button or typing can replace. Each list or file-name change runs
 * CheckExportBtState to enable or disable Export, and Export normalizes the name and ends the
 * dialog with DialogResult.OK when the name passes the check.
 */
#region

using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.ProjectManager;
using PnPDataGrid.Properties;

#endregion

namespace Autodesk.ProcessPower.DataGrid
{
    public class ExportReportDataDlg : Form
    {
        /// <summary>
        /// Project supplying the report list, string table and default file name; Load treats null
        /// or not loaded as an error.
        /// </summary>
        private Project m_host;

        #region Private Data

        // Designer variables
        private IContainer components;
        private Panel m_panelButton;
        private Button m_btHelp;
        private Button m_btCancel;
        private Button m_btExport;
        private CheckedListBox m_checkedListBox;
        private Label m_lbReports;
        private Panel m_panelList;

        private Label m_lbExportFile;
        private TextBox m_tbFileName;
        private Button m_btSelectFile;
        private Label m_lbNote;

        private Panel m_labelSelectFile;

        // control variables
        private PnPControlType m_ctrlType;

        #endregion

        #region Public Data

        /// <summary>
        /// Internal names (not display names) of the currently checked reports, added and removed
        /// only by the ItemCheck handler.
        /// </summary>
        public StringCollection ExportSheetName;
        public ArrayList ViewList;

        #endregion

        #region Constructor and Destructor

        /// <summary>
        ///     Constructor used to initialize the dialog. No non-windows
        ///     variables are in use yet
        /// </summary>
        public ExportReportDataDlg(Project host, PnPControlType ctrlType)
        {
            ExportSheetName = new StringCollection();
            ViewList = new ArrayList();

            m_ctrlType = PnPControlType.DrawingView;
            m_host = host;
            m_ctrlType = ctrlType;

            InitializeComponent();

            // ReportNodeNames fills htable through the ref argument, mapping each returned report
            // name to a file path; a report is listed only when that path exists, so names with
            // missing files never reach the dialog.
            Hashtable htable = null;
            foreach (string item in AcPpDataGrid.ReportNodeNames(m_host, ref htable))
            {
                if (File.Exists((string)htable[item]))
                {
                    var strShowName = string.Empty;

                    if (ProjectPart != null)
                    {
                        ProjectPart.OwnerPlantProject.
                            GetStringTableReader().FindLocalizedString
                            (AppStringTableReader.StringTableType.CustomLocStringTable, item, ref strShowName);
                    }

                    // Falls back to the internal name when there is no project or the lookup finds
                    // no localized text.
                    if (string.IsNullOrEmpty(strShowName))
                    {
                        strShowName = item;
                    }

                    var chItem = new CheckedListBoxItem(item, strShowName);
                    // ListBox var
                    m_checkedListBox.Items.Add(chItem);
                }
            }

            // Every item starts unchecked, so ExportSheetName starts empty and Export starts
            // disabled.
            for (var iLoop = 0; iLoop < m_checkedListBox.Items.Count; iLoop++)
            {
                m_checkedListBox.SetItemChecked(iLoop, false);
            }

            // Clears the file box; Load fills in the default path later.
            ExportFileName = string.Empty;
            m_btExport.Enabled = false;
        }

        public Project
            ProjectPart
        {
            get { return m_host; }
        }

        /// <summary>
        ///     Returns the control type that is being used
        /// </summary>
        public PnPControlType
            ControlType
        {
            get { return m_ctrlType; }
        }

        /// <summary>
        /// Reads and writes the text box directly, so assigning it raises TextChanged and re-runs
        /// CheckExportBtState.
        /// </summary>
        public string
            ExportFileName
        {
            get { return m_tbFileName.Text; }
            set { m_tbFileName.Text = value; }
        }
        #endregion
        #region Private Functions

        /// <summary>
        /// Only a confirmed file choice replaces the name; the button state is re-checked either
        /// way.
        /// </summary>
        private void m_btSelectFile_Click(object sender, EventArgs e)
        {
            try
            {

                if (AcPpDataGrid.ExportFileDialogShow(ProjectPart, ControlType, out var selectedFile, string.Empty))
                {
                    ExportFileName = selectedFile;
                }

                CheckExportBtState();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Export is enabled only when the name is non-blank, at least one report is checked and
        /// the trimmed name passes IsFullNameValid; every other case disables it. For example, a
        /// valid name with no reports checked leaves Export disabled.
        /// </summary>
        private void CheckExportBtState()
        {
            if ((!string.IsNullOrEmpty(ExportFileName))
                && (ExportFileName.Trim().Length != 0)
                )
            {
                var bCheck = false;

                //check if have report be selected and filename is legal.
                if ((ExportSheetName.Count != 0)
                    && (bCheck = PnPCommonMgdHelper.IsFullNameValid(ExportFileName.Trim())))
                {
                    m_btExport.Enabled = true;
                    return;
                }

                if (bCheck)
                {
                    MessageBox.Show(Resources.IDS_EXPORT_REPORT_SERROR,
                        Resources.IDS_TITLE_ERROR,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                m_btExport.Enabled = false;
            }
            else
            {
                m_btExport.Enabled = false;
            }
        }

        /// <summary>
        ///     Event to select or unselect the ListBox item
        /// </summary>
        private void m_checkedListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try
            {
                // ItemCheck fires before the check state changes, so CurrentValue is the old
                // state: Unchecked means the item is becoming checked and its name is added, any
                // other state means it is being cleared and its name is removed. Because the
                // collection is updated first, CheckExportBtState sees the new count, e.g.
                // checking the first report takes Count from 0 to 1.
                var item =
                    m_checkedListBox.Items[e.Index] as CheckedListBoxItem;

                if (e.CurrentValue == CheckState.Unchecked)
                {
                    ExportSheetName.Add(item.InternalName);
                }
                else
                {
                    ExportSheetName.Remove(item.InternalName);
                }

                CheckExportBtState();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Event when the Export button is clicked on the Form
        /// </summary>
        private void m_btExport_Click(object sender, EventArgs e)
        {
            try
            {

                // CheckFullFileName may rewrite the trimmed name through ref; writing it back
                // shows the final name and re-runs the button check. The dialog closes with OK
                // only when that check succeeds, otherwise it stays open.
                var fileName = ExportFileName.Trim();
                var ok = AcPpDataGrid.CheckFullFileName(ref fileName);
                ExportFileName = fileName;
                if (ok)
                {
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Opens the "ExportReportDataDialog" help topic; any failure is swallowed so the dialog
        /// stays usable.
        /// </summary>
        private void m_btHelp_Click(object sender, EventArgs e)
        {
            try
            {
                // Invoke the help.
                HelpClass.InvokeHelp("ExportReportDataDialog");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// KeyPreview is on, so the form sees F1 before the focused control and help opens from
        /// anywhere in the dialog.
        /// </summary>
        private void ExportReportDataDlg_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Check to see whether the user pressed the F1 key, which
                // is the standard Microsoft Windows key for invoking help.

                if (e.KeyCode == Keys.F1)
                {
                    // Invoke the help file.
                    m_btHelp_Click(sender, e);
                }
            }
            catch (Exception)
            {
            }
        }

        private void m_tbFileName_TextChanged(object sender, EventArgs e)
        {
            try
            {
                CheckExportBtState();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Without a loaded project, an error naming the project XML file (empty when there is no
        /// project) is shown and no default name is set, so Export stays disabled.
        /// </summary>
        private void ExportReportDataDlg_Load(object sender, EventArgs e)
        {
            var ptProject = m_host;

            if ((ptProject == null) || (! ptProject.Isloaded()))
            {
                var strPrjXmlFile = string.Empty;
                if (ptProject != null)
                {
                    strPrjXmlFile = ptProject.ProjectXmlFile;
                }

                MessageBox.Show(string.Format(Resources.IDS_ProjectLoadError_Text,
                        strPrjXmlFile),
                    Resources.IDS_TITLE_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Builds My Documents\<project name>-<report data text>, e.g. project "Plant1" gives
            // "...\Plant1-" plus the resource text, and MakeFileNameValid adjusts it before the
            // extension is added.
            var strTemp = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) +
                          @"\" + ptProject.ProjectName + @"-" + Resources.IDS_ReportData;
            PnPCommonMgdHelper.MakeFileNameValid(ref strTemp);

            var sExtIndex = new StringBuilder();
            var ss =
                CommonUIUtils.
                    acedGetEnv("EXPORTTEXT", sExtIndex);
            // When acedGetEnv returns 5100 the value stored under EXPORTTEXT is appended as the
            // extension, otherwise ".xlsx"; the extension is added after MakeFileNameValid and so
            // is not passed through it.
            if (5100 == ss)
            {
                // stored extension
                strTemp += sExtIndex.ToString();
            }
            else
            {
                // xlsx
                strTemp += ".xlsx";
            }

            ExportFileName = strTemp;
        }

        #endregion

        #region Private Functions

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The list uses CheckOnClick so one click toggles an item, and Sorted orders items by
        /// their ToString text, the display name. The Cancel button's DialogResult closes the
        /// dialog with Cancel without any handler.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ExportReportDataDlg));
            m_panelButton = new Panel();
            m_btHelp = new Button();
            m_btCancel = new Button();
            m_btExport = new Button();
            m_checkedListBox = new CheckedListBox();
            m_lbReports = new Label();
            m_panelList = new Panel();
            m_lbExportFile = new Label();
            m_tbFileName = new TextBox();
            m_btSelectFile = new Button();
            m_lbNote = new Label();
            m_labelSelectFile = new Panel();
            SuspendLayout();
            // 
            // m_panelButton
            // 
            resources.ApplyResources(m_panelButton, "m_panelButton");
            m_panelButton.Name = "m_panelButton";
            // 
            // m_btHelp
            // 
            resources.ApplyResources(m_btHelp, "m_btHelp");
            m_btHelp.Name = "m_btHelp";
            m_btHelp.UseVisualStyleBackColor = true;
            m_btHelp.Click += m_btHelp_Click;
            // 
            // m_btCancel
            // 
            m_btCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(m_btCancel, "m_btCancel");
            m_btCancel.Name = "m_btCancel";
            m_btCancel.UseVisualStyleBackColor = true;
            // 
            // m_btExport
            // 
            resources.ApplyResources(m_btExport, "m_btExport");
            m_btExport.Name = "m_btExport";
            m_btExport.UseVisualStyleBackColor = true;
            m_btExport.Click += m_btExport_Click;
            // 
            // m_checkedListBox
            // 
            m_checkedListBox.CheckOnClick = true;
            m_checkedListBox.FormattingEnabled = true;
            resources.ApplyResources(m_checkedListBox, "m_checkedListBox");
            m_checkedListBox.Name = "m_checkedListBox";
            m_checkedListBox.Sorted = true;
            m_checkedListBox.ItemCheck += m_checkedListBox_ItemCheck;
            // 
            // m_lbReports
            // 
            resources.ApplyResources(m_lbReports, "m_lbReports");
            m_lbReports.Name = "m_lbReports";
            // 
            // m_panelList
            // 
            resources.ApplyResources(m_panelList, "m_panelList");
            m_panelList.Name = "m_panelList";
            // 
            // m_lbExportFile
            // 
            resources.ApplyResources(m_lbExportFile, "m_lbExportFile");
            m_lbExportFile.Name = "m_lbExportFile";
            // 
            // m_tbFileName
            // 
            resources.ApplyResources(m_tbFileName, "m_tbFileName");
            m_tbFileName.Name = "m_tbFileName";
            m_tbFileName.TextChanged += m_tbFileName_TextChanged;
            // 
            // m_btSelectFile
            // 
            resources.ApplyResources(m_btSelectFile, "m_btSelectFile");
            m_btSelectFile.Name = "m_btSelectFile";
            m_btSelectFile.UseVisualStyleBackColor = true;
            m_btSelectFile.Click += m_btSelectFile_Click;
            // 
            // m_lbNote
            // 
            resources.ApplyResources(m_lbNote, "m_lbNote");
            m_lbNote.Name = "m_lbNote";
            // 
            // m_labelSelectFile
            // 
            resources.ApplyResources(m_labelSelectFile, "m_labelSelectFile");
            m_labelSelectFile.Name = "m_labelSelectFile";
            // 
            // ExportReportDataDlg
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(m_btHelp);
            Controls.Add(m_lbNote);
            Controls.Add(m_btCancel);
            Controls.Add(m_btSelectFile);
            Controls.Add(m_btExport);
            Controls.Add(m_tbFileName);
            Controls.Add(m_lbExportFile);
            Controls.Add(m_lbReports);
            Controls.Add(m_checkedListBox);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExportReportDataDlg";
            ShowInTaskbar = false;
            Load += ExportReportDataDlg_Load;
            KeyDown += ExportReportDataDlg_KeyDown;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }

    /// <summary>
    ///     Class to display the check boxes in the dialog list box
    /// </summary>
    internal class CheckedListBoxItem
    {
        /// <summary>
        /// The internal name is the key recorded in ExportSheetName; the display name is only what
        /// the list shows.
        /// </summary>
        private string m_sInternalName;
        private string m_sDisplayName;

        public CheckedListBoxItem(string sInternalName, string sDisplayName)
        {
            m_sDisplayName = sDisplayName;
            m_sInternalName = sInternalName;
        }

        /// <summary>
        /// CheckedListBox displays and sorts items by this text, so the localized name decides
        /// their order.
        /// </summary>
        public override string ToString()
        {
            return m_sDisplayName;
        }

        public string InternalName
        {
            get { return m_sInternalName; }
            set { m_sInternalName = value; }
        }

        public string DisplayName
        {
            get { return m_sDisplayName; }
            set { m_sDisplayName = value; }
        }
    }
}
