/*
 * Lets the user pick one of the next revision numbers for a project file and add comments. The
 * constructor resolves the owning PlantProject, shows the current revision with the scheme name,
 * and asks the project's DocumentService for the next numbers. It appends those numbers to three
 * radio buttons whose Tag holds the matching array index. Checking a radio button records it and
 * enables OK, and after the dialog closes the caller reads RevisionScheme, Number and Notes. OK is
 * turned into Cancel when no scheme or number is available, and Notes supplies a default comment
 * when the text box is empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.ProcessPower.PnPProject;
using Autodesk.ProcessPower.PnPProjectManager;
using Autodesk.ProcessPower.AutoCADSupport.VComponents;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectDataLink;
using Autodesk.ProcessPower.PnPProjectManagerUI.Properties;
using Autodesk.ProcessPower.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class frmVaultRevise : Form
    {
        /// <summary>
        /// Resolved from the file's owning project and used to reach DocumentService.
        /// </summary>
        private PlantProject m_plantProject;
        private PnPProjectFile m_pfile;
        private DocRevDef m_revdef;
        private string CUR_REV = LocalResources.IDS_VAULT_REVISE_DLG_CURRENT_REV;        
        string sCurRevName = String.Empty;
        // List of serial numbers. There will be three serial numbers, one each for primary, secondary and teritiary
        private string[] m_numbers;
        private System.ComponentModel.IContainer components;
        private Button m_BtnOK;
        private Button m_BtnCancel;
        private Label m_LblCurrentRevision;
        private GroupBox m_GroupBoxSelectRevision;
        private RadioButton m_RadioBtnTeritiary;
        private RadioButton m_RadioBtnSecondary;
        private RadioButton m_RadioBtnPrimary;
        private Label m_LblEnterComments;
        private TextBox m_TxtBoxComments;
        private Button m_BtnHelp;
        #region Constructor

        /// <summary>
        /// pfile.OwnerProject must be a ProjectManager.Project and revdef must be non-null, because
        /// both are dereferenced without checks.
        /// </summary>
        public frmVaultRevise(PnPProjectFile pfile, DocRevDef revdef, string sRevisionName)
        {
            InitializeComponent();
            Autodesk.ProcessPower.ProjectManager.Project prj = pfile.OwnerProject as Autodesk.ProcessPower.ProjectManager.Project;
            m_plantProject = prj.OwnerPlantProject;            
            m_pfile = pfile;
            m_revdef = revdef;
            sCurRevName = sRevisionName;
            Icon icon = Autodesk.AutoCAD.Windows.Visuals.ApplicationIcon; // Returns the icon of Autodesk.AutoCAD
            // The title is set only inside this branch, so without an application icon the title
            // from resources stays.
            if (icon != null)
            {
                this.Icon = icon;
                this.Text = String.Format("{0} - {1}", LocalResources.IDS_VAULT_REVISE_DLG_TITLE, m_pfile.Name);
                               
            }

            // The scheme appears by Name, or by Description when Name is null or empty.
            m_LblCurrentRevision.Text = String.Format("{0}{1} ({2})", CUR_REV, sCurRevName,(!string.IsNullOrEmpty(m_revdef.Name)? m_revdef.Name: m_revdef.Description));

            // Set the tags for the radio buttons to be the indexes for each of the elements in the m_numbers array property.
            // This is used to find the corresponding serial number for the control user selected
            m_RadioBtnPrimary.Tag = 0;
            m_RadioBtnSecondary.Tag = 0;
            m_RadioBtnTeritiary.Tag = 0;
            m_RadioBtnPrimary.Tag = 0;
            // Primary, secondary and tertiary map to indexes 0, 1 and 2 of m_numbers, and Number
            // reads the Tag back as int?.
            m_RadioBtnSecondary.Tag = 1;
            m_RadioBtnTeritiary.Tag = 2;

            // Use teh Document service to extract the next 3 serial numbers
            m_numbers = m_plantProject.DocumentService.GetNextFileRevisionNumber(pfile, revdef);
            // The captions receive the numbers only when at least three are returned.
            if (m_numbers.Length >= 3)
            {
                m_RadioBtnPrimary.Text += String.Format(" ({0})", m_numbers[0]);
                m_RadioBtnSecondary.Text += String.Format(" ({0})", m_numbers[1]);
                m_RadioBtnTeritiary.Text += String.Format(" ({0})", m_numbers[2]);
            }
                        
            // m_RadioBtn_CheckedChanged enables this button once a radio button is checked.
            m_BtnOK.Enabled = false;// Disable the OK button. This will be enabled when the user selects one of the radio buttons            
        }

        #endregion Constructor
        #region Public properties

        public DocRevDef RevisionScheme
        {
            get
            {
                if (m_revdef != null) return m_revdef;
                return null;
            }
        }

        /// <summary>
        /// Uses the checked button's Tag as an index; for example, Secondary returns m_numbers[1].
        /// Returns an empty string when nothing has been selected.
        /// </summary>
        public string Number
        {
            get
            {
                if (m_SelectedRadioBtn != null)
                {
                    int? index = m_SelectedRadioBtn.Tag as int?;
                    if (index != null) return m_numbers[(int)index];
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// When the comments are empty and the vault login is active, this writes a default comment
        /// into the text box, built from the connection string's Server and UserId and the current
        /// time, so later reads return that same text. Otherwise the text is returned as it is,
        /// possibly empty.
        /// </summary>
        public string Notes
        {
            get
            {
                if (String.IsNullOrEmpty(m_TxtBoxComments.Text))
                {
                    DocLogIn login = null;
                    string user = String.Empty;
                    string server = String.Empty;
                    if (Commands.VaultLogIn != null && Commands.VaultLogIn.LoggedIn)
                    {
                        login = Commands.VaultLogIn;
                        var builder = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = login.ConnectionString };
                        server = (string)builder["Server"];
                        user = (string)builder["UserId"];
                        m_TxtBoxComments.Text = String.Format(LocalResources.IDS_VAULT_REVISE_DLG_DEFAULT_COMMENTS_FORMATSTRING, user, server, DateTime.Now);
                    }
                    return  m_TxtBoxComments.Text;
                }
                return m_TxtBoxComments.Text;
            }
        }
        #endregion Public properties

        private void m_BtnHelp_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelp("PlantVaultReviseDialog");
        }
        
        /// <summary>
        /// OK is set first and then downgraded to Cancel when the scheme is null or no number is
        /// selected, so OK reaches the caller only with both present.
        /// </summary>
        private void m_BtnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            if (RevisionScheme == null || String.IsNullOrEmpty(this.Number))
            {
                this.DialogResult = DialogResult.Cancel;
            }
            this.Close();
        }

        private void m_BtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        private RadioButton m_SelectedRadioBtn;
        /// <summary>
        /// Shared by all three radio buttons; CheckedChanged fires for the button losing the check
        /// as well as the one gaining it, so only the checked one is recorded.
        /// </summary>
        private void m_RadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton btn = sender as RadioButton;
            if (btn == null)
            {
                MessageBox.Show("Sender is not a RadioButton");
                return;
            }
            if (btn.Checked)
            {
                m_SelectedRadioBtn = btn;
                this.m_BtnOK.Enabled = true;
            }
        }

        /// <summary>
        /// F1 opens the same help topic as the Help button.
        /// </summary>
        private void frmVaultRevise_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            HelpHookup.InvokeHelp("PlantVaultReviseDialog");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All three radio buttons are wired to one CheckedChanged handler, and the OK, Cancel and
        /// Help clicks are wired here; layout and captions come from resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVaultRevise));
            this.m_BtnOK = new System.Windows.Forms.Button();
            this.m_BtnCancel = new System.Windows.Forms.Button();
            this.m_LblCurrentRevision = new System.Windows.Forms.Label();
            this.m_GroupBoxSelectRevision = new System.Windows.Forms.GroupBox();
            this.m_RadioBtnTeritiary = new System.Windows.Forms.RadioButton();
            this.m_RadioBtnSecondary = new System.Windows.Forms.RadioButton();
            this.m_RadioBtnPrimary = new System.Windows.Forms.RadioButton();
            this.m_LblEnterComments = new System.Windows.Forms.Label();
            this.m_TxtBoxComments = new System.Windows.Forms.TextBox();
            this.m_BtnHelp = new System.Windows.Forms.Button();
            this.m_GroupBoxSelectRevision.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_BtnOK
            // 
            this.m_BtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_BtnOK, "m_BtnOK");
            this.m_BtnOK.Name = "m_BtnOK";
            this.m_BtnOK.UseVisualStyleBackColor = true;
            this.m_BtnOK.Click += new System.EventHandler(this.m_BtnOK_Click);
            // 
            // m_BtnCancel
            // 
            this.m_BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_BtnCancel, "m_BtnCancel");
            this.m_BtnCancel.Name = "m_BtnCancel";
            this.m_BtnCancel.UseVisualStyleBackColor = true;
            this.m_BtnCancel.Click += new System.EventHandler(this.m_BtnCancel_Click);
            // 
            // m_LblCurrentRevision
            // 
            resources.ApplyResources(this.m_LblCurrentRevision, "m_LblCurrentRevision");
            this.m_LblCurrentRevision.Name = "m_LblCurrentRevision";
            // 
            // m_GroupBoxSelectRevision
            // 
            this.m_GroupBoxSelectRevision.Controls.Add(this.m_RadioBtnTeritiary);
            this.m_GroupBoxSelectRevision.Controls.Add(this.m_RadioBtnSecondary);
            this.m_GroupBoxSelectRevision.Controls.Add(this.m_RadioBtnPrimary);
            resources.ApplyResources(this.m_GroupBoxSelectRevision, "m_GroupBoxSelectRevision");
            this.m_GroupBoxSelectRevision.Name = "m_GroupBoxSelectRevision";
            this.m_GroupBoxSelectRevision.TabStop = false;
            // 
            // m_RadioBtnTeritiary
            // 
            resources.ApplyResources(this.m_RadioBtnTeritiary, "m_RadioBtnTeritiary");
            this.m_RadioBtnTeritiary.Name = "m_RadioBtnTeritiary";
            this.m_RadioBtnTeritiary.TabStop = true;
            this.m_RadioBtnTeritiary.UseVisualStyleBackColor = true;
            this.m_RadioBtnTeritiary.CheckedChanged += new System.EventHandler(this.m_RadioBtn_CheckedChanged);
            // 
            // m_RadioBtnSecondary
            // 
            resources.ApplyResources(this.m_RadioBtnSecondary, "m_RadioBtnSecondary");
            this.m_RadioBtnSecondary.Name = "m_RadioBtnSecondary";
            this.m_RadioBtnSecondary.TabStop = true;
            this.m_RadioBtnSecondary.UseVisualStyleBackColor = true;
            this.m_RadioBtnSecondary.CheckedChanged += new System.EventHandler(this.m_RadioBtn_CheckedChanged);
            // 
            // m_RadioBtnPrimary
            // 
            resources.ApplyResources(this.m_RadioBtnPrimary, "m_RadioBtnPrimary");
            this.m_RadioBtnPrimary.Name = "m_RadioBtnPrimary";
            this.m_RadioBtnPrimary.TabStop = true;
            this.m_RadioBtnPrimary.UseVisualStyleBackColor = true;
            this.m_RadioBtnPrimary.CheckedChanged += new System.EventHandler(this.m_RadioBtn_CheckedChanged);
            // 
            // m_LblEnterComments
            // 
            resources.ApplyResources(this.m_LblEnterComments, "m_LblEnterComments");
            this.m_LblEnterComments.Name = "m_LblEnterComments";
            // 
            // m_TxtBoxComments
            // 
            resources.ApplyResources(this.m_TxtBoxComments, "m_TxtBoxComments");
            this.m_TxtBoxComments.Name = "m_TxtBoxComments";
            // 
            // m_BtnHelp
            // 
            resources.ApplyResources(this.m_BtnHelp, "m_BtnHelp");
            this.m_BtnHelp.Name = "m_BtnHelp";
            this.m_BtnHelp.UseVisualStyleBackColor = true;
            this.m_BtnHelp.Click += new System.EventHandler(this.m_BtnHelp_Click);
            // 
            // frmVaultRevise
            // 
            this.AcceptButton = this.m_BtnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_BtnCancel;
            this.Controls.Add(this.m_BtnHelp);
            this.Controls.Add(this.m_TxtBoxComments);
            this.Controls.Add(this.m_LblEnterComments);
            this.Controls.Add(this.m_GroupBoxSelectRevision);
            this.Controls.Add(this.m_LblCurrentRevision);
            this.Controls.Add(this.m_BtnCancel);
            this.Controls.Add(this.m_BtnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVaultRevise";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmVaultRevise_HelpRequested);
            this.m_GroupBoxSelectRevision.ResumeLayout(false);
            this.m_GroupBoxSelectRevision.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
