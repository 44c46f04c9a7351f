/*
 * Shows a modal dialog in which the user picks a stored revision of a project file and then
 * downloads it, downloads and checks it out, or cancels. The constructor loads the file's
 * revisions into the combo box, and Load selects the newest one. Each selection change collects
 * the files associated with that version, then grows or shrinks the form to show or hide the
 * related-files group. After the dialog closes, the caller reads Revision, Comment,
 * RefreshRelated, DownloadAndCheckOut and AssociatedFiles, and uses DialogResult to tell OK from
 * Cancel.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class frmVaultGetRevision : System.Windows.Forms.Form
    {
        private ProjectManager.PlantProject m_plantProject;
        /// <summary>
        /// Number of associated files for the selected revision, set by the selection handler and
        /// shown in the group box labels.
        /// </summary>
        private int m_nRlatedFiles = 0;
        /// <summary>
        /// Full designer height, including the related-files group, restored whenever that group is
        /// shown again.
        /// </summary>
        private int m_nDefaultHeight = 0;
        /// <summary>
        /// Revisions in the order the document service returns them; the combo box is bound to a
        /// copy in the same order, so a combo index is also an index into this array.
        /// </summary>
        private DocRevision[] m_docrevs;
        private ProjectManager.PnPProjectFile m_pfile;
        private string m_comment = string.Empty;
        private string m_sPrjPartType = string.Empty;
        /// <summary>
        /// Set only by the Download and Check Out button, so an OK result with false means a plain
        /// download.
        /// </summary>
        private bool m_downloadAndCheckOut = false;
        /// <summary>
        /// Stays null until a revision is selected; a later change to no selection leaves the
        /// previous list in place.
        /// </summary>
        private List<ProjectFileAssociation> m_associatedFiles;
        private System.Windows.Forms.ComboBox m_ComboBoxSelectRevision;
        private System.Windows.Forms.Label m_LblSelectRevision;
        private System.Windows.Forms.GroupBox m_GroupBoxRelatedFiles;
        private System.Windows.Forms.Label m_LblDownloadFiles;
        private System.Windows.Forms.Label m_LblRefreshRelatedFiles;
        private System.Windows.Forms.CheckBox m_CheckBoxRefreshRelated;
        private System.Windows.Forms.Panel m_TopPanel;
        private System.Windows.Forms.Button m_BtnDownloadAndCheckOut;
        private System.Windows.Forms.Button m_BtnCancel;
        private System.Windows.Forms.Button m_BtnDownload;
        private System.Windows.Forms.Panel m_BottomPanel;
        private System.Windows.Forms.Button m_BtnComment;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Extra height added to the two panels when the related-files group is hidden.
        /// </summary>
        private int nBuffer = 13;
        
        #region constructor
        public frmVaultGetRevision(Project prj,PnPProjectFile pfile,string sPrjPartType, string sCheckedOut)
        {
            InitializeComponent();
            
            m_pfile = pfile;
            m_plantProject = prj.OwnerPlantProject;
            this.m_sPrjPartType = sPrjPartType;

            // Captured before the combo box is bound, because a selection change can call
            // HideRelatedFilesUI and shrink the form.
            m_nDefaultHeight = this.Height;

            m_docrevs = m_plantProject.DocumentService.SelectDocumentRevisions(m_pfile,false);
            // Copies the revisions in the same order into an ArrayList used as the combo box data
            // source; each item displays its Name property.
            ArrayList revisions = new ArrayList();
            foreach (DocRevision rev in m_docrevs )
                revisions.Add(rev);

            m_ComboBoxSelectRevision.DataSource     =   revisions;
            m_ComboBoxSelectRevision.DisplayMember  =   "Name";

            Icon appIcon = Autodesk.AutoCAD.Windows.Visuals.ApplicationIcon;
            if (appIcon != null)
            {
                this.Icon = appIcon;
                // The title is set only when an application icon is available.
                this.Text = string.Format("{0} - {1}",LocalResources.IDS_VAULT_GET_REVISION_DLG_TITLE,m_pfile.Name);
            }

            // Enabled only when sCheckedOut equals "false" in any case, e.g. "False" enables it
            // while "true" or null disables it; the comment button follows the same state.
            m_BtnDownloadAndCheckOut.Enabled = (StringComparer.OrdinalIgnoreCase.Compare(sCheckedOut, "false") == 0);
            m_BtnComment.Enabled = m_BtnDownloadAndCheckOut.Enabled;
        }    
        #endregion

        #region properties
        /// <summary>
        /// Return selected file revision
        /// </summary>
        public DocRevision Revision
        {
            get
            {
                // Depends on the combo order matching m_docrevs; returns null when nothing is
                // selected (index -1) or the index is out of range.
                int index = m_ComboBoxSelectRevision.SelectedIndex;
                if (index >= 0 && index < m_docrevs.Length)
                    return m_docrevs[index];

                return null;
            }
        }

        /// <summary>
        /// Return comment.
        /// </summary>
        public string Comment
        {
            get { return m_comment;}
        }

        /// <summary>
        /// Return refresh references
        /// </summary>
        public bool RefreshRelated
        {
            get
            {
                return this.m_CheckBoxRefreshRelated.Checked;
            }
        }
        
         /// <summary>
        /// Return download and check out
        /// </summary>
        public bool DownloadAndCheckOut
        {
            get
            {
                return m_downloadAndCheckOut;
            }
        }
        #endregion

        #region event_handlers
        private void m_BtnCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult   =   DialogResult.Cancel;
            this.Close();
        }

        private void m_BtnDownload_Click(object sender, System.EventArgs e)
        {
            this.DialogResult   =   DialogResult.OK;
            this.Close();
        }

        private void m_BtnDownloadAndCheckOut_Click(object sender, System.EventArgs e)
        {
            // The flag is set before the OK result so the caller can tell this path from
            // m_BtnDownload_Click, which also returns OK.
            m_downloadAndCheckOut = true;
            this.DialogResult   =   DialogResult.OK;
            this.Close();
        }

        private void frmVaultGetRevision_Load(object sender, System.EventArgs e)
        {
            // Selects the last revision, e.g. index 2 of three, or -1 when there are none. A
            // change of index raises SelectedIndexChanged, which fills AssociatedFiles and sizes
            // the form.
            m_ComboBoxSelectRevision.SelectedIndex = m_docrevs.Length - 1;
            RefreshGroupBoxText();
        }
        
        private void HideRelatedFilesUI()
        {
            m_GroupBoxRelatedFiles.Hide();

            // Shrinks the form to the two panels plus nBuffer, e.g. panels of 40 and 45 give a
            // height of 98.
            int desiredHeight = m_TopPanel.Height + m_BottomPanel.Height + nBuffer;

            this.Size = new System.Drawing.Size(this.Width, desiredHeight);
            this.Height = desiredHeight;
            RefreshGroupBoxText();
        }
        
        private void ShowRelatedFilesUI()
        {
            m_GroupBoxRelatedFiles.Show();
           
            // Restores the height recorded in the constructor before any resize.
            this.Size = new System.Drawing.Size(this.Width, m_nDefaultHeight);
            this.Height = m_nDefaultHeight;
            RefreshGroupBoxText();
        }
        
        private void RefreshGroupBoxText()
        {
            // A part type of "PnId" in any case picks the OPC texts, and every other type picks
            // the XREF texts. Both include m_nRlatedFiles, so call this after that count changes.
            if (StringComparer.OrdinalIgnoreCase.Compare(m_sPrjPartType, "PnId") == 0)
            {
                m_LblRefreshRelatedFiles.Text = LocalResources.IDS_VAULT_GET_REVISION_DLG_REFRESH_OPC;
                m_LblDownloadFiles.Text = string.Format(LocalResources.IDS_VAULT_GET_REVISION_DLG_DOWNLOAD_OPC_FORMATSTRING,m_nRlatedFiles);
            }
            else 
            {
                m_LblRefreshRelatedFiles.Text = LocalResources.IDS_VAULT_GET_REVISION_DLG_REFRESH_XREF;
                m_LblDownloadFiles.Text = string.Format(LocalResources.IDS_VAULT_GET_REVISION_DLG_DOWNLOAD_XREF_FORMATSTRING,m_nRlatedFiles);
            }
        }

        /// <summary>
        /// Return selected sub files
        /// </summary>
        public List<ProjectFileAssociation> AssociatedFiles
        {
            get { return m_associatedFiles; }
        }

        private void m_ComboBoxSelectRevision_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // With no selection, return without touching the associated files or the layout.
            if (Revision == null)
                return;

            // Collects files for the selected revision's version; a count above zero shows the
            // related-files group, while zero hides it and shrinks the form.
            m_associatedFiles = ProjectManager.DocumentManagementUtils.CollectFilesForCheckOut(m_pfile, Revision.Version);
            m_nRlatedFiles = m_associatedFiles.Count;

            if (m_nRlatedFiles > 0)
                ShowRelatedFilesUI();
            else
                HideRelatedFilesUI();
        }

        private void m_BtnComment_Click(object sender, System.EventArgs e)
        {
            using (frmVaultCheckoutComment dlgComment = new frmVaultCheckoutComment())
            {
                dlgComment.Icon = this.Icon;
                // The comment is replaced only on OK; cancelling keeps the earlier one, and it
                // stays empty if never set.
                if ( dlgComment.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    m_comment = dlgComment.CommentNotes;
            }
        }

#endregion

        private void frmVaultGetRevision_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            HelpHookup.InvokeHelp("PlantVaultGetRevisionDialog");
        }

        #region Dispose
        // Clean up any resources being used.
        protected override void Dispose( bool disposing )
        {
            // Designer components are disposed only on an explicit Dispose, not from the
            // finalizer.
            if ( disposing )
            {
                if (components != null) 
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the controls, with Download as the accept button and Cancel as the cancel button;
        /// the handlers wired here cover the combo box, the buttons, Load and HelpRequested.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVaultGetRevision));
            this.m_ComboBoxSelectRevision = new System.Windows.Forms.ComboBox();
            this.m_LblSelectRevision = new System.Windows.Forms.Label();
            this.m_GroupBoxRelatedFiles = new System.Windows.Forms.GroupBox();
            this.m_LblDownloadFiles = new System.Windows.Forms.Label();
            this.m_LblRefreshRelatedFiles = new System.Windows.Forms.Label();
            this.m_CheckBoxRefreshRelated = new System.Windows.Forms.CheckBox();
            this.m_TopPanel = new System.Windows.Forms.Panel();
            this.m_BtnDownloadAndCheckOut = new System.Windows.Forms.Button();
            this.m_BtnCancel = new System.Windows.Forms.Button();
            this.m_BtnDownload = new System.Windows.Forms.Button();
            this.m_BottomPanel = new System.Windows.Forms.Panel();
            this.m_BtnComment = new System.Windows.Forms.Button();
            this.m_GroupBoxRelatedFiles.SuspendLayout();
            this.m_TopPanel.SuspendLayout();
            this.m_BottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ComboBoxSelectRevision
            // 
            resources.ApplyResources(this.m_ComboBoxSelectRevision, "m_ComboBoxSelectRevision");
            this.m_ComboBoxSelectRevision.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ComboBoxSelectRevision.FormattingEnabled = true;
            this.m_ComboBoxSelectRevision.Name = "m_ComboBoxSelectRevision";
            this.m_ComboBoxSelectRevision.SelectedIndexChanged += new System.EventHandler(this.m_ComboBoxSelectRevision_SelectedIndexChanged);
            // 
            // m_LblSelectRevision
            // 
            resources.ApplyResources(this.m_LblSelectRevision, "m_LblSelectRevision");
            this.m_LblSelectRevision.Name = "m_LblSelectRevision";
            // 
            // m_GroupBoxRelatedFiles
            // 
            this.m_GroupBoxRelatedFiles.Controls.Add(this.m_LblDownloadFiles);
            this.m_GroupBoxRelatedFiles.Controls.Add(this.m_LblRefreshRelatedFiles);
            this.m_GroupBoxRelatedFiles.Controls.Add(this.m_CheckBoxRefreshRelated);
            resources.ApplyResources(this.m_GroupBoxRelatedFiles, "m_GroupBoxRelatedFiles");
            this.m_GroupBoxRelatedFiles.Name = "m_GroupBoxRelatedFiles";
            this.m_GroupBoxRelatedFiles.TabStop = false;
            // 
            // m_LblDownloadFiles
            // 
            resources.ApplyResources(this.m_LblDownloadFiles, "m_LblDownloadFiles");
            this.m_LblDownloadFiles.Name = "m_LblDownloadFiles";
            // 
            // m_LblRefreshRelatedFiles
            // 
            resources.ApplyResources(this.m_LblRefreshRelatedFiles, "m_LblRefreshRelatedFiles");
            this.m_LblRefreshRelatedFiles.MaximumSize = new System.Drawing.Size(370, 50);
            this.m_LblRefreshRelatedFiles.Name = "m_LblRefreshRelatedFiles";
            // 
            // m_CheckBoxRefreshRelated
            // 
            resources.ApplyResources(this.m_CheckBoxRefreshRelated, "m_CheckBoxRefreshRelated");
            this.m_CheckBoxRefreshRelated.Name = "m_CheckBoxRefreshRelated";
            this.m_CheckBoxRefreshRelated.UseVisualStyleBackColor = true;
            // 
            // m_TopPanel
            // 
            this.m_TopPanel.Controls.Add(this.m_ComboBoxSelectRevision);
            this.m_TopPanel.Controls.Add(this.m_LblSelectRevision);
            resources.ApplyResources(this.m_TopPanel, "m_TopPanel");
            this.m_TopPanel.Name = "m_TopPanel";
            // 
            // m_BtnDownloadAndCheckOut
            // 
            resources.ApplyResources(this.m_BtnDownloadAndCheckOut, "m_BtnDownloadAndCheckOut");
            this.m_BtnDownloadAndCheckOut.Name = "m_BtnDownloadAndCheckOut";
            this.m_BtnDownloadAndCheckOut.UseVisualStyleBackColor = true;
            this.m_BtnDownloadAndCheckOut.Click += new System.EventHandler(this.m_BtnDownloadAndCheckOut_Click);
            // 
            // m_BtnCancel
            // 
            this.m_BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_BtnCancel, "m_BtnCancel");
            this.m_BtnCancel.Name = "m_BtnCancel";
            this.m_BtnCancel.UseVisualStyleBackColor = true;
            this.m_BtnCancel.Click += new System.EventHandler(this.m_BtnCancel_Click);
            // 
            // m_BtnDownload
            // 
            this.m_BtnDownload.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_BtnDownload, "m_BtnDownload");
            this.m_BtnDownload.Name = "m_BtnDownload";
            this.m_BtnDownload.UseVisualStyleBackColor = true;
            this.m_BtnDownload.Click += new System.EventHandler(this.m_BtnDownload_Click);
            // 
            // m_BottomPanel
            // 
            this.m_BottomPanel.Controls.Add(this.m_BtnComment);
            this.m_BottomPanel.Controls.Add(this.m_BtnCancel);
            this.m_BottomPanel.Controls.Add(this.m_BtnDownload);
            this.m_BottomPanel.Controls.Add(this.m_BtnDownloadAndCheckOut);
            resources.ApplyResources(this.m_BottomPanel, "m_BottomPanel");
            this.m_BottomPanel.Name = "m_BottomPanel";
            // 
            // m_BtnComment
            // 
            this.m_BtnComment.Image = global::Autodesk.ProcessPower.ProjectManagerUI.LocalResources.work_history;
            resources.ApplyResources(this.m_BtnComment, "m_BtnComment");
            this.m_BtnComment.Name = "m_BtnComment";
            this.m_BtnComment.UseVisualStyleBackColor = true;
            this.m_BtnComment.Click += new System.EventHandler(this.m_BtnComment_Click);
            // 
            // frmVaultGetRevision
            // 
            this.AcceptButton = this.m_BtnDownload;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_BtnCancel;
            this.Controls.Add(this.m_TopPanel);
            this.Controls.Add(this.m_BottomPanel);
            this.Controls.Add(this.m_GroupBoxRelatedFiles);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVaultGetRevision";
            this.Load += new System.EventHandler(this.frmVaultGetRevision_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmVaultGetRevision_HelpRequested);
            this.m_GroupBoxRelatedFiles.ResumeLayout(false);
            this.m_GroupBoxRelatedFiles.PerformLayout();
            this.m_TopPanel.ResumeLayout(false);
            this.m_TopPanel.PerformLayout();
            this.m_BottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
