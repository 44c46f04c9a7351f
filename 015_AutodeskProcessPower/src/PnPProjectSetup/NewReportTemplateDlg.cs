/*
 * Shows a modal dialog for starting a new report from an existing query template and checks that
 * the chosen report name can be saved as an XML file. The combo box is filled from a caller-owned
 * list box, and the two stay aligned by index, so each selection maps back to a PnpListBoxItem and
 * its template file. Changing the selection loads that template's query definition to decide
 * whether Continue and Replace Table are enabled. Replace Table opens a second dialog and keeps
 * any table substitutions until the selection changes. Continue validates the name, the directory
 * and write access before closing with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.AutoCAD.Internal.Forms;
using Autodesk.ProcessPower.HiPPI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
	public class NewReportTemplateDlg : System.Windows.Forms.Form
	{
        /// <summary>
        /// Names longer than this many characters are rejected by IsValidWorkSheetName, even when
        /// they are valid file names.
        /// </summary>
        private const int MAX_SHEET_NAME_LENGTH = 31;

        /// <summary>
		/// Required designer variable.
		/// </summary>

		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Supplies the data links manager used to read the table schema and the report queries
        /// directory that new files are written to.
        /// </summary>
        private Project m_docProject;
        private System.Windows.Forms.ComboBox m_lstFormatNames;
        private System.Windows.Forms.Label m_lblStartWithText;
        private System.Windows.Forms.TextBox m_tbFormatName;
        private System.Windows.Forms.Label m_lblNameText;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.Button m_btnContinue;
        private System.Windows.Forms.Button m_btnHelp;
        /// <summary>
        /// Caller's list of PnpListBoxItem entries. The combo box copies its texts in the same
        /// order, so a combo index is also an index into this list.
        /// </summary>
        private System.Windows.Forms.ListBox m_listBox;
        private System.Windows.Forms.Button m_btnReplaceTable;
        private string m_strReportName;
        /// <summary>
        /// Initial selection requested by the caller; negative values are clamped to 0 on load.
        /// </summary>
        private int m_index;
        /// <summary>
        /// Stays true while the name box still holds the generated default, so selection changes
        /// may overwrite it. Once the user edits the name it becomes false and never returns to
        /// true.
        /// </summary>
        private bool m_bUsingDefault = true;
        /// <summary>
        /// Set only by UpdateButtons; governs whether Continue can be enabled, and the form closes
        /// on load if it is false.
        /// </summary>
        private bool m_bValidReport = false;
        private bool m_bTableReplaced = false;
        /// <summary>
        /// Substitutions returned by ReplaceTableDlg for the current selection; cleared when the
        /// selection changes.
        /// </summary>
        private Hashtable m_replacedTables = null;
        private Autodesk.AutoCAD.Internal.Forms.HelpProvider helpProvider = new Autodesk.AutoCAD.Internal.Forms.HelpProvider();
        /// <summary>
        /// Reentrancy guard: while set, SelectedIndexChanged ignores combo item rewrites made by
        /// this class.
        /// </summary>
        private bool m_skipIndexChangedEvent = false;

        /// <summary>
        /// The trimmed name the user typed, which the caller reads as the new report's name.
        /// </summary>
        public string DlgTitle
        {
            get
            {
                return m_tbFormatName.Text.Trim();
            }
        }

        /// <summary>
        /// Path of the selected source template, stored by Continue. It is not the path of the new
        /// file.
        /// </summary>
        public string ReportFileName
        {
            get
            {
                return m_strReportName;
            }
        }

        public bool TableReplaced
        {
            get
            {
                return m_bTableReplaced;
            }
        }

        public Hashtable ReplacedTables
        {
            get
            {
                return m_replacedTables;
            }
        }

		/// <summary>
		/// InitializeComponent must run before HippiScaleControls, because the scaling reads the
		/// designer-set sizes.
		/// </summary>
		public NewReportTemplateDlg( ListBox listbox, int index, Project docProject )
		{
            InitializeComponent();

            m_docProject = docProject;
            m_listBox = listbox;
            m_index = index;
            HippiScaleControls();
		}

        /// <summary>
        /// Enlarges the form's minimum size and the two name controls according to monitor DPI. For
        /// example, if both DPI scales returned 1.5, width would grow by 1.5/20+1 = 1.075, height
        /// by 0.5/3+1 ≈ 1.167, and the text and combo widths by 1.5/15+1 = 1.1.
        /// </summary>
        private void HippiScaleControls()
        {
            double scaleWidth = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) / 20 + 1;
            double scaleHeight = (HiPPiUtils.GetMonitorDpiYScale(IntPtr.Zero) - 1) / 3 + 1;
            double scaleX = HiPPiUtils.GetMonitorDpiXScale(IntPtr.Zero) / 15 + 1;
            this.MinimumSize = new Size(
                Convert.ToInt32(this.Width * scaleWidth),
                Convert.ToInt32(this.Height * scaleHeight));
            m_tbFormatName.Width = Convert.ToInt32(m_tbFormatName.Width * scaleX);
            m_lstFormatNames.Width = Convert.ToInt32(m_lstFormatNames.Width * scaleX);
        }


        /// <summary>
        /// Loads the selected template's query definition and sets m_bValidReport. It returns true
        /// only when the definition and its query specification load against the project database.
        /// </summary>
        private bool UpdateButtons()
        {
            try
            {
                m_bValidReport = false;
                PnPDatabase pnpDb = null;

                DataLinksManager dlm = m_docProject.DataLinksManager;
                if (dlm != null)
                {
                    pnpDb = dlm.GetPnPDatabase();
                }
                else
                {
                    return false;
                }

                if (pnpDb == null)
                {
                    return false;
                }

                PnpListBoxItem stdInfo = (PnpListBoxItem)m_listBox.Items[m_lstFormatNames.SelectedIndex];
                PnPQueryDefinition qDef = null;
                // A missing template file disables Replace Table here. The other failure paths
                // leave it unchanged and rely on the caller to disable it.
                if (!File.Exists(stdInfo.FileName))
                {
                    m_btnReplaceTable.Enabled = false;
                    return false;
                }

                qDef = PnPQueryDefinition.FromXmlFile(stdInfo.FileName);

                if (qDef == null)
                {
                    return false;
                }

                PnPQuerySpecification spec = qDef.QuerySpecification;

                if (null == spec)
                {
                    pnpDb = null;
                    return false;
                }

                // Reset first, so the traversal below can only switch the button on.
                m_btnReplaceTable.Enabled = false;
                PnPTables tables = pnpDb.Tables;
                TraverseTableCollection(spec, tables);
                m_bValidReport = true;
                return true;
            }
            catch (PnPException ePNP)
            {
                // For a missing table, the message names the table when the exception carries one.
                // Otherwise nothing is shown and the report simply stays invalid.
                if (ePNP.ErrorCode == PnPCompletionStatus.TableNotFound)
                {
                    string tableName = string.Empty;
                    if (ePNP.Parameters != null && ePNP.Parameters.ContainsKey(PnPException.PARAM_TABLENAME))
                    {
                        tableName = ePNP.Parameters[PnPException.PARAM_TABLENAME];
                    }
                    if (!string.IsNullOrEmpty(tableName))
                    {
                        string strMsg = string.Format(LocalResources.IDS_REPORTTABLEREMOVED, tableName);
                        MessageBox.Show(strMsg, LocalResources.IDS_EXCEPTION_DLG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(ePNP.Message, LocalResources.IDS_EXCEPTION_DLG_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception)
            {
                //ignore all exceptions and continue, we just wouldnt enable the replace table button and the user cant get to this dialog
            }
            return false;
        }

        /// <summary>
        /// Walks the query specification tree recursively through both sides of each join. It
        /// enables Replace Table when any non-Piping table query refers to a table that has derived
        /// tables.
        /// </summary>
        private void TraverseTableCollection(PnPQuerySpecification querySpecification, PnPTables allTables)
        {
            if (querySpecification is PnPTableQuerySpecification)
            {

                PnPTableQuerySpecification tableQuerySpec = querySpecification as PnPTableQuerySpecification;

                if (tableQuerySpec.TableQualifier == "Piping")
                    return;

                PnPTable table = allTables[tableQuerySpec.TableName];
                if (table != null && table.HasDerivedTables)
                {
                    m_btnReplaceTable.Enabled = true;
                    return;
                }
            }
            else if (querySpecification is PnPJoinQuerySpecification)
            {
                PnPJoinQuerySpecification joinQuerySpec = querySpecification as PnPJoinQuerySpecification;
                PnPQuerySpecification leftQuerySpec = joinQuerySpec.LeftQuerySpecification;
                TraverseTableCollection(leftQuerySpec, allTables);

                PnPQuerySpecification rightQuerySpec = joinQuerySpec.RightQuerySpecification;
                TraverseTableCollection(rightQuerySpec, allTables);
            }
        }


        /// <summary>
        /// Runs the checks in order: blank name, file name validity, length, full path length,
        /// directory creation and a write test. On the first failure it warns, refocuses the name
        /// box and returns with the dialog still open.
        /// </summary>
        private void m_btnContinue_Click(object sender, EventArgs e)
        {
            // Example: the name "  Pumps " becomes "Pumps.xml" inside the project's report queries
            // directory.
            string strFileName = m_docProject.ReportQueriesDirectory + "\\" + 
                                 m_tbFormatName.Text.Trim() + ".xml";

            //Check for invalid OR blank file names
            if (string.IsNullOrEmpty(m_tbFormatName.Text.Trim()))
            {
                MessageBox.Show(this, LocalResources.IDS_ReportNameNeededAlert,
                    LocalResources.IDS_ReportNameNeedDlgTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                m_tbFormatName.Focus();
                m_tbFormatName.SelectAll();
                return;
            }
            
            // The full too-long message is built from three resource parts; the worksheet-length
            // check below shows only the first part.
            string strNameTooLong = LocalResources.IDS_PS_FILE_DIR_TOO_LONG1;
            strNameTooLong += LocalResources.IDS_PS_FILE_DIR_TOO_LONG2;
            strNameTooLong += LocalResources.IDS_PS_FILE_DIR_TOO_LONG3;

            FileHelper.ErrorStatus err = FileHelper.IsValidFilename(m_tbFormatName.Text.Trim());
            if (err != FileHelper.ErrorStatus.Success)
            {
                if (err == FileHelper.ErrorStatus.LongFileName)
                {
                    MessageBox.Show(this, strNameTooLong,
                                    LocalResources.IDS_FileNameTooLongDlgTitle,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show( this, LocalResources.IDS_InvalidReportNameAlert,
                                    LocalResources.IDS_InvalidReportNameDlgTitle,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                }
                m_tbFormatName.Focus();
                m_tbFormatName.SelectAll();
                return;
            }

            if (!IsValidWorkSheetName(m_tbFormatName.Text.Trim()))
            {
                MessageBox.Show(this, LocalResources.IDS_PS_FILE_DIR_TOO_LONG1,
                                    LocalResources.IDS_FileNameTooLongDlgTitle,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                m_tbFormatName.Focus();
                m_tbFormatName.SelectAll();
                return;
            }

            //Check to be sure we have write privileges in the directory (and create it, if necessary)
            err = FileHelper.IsValidPathname(strFileName);

            if (err == FileHelper.ErrorStatus.LongFileName)
            {
                MessageBox.Show(this, strNameTooLong,
                                LocalResources.IDS_FileNameTooLongDlgTitle,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                m_tbFormatName.Focus();
                m_tbFormatName.SelectAll();
                return;
            }

            string strDir = Path.GetDirectoryName(strFileName);

            //If the directory does not exist, create it:
            if (!Directory.Exists(strDir))
            {
                try
                {
                    Directory.CreateDirectory(strDir);
                }
                catch( Exception eOpen )
                {
                    string strMsg = LocalResources.IDS_PS_ERROR_COLON + eOpen.Message;
                    MessageBox.Show(this, strMsg,
                                    LocalResources.IDS_PS_ERR_CREATING_FOLDER,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                    return;
                }
            }

            //At this point, the directory should exist.  We'll create a test file in the directory to be sure we can write to it
            string strTempWriteTest = Path.Combine(strDir, Guid.NewGuid().ToString("B") + ".txt");
            try
            {
                using (FileStream fstream = File.Create(strTempWriteTest))
                {
                    fstream.Close();
                }
                File.Delete(strTempWriteTest);
            }
            catch
            {
                //Inform user they do not have write privileges in this dir
                string strMsgNoAccess = string.Format(LocalResources.IDS_PS_ACCESS_DENIED, strDir);
                MessageBox.Show(this, strMsgNoAccess, 
                                LocalResources.IDS_PS_DLG_CAPTION_ERROR,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }

            PnpListBoxItem item = (PnpListBoxItem)m_listBox.Items[m_lstFormatNames.SelectedIndex];
            
            // Records the source template, not the new file. Setting DialogResult closes the modal
            // form.
            m_strReportName = item.FileName;
            DialogResult = DialogResult.OK;
        }

        bool IsValidWorkSheetName(string sName)
        {
            if (string.IsNullOrEmpty(sName) || sName.Length > MAX_SHEET_NAME_LENGTH)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Restores the combo texts if a table replacement had added a suffix, regenerates the
        /// default name, and revalidates the new template. The guard flag is raised during the
        /// rewrites because assigning combo items can re-raise this event.
        /// </summary>
        private void m_lstFormatNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_skipIndexChangedEvent)
                return;

            m_skipIndexChangedEvent = true;

            if (m_bTableReplaced)
            {
                // Copies the original item texts back by position, which drops any replace-table
                // suffix and discards the stored replacements.
                int counter = 0;
                foreach (PnpListBoxItem item in m_listBox.Items)
                {
                    if (counter < m_lstFormatNames.Items.Count)
                    {
                        m_lstFormatNames.Items[counter++] = item.ItemText;
                    }
                }
                m_bTableReplaced = false;
                m_replacedTables = null;
            }

            if (m_bUsingDefault && null != m_lstFormatNames.SelectedItem)
            {
                m_tbFormatName.Text = CreateUniqueName(m_lstFormatNames.SelectedItem.ToString());
            }

            m_skipIndexChangedEvent = false;

            UpdateButtons();

            // When the report is invalid, both action buttons are disabled regardless of what
            // UpdateButtons set.
            if (!m_bValidReport)
            {
                m_btnContinue.Enabled = false;
                m_btnReplaceTable.Enabled = false;
            }
            else
                m_btnContinue.Enabled = true;
        }

        /// <summary>
        /// Continue is enabled only for a non-blank name on a valid report. The window title also
        /// mirrors the typed name.
        /// </summary>
        private void m_tbFormatName_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(m_tbFormatName.Text.Trim()))
            {
                m_btnContinue.Enabled = false;
            }
            else
            {
                m_btnContinue.Enabled = m_bValidReport;
            }
            // Any text other than the generated default for the current selection marks the name
            // as user-edited.
            if (m_bUsingDefault && m_tbFormatName.Text != CreateUniqueName(m_lstFormatNames.Text))
                m_bUsingDefault = false;

            Text = LocalResources.IDS_PS_NEW_REPORT_COLON + m_tbFormatName.Text;
        }

        /// <summary>
        /// When focus leaves the name box and the name equals an existing template entry, the user
        /// is warned and the name is replaced with a unique variant.
        /// </summary>
        private void m_tbFormatName_Leave(object sender, EventArgs e)
        {
            string strReportName = m_tbFormatName.Text.Trim();
            if (m_lstFormatNames.Items.Contains(strReportName))
            {
                string strMsg = string.Format(LocalResources.IDS_ExistingReportAlert, strReportName);

                MessageBox.Show(this, strMsg,
                    LocalResources.IDS_ExistingReportDlgTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                m_tbFormatName.Text = CreateUniqueName(strReportName);
            }
        }

        /// <summary>
        /// Prefixes the copy text repeatedly until the result matches no combo entry. For example,
        /// with prefix P and the list holding "PA", source "A" gives "PA" and then "PPA". Trim is
        /// applied only after the first prefix.
        /// </summary>
        private string CreateUniqueName(string nameSource)
        {
            string source = LocalResources.IDS_PS_COPY_OF + nameSource;
            source = source.Trim();
            while (m_lstFormatNames.Items.Contains(source))
            {
                source = LocalResources.IDS_PS_COPY_OF + source;
            }
            return source;
        }

        private void m_btnHelp_Click(object sender, EventArgs e)
        {
			HelpHookup.InvokeHelp( "ProjectSetupDialogProjectSettingsReportsNewReport" );
        }

		private void NewReportTemplateDlg_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			m_btnHelp_Click(sender, hlpevent);
		}

        /// <summary>
        /// Opens the table replacement dialog for the selected template, seeded with earlier
        /// substitutions. On OK, the combo entry gains or loses the replace suffix depending on
        /// whether any substitutions came back.
        /// </summary>
        private void m_btnReplaceTable_Click(object sender, EventArgs e)
        {
            PnpListBoxItem item = (PnpListBoxItem)m_listBox.Items[m_lstFormatNames.SelectedIndex];
            if (item == null)
                return;
            
            if (!File.Exists(item.FileName))
            {
                MessageBox.Show(string.Format(LocalResources.IDS_PS_FILE_NOT_FOUND2, item.FileName), LocalResources.IDS_PS_DLG_CAPTION_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            ReplaceTableDlg dlg = new ReplaceTableDlg(item.FileName, m_docProject);
            if (m_bTableReplaced && m_replacedTables != null)
            {
                dlg.ReplacedTables = m_replacedTables;
            }

            if (Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(null, dlg, false) == DialogResult.OK)
            {
                if (dlg.ReplacedTables != null && dlg.ReplacedTables.Count > 0)
                {
                    m_bTableReplaced = true;
                    m_replacedTables = dlg.ReplacedTables;
                    // The suffix is appended only once, so repeated replacements don't stack it.
                    if (m_lstFormatNames.SelectedItem.ToString().IndexOf(LocalResources.IDS_TABLE_REPLACE_SUFFIX, StringComparison.Ordinal) == -1)
                    {
                        m_skipIndexChangedEvent = true;
                        m_lstFormatNames.Items[m_lstFormatNames.SelectedIndex] = m_lstFormatNames.SelectedItem.ToString() + " " + LocalResources.IDS_TABLE_REPLACE_SUFFIX;
                        m_skipIndexChangedEvent = false;
                    }
                    if (m_bUsingDefault && null != m_lstFormatNames.SelectedItem)
                    {
                        m_tbFormatName.Text = CreateUniqueName(m_lstFormatNames.SelectedItem.ToString());
                    }

                }
                else
                {
                    string replaceTableSuffix = m_lstFormatNames.SelectedItem.ToString();
                    int indexOfReplacedTable = replaceTableSuffix.IndexOf(LocalResources.IDS_TABLE_REPLACE_SUFFIX, StringComparison.Ordinal);
                    if (indexOfReplacedTable != -1)
                    {
                        m_skipIndexChangedEvent = true;
                        // Keeps the text before the suffix, which still ends with the space added
                        // when the suffix was appended.
                        m_lstFormatNames.Items[m_lstFormatNames.SelectedIndex] = replaceTableSuffix.Substring(0, indexOfReplacedTable);
                        m_skipIndexChangedEvent = false;
                    }
                    if (m_bUsingDefault && null != m_lstFormatNames.SelectedItem)
                    {
                        m_tbFormatName.Text = CreateUniqueName(m_lstFormatNames.SelectedItem.ToString());
                    }
                }
            }
            dlg.Dispose();
        }

        /// <summary>
        /// Selecting an index raises SelectedIndexChanged, which runs UpdateButtons. That is why
        /// m_bValidReport is already set when it is checked below.
        /// </summary>
        private void NewReportTemplateDlg_Load(object sender, EventArgs e)
        {
            foreach (PnpListBoxItem item in m_listBox.Items)
            {
                m_lstFormatNames.Items.Add(item.ItemText);
            }

            int iIndex = m_index < 0 ? 0 : m_index;
            {
                m_lstFormatNames.SelectedIndex = iIndex;
            }
			
            if (!m_bValidReport)
			{
                Close();
			}
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewReportTemplateDlg));
            this.m_lstFormatNames = new System.Windows.Forms.ComboBox();
            this.m_lblStartWithText = new System.Windows.Forms.Label();
            this.m_tbFormatName = new System.Windows.Forms.TextBox();
            this.m_lblNameText = new System.Windows.Forms.Label();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnContinue = new System.Windows.Forms.Button();
            this.m_btnHelp = new System.Windows.Forms.Button();
            this.m_btnReplaceTable = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_lstFormatNames
            // 
            this.m_lstFormatNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_lstFormatNames.FormattingEnabled = true;
            resources.ApplyResources(this.m_lstFormatNames, "m_lstFormatNames");
            this.m_lstFormatNames.Name = "m_lstFormatNames";
            this.m_lstFormatNames.SelectedIndexChanged += new System.EventHandler(this.m_lstFormatNames_SelectedIndexChanged);
            // 
            // m_lblStartWithText
            // 
            resources.ApplyResources(this.m_lblStartWithText, "m_lblStartWithText");
            this.m_lblStartWithText.Name = "m_lblStartWithText";
            // 
            // m_tbFormatName
            // 
            resources.ApplyResources(this.m_tbFormatName, "m_tbFormatName");
            this.m_tbFormatName.Name = "m_tbFormatName";
            this.m_tbFormatName.TextChanged += new System.EventHandler(this.m_tbFormatName_TextChanged);
            this.m_tbFormatName.Leave += new System.EventHandler(this.m_tbFormatName_Leave);
            // 
            // m_lblNameText
            // 
            resources.ApplyResources(this.m_lblNameText, "m_lblNameText");
            this.m_lblNameText.Name = "m_lblNameText";
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnContinue
            // 
            resources.ApplyResources(this.m_btnContinue, "m_btnContinue");
            this.m_btnContinue.Name = "m_btnContinue";
            this.m_btnContinue.UseVisualStyleBackColor = true;
            this.m_btnContinue.Click += new System.EventHandler(this.m_btnContinue_Click);
            // 
            // m_btnHelp
            // 
            resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
            this.m_btnHelp.Name = "m_btnHelp";
            this.m_btnHelp.UseVisualStyleBackColor = true;
            this.m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);
            // 
            // m_btnReplaceTable
            // 
            resources.ApplyResources(this.m_btnReplaceTable, "m_btnReplaceTable");
            this.m_btnReplaceTable.Name = "m_btnReplaceTable";
            this.m_btnReplaceTable.UseVisualStyleBackColor = true;
            this.m_btnReplaceTable.Click += new System.EventHandler(this.m_btnReplaceTable_Click);
            // 
            // NewReportTemplateDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.m_btnReplaceTable);
            this.Controls.Add(this.m_btnHelp);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnContinue);
            this.Controls.Add(this.m_lstFormatNames);
            this.Controls.Add(this.m_lblStartWithText);
            this.Controls.Add(this.m_tbFormatName);
            this.Controls.Add(this.m_lblNameText);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewReportTemplateDlg";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.NewReportTemplateDlg_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.NewReportTemplateDlg_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion
	}
}
