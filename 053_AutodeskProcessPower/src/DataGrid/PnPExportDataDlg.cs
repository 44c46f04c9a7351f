/*
 * A modal Windows Forms dialog that asks where exported data should be written and which export
 * setting to use, in one of two modes chosen by the dialog type. In DataManager mode the settings
 * list holds the displayed-data entry plus the project's import/export map names, and a default
 * path is built in Documents from the drawing, project or mode name, the active node and an
 * extension. In SelectionList mode the node options are hidden, the layout is shifted, and the
 * list offers "selected list" versus "all lists", with a generated file name. Each valid path
 * typed or generated is remembered per export type in a dictionary, so switching the setting back
 * restores it. The caller shows the dialog and then reads OutputFile, ExportChildNodes,
 * SettingName and SelectionSetExportType.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnPDataManager;
using Autodesk.ProcessPower.HiPPI;
using acApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.DataGrid
{
    public class PnPExportDataDlg : System.Windows.Forms.Form
    {
        #region Private Data

        private Project m_host = null;
        /// <summary>
        /// Empty means no active node, so Load adds no node suffix to the default file name.
        /// </summary>
        private string m_sActiveNode = string.Empty;
        /// <summary>
        /// Null means no particular selection list was chosen, which selects index 0 and names
        /// files with "ALL".
        /// </summary>
        private string m_selPlName = string.Empty;
        private PnPControlType m_controlType;
        private ExportDlgType m_dlgType;
        /// <summary>
        /// True gives the "PID" prefix to generated selection-list file names, false gives "P3D".
        /// </summary>
        private bool m_b2d;
        /// <summary>
        /// Last valid path per export type, so toggling the settings combo in SelectionList mode
        /// brings back a path the user edited instead of regenerating it.
        /// </summary>
        private Dictionary<SelectionSetExportType, string> m_filePathDic = new Dictionary<SelectionSetExportType, string>();

        #endregion

        #region Constructor

        public PnPExportDataDlg(Project host, PnPControlType controlType, string sActiveNode)
        {
            m_host = host;
            m_controlType = controlType;
            InitializeComponent();
            HippiScaleControls();
            // Stored after InitializeComponent; it is read only later, in the Load handler.
            m_sActiveNode = sActiveNode;
        }

        public PnPExportDataDlg(Project prj, string selectedPLName, ExportDlgType dlgType = ExportDlgType.SelectionList, bool b2d = true)
        {
            //Initializes StandAlone Dlg
            InitializeComponent();
            // Runs after InitializeComponent so the form's Width and Height already reflect the
            // resource layout being scaled.
            HippiScaleControls();

            m_host = prj;
            m_dlgType = dlgType;
            m_b2d = b2d;
            m_selPlName = selectedPLName;
            //Display Settings for Standalone Dialog when called from SelectionList
            if(m_dlgType == ExportDlgType.SelectionList)
            {
                System.Drawing.Point listPos = m_groupBoxNodes.Location;
                // The node group box is hidden and the file row moves up to its Y position; every
                // control below it and the form sizes then shift by the same offset.
                m_groupBoxNodes.Visible = false;
                System.Drawing.Point location = m_labelFile.Location;
                m_labelFile.Location = new System.Drawing.Point(location.X, listPos.Y);
                // Signed offset: if the label was at Y 120 and the group box at Y 40, this is -80,
                // so the controls move up and the form shrinks by 80.
                int extraHeight = m_labelFile.Location.Y - location.Y;
                m_textBoxFile.Location = new System.Drawing.Point(m_textBoxFile.Location.X, m_textBoxFile.Location.Y + extraHeight);
                m_buttonBrowse.Location = new System.Drawing.Point(m_buttonBrowse.Location.X, m_buttonBrowse.Location.Y + extraHeight);
                m_buttonHelp.Location = new System.Drawing.Point(m_buttonHelp.Location.X, m_buttonHelp.Location.Y + extraHeight);
                System.Drawing.Point newPoint = m_buttonHelp.Location;
                // Help is moved with the rest and then hidden, so Cancel takes its slot and OK
                // takes Cancel's old X on that row.
                m_buttonHelp.Visible = false;
                System.Drawing.Point oldPoint = m_buttonCancel.Location;
                m_buttonCancel.Location = newPoint;
                m_buttonOK.Location = new System.Drawing.Point(oldPoint.X, newPoint.Y);
                this.Size = new Size(this.Width, this.Height + extraHeight);
                // MinimumSize was already DPI-scaled by HippiScaleControls, so it is shifted by
                // the same offset to stay consistent with the new Size.
                this.MinimumSize = new Size(this.MinimumSize.Width, this.MinimumSize.Height + extraHeight);
                this.MaximumSize = new Size(this.MaximumSize.Width, this.MaximumSize.Height + extraHeight);
            }
        }

        private void HippiScaleControls()
        {
            //Scale minimum Size based on DPI settings
            double xScale = ((HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) - 1.0) / 20.0 + 1);
            // Only part of the DPI factor is applied, a twentieth horizontally and a quarter
            // vertically: at scale 1.5 xScale is 1.025 and yScale 1.125, so a 400x200 form gets a
            // 410x225 minimum; at scale 1.0 both are 1.
            double yScale = ((HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1.0) / 4.0 + 1);
            this.MinimumSize = new Size(Convert.ToInt32(xScale * this.Width), Convert.ToInt32(yScale * this.Height));
        }

        #endregion

        #region Public Properties

        public Project ProjectPart
        {
            get { return m_host; }
        }

        public PnPControlType ControlType
        {
            get { return this.m_controlType; }
        }

        public string OutputFile
        {
            // Trimmed on read but stored raw on write; writing Text raises TextChanged, which
            // revalidates and records the path.
            get { return m_textBoxFile.Text.Trim(); }
            set { m_textBoxFile.Text = value; }
        }

        public bool ExportChildNodes
        {
            get { return m_radioChildNodes.Checked; }
            set
            {
                // Both radio buttons are set explicitly so they stay mutually exclusive even when
                // set from code.
                m_radioChildNodes.Checked = value;
                m_radioActiveNode.Checked = !value;
            }
        }

        public string SettingName
        {
            // Returns null when nothing is selected.
            get { return (string)m_comboBoxSettings.SelectedItem; }
            set { m_comboBoxSettings.SelectedItem = value; }
        }

        public SelectionSetExportType SelectionSetExportType
        {
            get
            {
                SelectionSetExportType exportType = SelectionSetExportType.SelectedList;
                // Only the exact "all lists" resource string maps to All; every other item,
                // including DataManager setting names, maps to SelectedList.
                if (((string)m_comboBoxSettings.SelectedItem) == PnPDataGrid.Properties.Resources.IDS_EXPORT_ALL_LIST)
                {
                    exportType = SelectionSetExportType.All;
                }
                return exportType;
            }
        }

        #endregion

        // Control event handling

        private void ExportDataDlg_Load(object sender, EventArgs e)
        {
            if (m_dlgType == ExportDlgType.DataManager)
            {
                m_comboBoxSettings.Items.Add(PnPDataGrid.Properties.Resources.IDS_DISPLAYED_DATA);

                Project prj = ProjectPart;

                // Map names are offered only outside CustomView; in CustomView the combo is also
                // disabled, leaving only the displayed-data entry.
                if ((PnPControlType.CustomView != ControlType) && prj != null && prj.ImportExportMaps != null)
                {
                    foreach (PnPMap map in prj.ImportExportMaps)
                    {
                        m_comboBoxSettings.Items.Add(map.Name);
                    }
                }

                if (PnPControlType.CustomView == ControlType)
                {
                    m_comboBoxSettings.Enabled = false;
                }

                // Chosen by value because the combo is Sorted, so its index depends on sort order.
                m_comboBoxSettings.SelectedItem = PnPDataGrid.Properties.Resources.IDS_DISPLAYED_DATA;
                m_toolTip.SetToolTip(m_comboBoxSettings, PnPDataGrid.Properties.Resources.IDS_DISPLAYED_DATA_DESC);

                m_radioChildNodes.Checked = true;
                m_radioActiveNode.Checked = false;
                string filename = string.Empty;
                if (ControlType == PnPControlType.DrawingView)
                {
                    filename = Path.GetFileNameWithoutExtension(acApp.DocumentManager.MdiActiveDocument.Name);
                }
                else if (ControlType == PnPControlType.ProjectView)
                {
                    // An unloaded or missing project shows an error and returns before any default
                    // file name is set.
                    if (null == prj || !prj.Isloaded())
                    {
                        MessageBox.Show(
                            string.Format(PnPDataGrid.Properties.Resources.IDS_ProjectLoadError_Text, prj != null ? prj.ProjectXmlFile : string.Empty),
                            PnPDataGrid.Properties.Resources.IDS_TITLE_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    filename = prj.ProjectName;
                }
                else
                {
                    filename = PnPDataManager.PnPDataManager.DataManager.DMModes.CurrentMode.ModeText;
                }
                if (!string.IsNullOrEmpty(m_sActiveNode))
                {
                    // For project and drawing views the node is shown by the project's class
                    // display name; otherwise the raw node string is used, e.g. "Plant1" with node
                    // "Pump" becomes "Plant1-Pump".
                    if (((prj != null) && ((PnPControlType.ProjectView == ControlType) || (PnPControlType.DrawingView == ControlType))))
                    {
                        filename = filename + "-" + prj.GetUniqueClassDisplayName(m_sActiveNode);
                    }
                    else
                    {
                        filename = filename + "-" + m_sActiveNode;
                    }
                }
                filename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "\\" + filename;
                // Applied to the path before the extension is appended.
                PnPCommonMgdHelper.MakeFileNameValid(ref filename);
                StringBuilder exportFileType = new StringBuilder();
                // The EXPORTTEXT environment value is used as the extension only when acedGetEnv
                // returns 5100; any other result falls back to ".xlsx".
                if (5100 == CommonUIUtils.acedGetEnv("EXPORTTEXT", exportFileType))
                {
                    filename = filename + exportFileType.ToString();
                }
                else
                {
                    filename = filename + ".xlsx";
                }
                OutputFile = filename;
            }
            else if (m_dlgType == ExportDlgType.SelectionList)
            {
                //Set Selection Set/Selected list to combobox/Set Autoname File
                m_comboBoxSettings.Items.Add(PnPDataGrid.Properties.Resources.IDS_EXPORT_SELECTED_LIST);
                m_comboBoxSettings.Items.Add(PnPDataGrid.Properties.Resources.IDS_EXPORT_ALL_LIST);
                //Select appropriate option
                if (m_selPlName == null)
                {
                    // The combo is Sorted, so indices 0 and 1 follow the sort order of the two
                    // resource strings, not the order they were added.
                    m_comboBoxSettings.SelectedIndex = 0;
                }
                else
                {
                    // Changing SelectedIndex raises SelectedValueChanged, which calls
                    // UpdateOutputFilePath; the OutputFile assignment below then overwrites that
                    // result.
                    m_comboBoxSettings.SelectedIndex = 1;
                }

                //set output path
                string myPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string projectType = m_b2d ? "PID" : "P3D";
                string plName = "ALL";
                if (m_selPlName != null)
                {
                    plName = m_selPlName.ToUpper();
                }
                // For example, a 2D project with list "Valves" gives "<Documents>\PID - VALVES -
                // SelectionList.xlsx".
                string autoFileName = projectType + " - " + plName + " - SelectionList";
                string fileName = Path.Combine(myPath, autoFileName);
                PnPCommonMgdHelper.MakeFileNameValid(ref fileName);
                fileName += ".xlsx";
                OutputFile = fileName;
            }
        }

        private void m_buttonBrowse_Click(object sender, EventArgs e)
        {
            AcPpDataGrid.SetCapture(this.Handle);
            string fileName;


            if (m_dlgType == ExportDlgType.SelectionList)
            {
                //For Selection List Select Selection List
                //string autoFileName determines default location of file
                string autoFileName;
                try
                {
                    // FileInfo can throw on a malformed path; the catch falls back to an empty
                    // default name. Only the name part is passed to the file dialog.
                    FileInfo fileRef = new FileInfo(OutputFile);
                    autoFileName = fileRef != null ? fileRef.Name : string.Empty;

                }
                catch
                {
                    autoFileName = string.Empty;
                }

                // OutputFile changes only when the file dialog reports success, so cancelling
                // keeps the current path.
                if (AcPpDataGrid.ExportFileDialogForSelectionList(ProjectPart, autoFileName, out fileName))
                {
                    OutputFile = fileName;
                }
            }
            else
            {
                //For Export - Get file path Normally
                if (AcPpDataGrid.ExportFileDialogShow(ProjectPart, ControlType, out fileName, m_sActiveNode))
                {
                    OutputFile = fileName;
                }
            }
        }
        private void m_buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                string filename = OutputFile;
                // CheckFullFileName may rewrite the name through ref, and the result is written
                // back even when the check fails. Setting DialogResult on the modal form closes
                // it.
                if (AcPpDataGrid.CheckFullFileName(ref filename))
                {
                    DialogResult = DialogResult.OK;
                }
                // Any exception is swallowed, leaving the dialog open with no result set.
                OutputFile = filename;
            }
            catch (System.Exception)
            {
            }
        }

        private void m_textBoxFile_TextChanged(object sender, EventArgs e)
        {
            bool validInputString = false;
            if (!string.IsNullOrEmpty(OutputFile))
            {
                // A valid, non-empty path enables OK and is stored under the current export type;
                // an empty or invalid one falls through and disables OK.
                if (validInputString = PnPCommonMgdHelper.IsFullNameValid(OutputFile))
                {
                    m_buttonOK.Enabled = true;
                    // Entries are recorded in both modes, but only the SelectionList branch of the
                    // combo handler reads them.
                    if (m_filePathDic.ContainsKey(SelectionSetExportType))
                    {
                        m_filePathDic[SelectionSetExportType] = OutputFile;
                    }
                    else
                    {
                        m_filePathDic.Add(SelectionSetExportType, OutputFile);
                    }
                    return;
                }

            }
            if (validInputString)
            {
                MessageBox.Show(PnPDataGrid.Properties.Resources.IDS_EXPORT_REPORT_SERROR,
                    PnPDataGrid.Properties.Resources.IDS_TITLE_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            m_buttonOK.Enabled = false;
        }

        private void PnPExportDataDlg_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so the form sees these keys before the focused control.
            if (e.Alt == true)
            {
                if (e.KeyCode.ToString() == "S")
                {
                    m_comboBoxSettings.Focus();
                    m_comboBoxSettings.DroppedDown = true;
                    return;
                }
                if (e.KeyCode.ToString() == "E")
                {
                    m_textBoxFile.Focus();
                    m_textBoxFile.SelectAll();
                    return;
                }
            }

            else if (!m_comboBoxSettings.DroppedDown)
            {

                // Enter (13) and Escape (27) are handled only while the combo list is closed, so
                // an open drop-down keeps them; Enter runs the OK logic only if OK is enabled.
                if (e.KeyValue == 13)
                {
                    if (m_buttonOK.Enabled)
                        this.m_buttonOK_Click(sender, e);
                    return;
                }

                if (e.KeyValue == 27)
                {
                    this.DialogResult = DialogResult.Cancel;
                    return;
                }
                if (e.KeyCode == Keys.F1)
                {
                    this.m_buttonHelp_Click(sender, e);
                    return;
                }
            }
            else
            {
                // F1 opens help whether or not the drop-down is open.
                if (e.KeyCode == Keys.F1)
                {
                    this.m_buttonHelp_Click(sender, e);
                    return;
                }
            }

        }

        private void m_buttonHelp_Click(object sender, EventArgs e)
        {
            HelpClass.InvokeHelp("ExportDataDialog");
        }

        private void m_comboBoxSettings_SelectedValueChanged(object sender, EventArgs e)
        {
            // In SelectionList mode the handler only updates the path, never the tooltip.
            if (m_dlgType == ExportDlgType.SelectionList)
            {
                //If Custom Filename exists select it from dictionary
                if (m_filePathDic.ContainsKey(SelectionSetExportType))
                {
                    OutputFile = m_filePathDic[SelectionSetExportType];
                }
                //Otherwise calculate new File path
                else
                {
                    UpdateOutputFilePath();
                }
                return;
            }
            Project prj = ProjectPart;
            // The tooltip shows the selected map's description; non-map entries, such as the
            // displayed-data item, get the displayed-data description.
            if (prj != null && prj.ImportExportMaps != null && prj.ImportExportMaps.Contains(SettingName))
            {
                PnPMap map = prj.ImportExportMaps[SettingName];
                m_toolTip.SetToolTip(m_comboBoxSettings, map.Description);
            }
            else
            {
                m_toolTip.SetToolTip(m_comboBoxSettings, PnPDataGrid.Properties.Resources.IDS_DISPLAYED_DATA_DESC);
            }
        }

        private void UpdateOutputFilePath()
        {
            //set output path
            string myPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string projectType = m_b2d ? "PID" : "P3D";
            string plName = "ALL";
            // The list name is used only for the "selected list" choice; choosing all lists, or
            // having no list name, gives "ALL".
            if (m_selPlName != null && SelectionSetExportType == SelectionSetExportType.SelectedList)
            {
                plName = m_selPlName.ToUpper();
            }
            string autoFileName = projectType + " - " + plName + " - SelectionList";
            string fileName = Path.Combine(myPath, autoFileName);
            PnPCommonMgdHelper.MakeFileNameValid(ref fileName);
            fileName += ".xlsx";
            // This assignment triggers TextChanged, which stores the path only if it is valid; the
            // explicit store below records it either way.
            OutputFile = fileName;
            //If dictionary does not contain entry, add it
            if (!(m_filePathDic.ContainsKey(SelectionSetExportType)))
            {
                m_filePathDic.Add(SelectionSetExportType, fileName);
            }
            //Otherwise update dictionary
            else
            {
                m_filePathDic[SelectionSetExportType] = fileName;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // The container owns the tooltip created in InitializeComponent.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnPExportDataDlg));
            this.m_labelSettings = new System.Windows.Forms.Label();
            this.m_comboBoxSettings = new System.Windows.Forms.ComboBox();
            this.m_groupBoxNodes = new System.Windows.Forms.GroupBox();
            this.m_radioActiveNode = new System.Windows.Forms.RadioButton();
            this.m_radioChildNodes = new System.Windows.Forms.RadioButton();
            this.m_labelFile = new System.Windows.Forms.Label();
            this.m_textBoxFile = new System.Windows.Forms.TextBox();
            this.m_buttonBrowse = new System.Windows.Forms.Button();
            this.m_buttonOK = new System.Windows.Forms.Button();
            this.m_buttonCancel = new System.Windows.Forms.Button();
            this.m_buttonHelp = new System.Windows.Forms.Button();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_groupBoxNodes.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_labelSettings
            // 
            resources.ApplyResources(this.m_labelSettings, "m_labelSettings");
            this.m_labelSettings.Name = "m_labelSettings";
            // 
            // m_comboBoxSettings
            // 
            this.m_comboBoxSettings.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBoxSettings.FormattingEnabled = true;
            resources.ApplyResources(this.m_comboBoxSettings, "m_comboBoxSettings");
            this.m_comboBoxSettings.Name = "m_comboBoxSettings";
            this.m_comboBoxSettings.Sorted = true;
            this.m_comboBoxSettings.SelectedValueChanged += new System.EventHandler(this.m_comboBoxSettings_SelectedValueChanged);
            // 
            // m_groupBoxNodes
            // 
            this.m_groupBoxNodes.Controls.Add(this.m_radioActiveNode);
            this.m_groupBoxNodes.Controls.Add(this.m_radioChildNodes);
            resources.ApplyResources(this.m_groupBoxNodes, "m_groupBoxNodes");
            this.m_groupBoxNodes.Name = "m_groupBoxNodes";
            this.m_groupBoxNodes.TabStop = false;
            // 
            // m_radioActiveNode
            // 
            resources.ApplyResources(this.m_radioActiveNode, "m_radioActiveNode");
            this.m_radioActiveNode.Name = "m_radioActiveNode";
            this.m_radioActiveNode.TabStop = true;
            this.m_radioActiveNode.UseVisualStyleBackColor = true;
            // 
            // m_radioChildNodes
            // 
            resources.ApplyResources(this.m_radioChildNodes, "m_radioChildNodes");
            this.m_radioChildNodes.Name = "m_radioChildNodes";
            this.m_radioChildNodes.TabStop = true;
            this.m_radioChildNodes.UseVisualStyleBackColor = true;
            // 
            // m_labelFile
            // 
            resources.ApplyResources(this.m_labelFile, "m_labelFile");
            this.m_labelFile.Name = "m_labelFile";
            // 
            // m_textBoxFile
            // 
            resources.ApplyResources(this.m_textBoxFile, "m_textBoxFile");
            this.m_textBoxFile.Name = "m_textBoxFile";
            this.m_textBoxFile.TextChanged += new System.EventHandler(this.m_textBoxFile_TextChanged);
            // 
            // m_buttonBrowse
            // 
            resources.ApplyResources(this.m_buttonBrowse, "m_buttonBrowse");
            this.m_buttonBrowse.Name = "m_buttonBrowse";
            this.m_buttonBrowse.UseVisualStyleBackColor = true;
            this.m_buttonBrowse.Click += new System.EventHandler(this.m_buttonBrowse_Click);
            // 
            // m_buttonOK
            // 
            resources.ApplyResources(this.m_buttonOK, "m_buttonOK");
            this.m_buttonOK.Name = "m_buttonOK";
            this.m_buttonOK.UseVisualStyleBackColor = true;
            this.m_buttonOK.Click += new System.EventHandler(this.m_buttonOK_Click);
            // 
            // m_buttonCancel
            // 
            this.m_buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.UseVisualStyleBackColor = true;
            // 
            // m_buttonHelp
            // 
            resources.ApplyResources(this.m_buttonHelp, "m_buttonHelp");
            this.m_buttonHelp.Name = "m_buttonHelp";
            this.m_buttonHelp.UseVisualStyleBackColor = true;
            this.m_buttonHelp.Click += new System.EventHandler(this.m_buttonHelp_Click);
            // 
            // ExportDataDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_buttonHelp);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonOK);
            this.Controls.Add(this.m_buttonBrowse);
            this.Controls.Add(this.m_textBoxFile);
            this.Controls.Add(this.m_labelFile);
            this.Controls.Add(this.m_groupBoxNodes);
            this.Controls.Add(this.m_comboBoxSettings);
            this.Controls.Add(this.m_labelSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PnPExportDataDlg";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ExportDataDlg_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PnPExportDataDlg_KeyDown);
            this.m_groupBoxNodes.ResumeLayout(false);
            this.m_groupBoxNodes.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Created in InitializeComponent and disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_labelSettings;
        private System.Windows.Forms.ComboBox m_comboBoxSettings;
        private System.Windows.Forms.GroupBox m_groupBoxNodes;
        private System.Windows.Forms.RadioButton m_radioChildNodes;
        private System.Windows.Forms.RadioButton m_radioActiveNode;
        private System.Windows.Forms.Label m_labelFile;
        /// <summary>
        /// Its text is the OutputFile value; its TextChanged handler enables or disables OK.
        /// </summary>
        private System.Windows.Forms.TextBox m_textBoxFile;
        private System.Windows.Forms.Button m_buttonBrowse;
        /// <summary>
        /// Enabled only while the text box holds a valid path, which also gates the Enter key
        /// shortcut.
        /// </summary>
        private System.Windows.Forms.Button m_buttonOK;
        /// <summary>
        /// Its designer DialogResult of Cancel closes the form without running any handler code.
        /// </summary>
        private System.Windows.Forms.Button m_buttonCancel;
        private System.Windows.Forms.Button m_buttonHelp;
        private System.Windows.Forms.ToolTip m_toolTip;

    }
}
