/*
 * Shows a modal options dialog for vault synchronization and visualization settings, preloaded
 * from the values held by Commands. The sync radio buttons set a notification mode. That mode
 * decides whether the interval combo box is enabled and which of two stored intervals it edits.
 * IntervalToIndex and IndexToInterval translate between combo positions and millisecond intervals.
 * The dialog writes nothing back itself; after it closes, the caller reads its properties.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class frmVaultOptions : Form
    {
        /// <summary>
        /// These are bit flags tested with &amp;, so a stored mode with both bits set is treated as
        /// project mode.
        /// </summary>
        const int NotifyNone = 0;
        const int NotifyOpenProject = 1;
        const int NotifyOpenDocument = 2;

        #region Constructor
        public frmVaultOptions()
        {
            InitializeComponent();
            
            InitializeSynchronizeGroup();
            InitializeVizGroup();
        }
        #endregion
        #region Utility Funcs
        /// <summary>
        /// Reads the mode and both intervals from Commands and checks the matching radio: project
        /// first, then document, otherwise none.
        /// </summary>
        void InitializeSynchronizeGroup()
        {
            //
            // Notification mode.
            //
            m_notify_mode = Commands.VaultNotificationMode;

            //
            // Interval.
            //
            m_wsSyncInterval = Commands.VaultProjectSyncCheckInterval;
            m_xrefSyncInterval = Commands.VaultXRefSyncCheckInterval;

            // Checked is set before the CheckedChanged handlers are attached below, so this
            // start-up state does not run m_radio_CheckedChanged and rewrite m_notify_mode.
            if ((m_notify_mode & NotifyOpenProject) != 0)
                m_radioWorkspace.Checked = true;    
            else if ((m_notify_mode & NotifyOpenDocument) != 0)
                m_radioXref.Checked = true;
            else 
                m_radioNoSync.Checked = true;

            PopulateIntervalCombo();

            //
            //add events.
            //
            m_radioNoSync.CheckedChanged += new EventHandler(this.m_radio_CheckedChanged);
            this.m_radioXref.CheckedChanged += new System.EventHandler(this.m_radio_CheckedChanged);
            this.m_radioWorkspace.CheckedChanged += new System.EventHandler(this.m_radio_CheckedChanged);

            // Attached before InitializeVizGroup sets Checked, so that assignment can also run
            // this handler and update comboViz.
            this.chkboxVisualAttachment.CheckedChanged += new System.EventHandler(this.chkboxVisualAttachment_CheckedChanged);
        }
        
        void PopulateIntervalCombo()
        {
            // Detached while the items are cleared and refilled, so the index changes this causes
            // do not write intervals back; otherwise Clear would drop the index to -1 and store 0.
            this.m_cmbCheckInterval.SelectedIndexChanged -= 
                    new EventHandler(this.m_cmbCheckInterval_SelectedIndexChanged);

            this.m_cmbCheckInterval.Items.Clear();
            
            // Radio buttons are Enabled, Worksapce and Xref.
            //
            if ((m_notify_mode & (NotifyOpenProject
                                 | NotifyOpenDocument)) != 0)
            {
                m_cmbCheckInterval.Enabled = true;

                // Five timed entries follow s_intervals order, then one open-only entry at index
                // 5, which is where IntervalToIndex puts an interval of 0 or less.
                m_cmbCheckInterval.Items.Add(LocalResources.IDS_VAULT_30SECS);
                m_cmbCheckInterval.Items.Add(LocalResources.IDS_VAULT_MINUTE);
                m_cmbCheckInterval.Items.Add(LocalResources.IDS_VAULT_5MINUTES);
                m_cmbCheckInterval.Items.Add(LocalResources.IDS_VAULT_10MINUTES);
                m_cmbCheckInterval.Items.Add(LocalResources.IDS_VAULT_30MINUTES);

                if ((m_notify_mode & NotifyOpenProject) != 0)
                {
                     m_cmbCheckInterval.Items.Add(LocalResources.IDS_VAULT_ONLY_PROJECT_OPEN);
                     // Each mode shows and edits its own interval, and the other keeps its stored
                     // value.
                     m_cmbCheckInterval.SelectedIndex = this.IntervalToIndex(m_wsSyncInterval);
                }
                else if ((m_notify_mode & NotifyOpenDocument) != 0)
                {
                    m_cmbCheckInterval.Items.Add(LocalResources.IDS_VAULT_ONLY_DWG_ACTIVATES);
                    m_cmbCheckInterval.SelectedIndex = this.IntervalToIndex(m_xrefSyncInterval);
                }
            }
            else
                m_cmbCheckInterval.Enabled = false;

            this.m_cmbCheckInterval.SelectedIndexChanged += 
                    new EventHandler(this.m_cmbCheckInterval_SelectedIndexChanged);
        }

        void InitializeVizGroup()
        {
            chkboxVisualAttachment.Checked = Commands.VaultVizCreate;
            chkboxApplyToAllFiles.Checked = Commands.VaultVizApplyAll;
            // Must be 0 to 3, matching the four items the designer adds to comboViz.
            comboViz.SelectedIndex = Commands.VaultVizContent;

           comboViz.Enabled = chkboxVisualAttachment.Checked;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read by the caller after the dialog closes; both intervals are returned whatever the
        /// mode.
        /// </summary>
        public int NotificationMode { get { return m_notify_mode; } }
        public long ProjectSyncCheckInterval { get { return m_wsSyncInterval; } }
        public long XrefSyncCheckInterval { get { return m_xrefSyncInterval; } }

        public bool CreateVizualization { get { return chkboxVisualAttachment.Checked; } }
        public bool ApplyToAllFiles { get { return chkboxApplyToAllFiles.Checked; } }
        /// <summary>
        /// This is a position in comboViz, on the same scale as the index read from
        /// Commands.VaultVizContent.
        /// </summary>
        public int VizualizationContent { get { return comboViz.SelectedIndex; } }
        #endregion
        #region Event Handlers
        void m_radio_CheckedChanged(object sender, EventArgs e)
        {
            // Each radio raises this when it gains or loses its check, so one click can run it
            // twice. Because it reads whichever radio is checked, each run gives the same result.
            // It also replaces any combined flags with a single mode.
            if (m_radioWorkspace.Checked)
                m_notify_mode = NotifyOpenProject;
            else if (m_radioXref.Checked)
                m_notify_mode = NotifyOpenDocument;
            else if (m_radioNoSync.Checked)
                m_notify_mode = NotifyNone;

            // Rebuilds the interval list for the new mode.
            this.PopulateIntervalCombo();
        }
        
        void m_cmbCheckInterval_SelectedIndexChanged(object sender, EventArgs e)
        {
            long interval;
            // Index 2 stores 300000 ms, while index 5, the open-only entry, stores 0.
            interval = this.IndexToInterval(m_cmbCheckInterval.SelectedIndex);

            // With no sync mode, nothing is stored.
            if ((m_notify_mode & NotifyOpenProject) != 0)
                m_wsSyncInterval = interval;
            else if ((m_notify_mode & NotifyOpenDocument) != 0)
                m_xrefSyncInterval = interval;
        }

        void chkboxVisualAttachment_CheckedChanged(object sender, EventArgs e)
        {
            comboViz.Enabled = chkboxVisualAttachment.Checked;
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelp("PlantVaultOptionsDialog");
        }

       
   #endregion
        int m_notify_mode;
        long m_wsSyncInterval;
        long m_xrefSyncInterval;

       /// <summary>
       /// Intervals in milliseconds, in the order of the five timed combo entries: 30 seconds, then
       /// 1, 5, 10 and 30 minutes.
       /// </summary>
       static long[] s_intervals 
            = { 30 * 1000, 1 * 60 * 1000, 5 * 60 * 1000, 10 * 60 * 1000, 30*60*1000 };
       int IntervalToIndex(long interval)
       {
            // Zero or below selects the open-only entry after the five timed ones.
            if (interval <= 0)
                return s_intervals.Length ;

            for (int idx = 0; idx < s_intervals.Length; idx++)
            {
                // Rounds up to the first listed interval that is not smaller, e.g. 120000 ms gives
                // index 2 (5 minutes), and anything above 30 minutes gives index 4.
                if (interval <= s_intervals[idx])
                    return idx;
            }
            return s_intervals.Length - 1;
       }

       long IndexToInterval(int index)
       {
            // Out-of-range indexes, including -1 and the open-only entry at 5, give 0, the reverse
            // of IntervalToIndex for 0 or less.
            if (index < 0 || index >= s_intervals.Length)
                return 0;
           
            return  s_intervals[index];
       }

        #region Dispose
        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupSynchronize;
        private System.Windows.Forms.ComboBox m_cmbCheckInterval;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton m_radioNoSync;
        private System.Windows.Forms.RadioButton m_radioXref;
        private System.Windows.Forms.RadioButton m_radioWorkspace;
        private System.Windows.Forms.Button m_btnOK;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.Button m_btnHelp;
        private System.Windows.Forms.CheckBox chkboxApplyToAllFiles;
        private System.Windows.Forms.ComboBox comboViz;
        private System.Windows.Forms.CheckBox chkboxVisualAttachment;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;

        /// <summary>
        /// Builds the controls. OK and Cancel close the dialog through their DialogResult with no
        /// handlers. The radio and visualization checkbox handlers are attached in
        /// InitializeSynchronizeGroup instead of here.
        /// </summary>
        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVaultOptions));
            this.groupSynchronize = new System.Windows.Forms.GroupBox();
            this.m_cmbCheckInterval = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_radioNoSync = new System.Windows.Forms.RadioButton();
            this.m_radioXref = new System.Windows.Forms.RadioButton();
            this.m_radioWorkspace = new System.Windows.Forms.RadioButton();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnHelp = new System.Windows.Forms.Button();
            this.chkboxApplyToAllFiles = new System.Windows.Forms.CheckBox();
            this.comboViz = new System.Windows.Forms.ComboBox();
            this.chkboxVisualAttachment = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupSynchronize.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupSynchronize
            // 
            this.groupSynchronize.Controls.Add(this.m_cmbCheckInterval);
            this.groupSynchronize.Controls.Add(this.label1);
            this.groupSynchronize.Controls.Add(this.m_radioNoSync);
            this.groupSynchronize.Controls.Add(this.m_radioXref);
            this.groupSynchronize.Controls.Add(this.m_radioWorkspace);
            resources.ApplyResources(this.groupSynchronize, "groupSynchronize");
            this.groupSynchronize.Name = "groupSynchronize";
            this.groupSynchronize.TabStop = false;
            // 
            // m_cmbCheckInterval
            // 
            this.m_cmbCheckInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbCheckInterval.FormattingEnabled = true;
            resources.ApplyResources(this.m_cmbCheckInterval, "m_cmbCheckInterval");
            this.m_cmbCheckInterval.Name = "m_cmbCheckInterval";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_radioNoSync
            // 
            resources.ApplyResources(this.m_radioNoSync, "m_radioNoSync");
            this.m_radioNoSync.Name = "m_radioNoSync";
            this.m_radioNoSync.TabStop = true;
            this.m_radioNoSync.UseVisualStyleBackColor = true;
            // 
            // m_radioXref
            // 
            resources.ApplyResources(this.m_radioXref, "m_radioXref");
            this.m_radioXref.Name = "m_radioXref";
            this.m_radioXref.TabStop = true;
            this.m_radioXref.UseVisualStyleBackColor = true;
            // 
            // m_radioWorkspace
            // 
            resources.ApplyResources(this.m_radioWorkspace, "m_radioWorkspace");
            this.m_radioWorkspace.Name = "m_radioWorkspace";
            this.m_radioWorkspace.TabStop = true;
            this.m_radioWorkspace.UseVisualStyleBackColor = true;
            // 
            // m_btnOK
            // 
            this.m_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_btnOK, "m_btnOK");
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.UseVisualStyleBackColor = true;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnHelp
            // 
            resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
            this.m_btnHelp.Name = "m_btnHelp";
            this.m_btnHelp.UseVisualStyleBackColor = true;
            this.m_btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // chkboxApplyToAllFiles
            // 
            resources.ApplyResources(this.chkboxApplyToAllFiles, "chkboxApplyToAllFiles");
            this.chkboxApplyToAllFiles.Name = "chkboxApplyToAllFiles";
            this.chkboxApplyToAllFiles.UseVisualStyleBackColor = true;
            // 
            // comboViz
            // 
            resources.ApplyResources(this.comboViz, "comboViz");
            this.comboViz.DisplayMember = "No visualization";
            this.comboViz.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboViz.DropDownWidth = 180;
            this.comboViz.Items.AddRange(new object[] {
            resources.GetString("comboViz.Items"),
            resources.GetString("comboViz.Items1"),
            resources.GetString("comboViz.Items2"),
            resources.GetString("comboViz.Items3")});
            this.comboViz.Name = "comboViz";
            // 
            // chkboxVisualAttachment
            // 
            resources.ApplyResources(this.chkboxVisualAttachment, "chkboxVisualAttachment");
            this.chkboxVisualAttachment.Checked = true;
            this.chkboxVisualAttachment.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkboxVisualAttachment.Name = "chkboxVisualAttachment";
            this.chkboxVisualAttachment.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkboxApplyToAllFiles);
            this.groupBox1.Controls.Add(this.comboViz);
            this.groupBox1.Controls.Add(this.chkboxVisualAttachment);
            this.groupBox1.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // frmVaultOptions
            // 
            this.AcceptButton = this.m_btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_btnHelp);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.groupSynchronize);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVaultOptions";
            this.ShowInTaskbar = false;
            this.groupSynchronize.ResumeLayout(false);
            this.groupSynchronize.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
