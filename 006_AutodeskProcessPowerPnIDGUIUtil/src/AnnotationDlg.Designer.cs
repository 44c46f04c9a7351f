namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    partial class AnnotationDlg
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnnotationDlg));
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_panelPreview = new System.Windows.Forms.Panel();
            this.m_previewLabel = new System.Windows.Forms.Label();
            this.m_labelStyleName = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.m_tempLabel = new System.Windows.Forms.Label();
            this.m_checkPreview = new System.Windows.Forms.CheckBox();
            this.m_btnHelp = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_EditPanel = new System.Windows.Forms.Panel();
            this.m_tableLayoutPanel.SuspendLayout();
            this.m_panelPreview.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            resources.ApplyResources(this.m_tableLayoutPanel, "m_tableLayoutPanel");
            this.m_tableLayoutPanel.Controls.Add(this.m_panelPreview, 0, 0);
            this.m_tableLayoutPanel.Controls.Add(this.panel2, 1, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_EditPanel, 1, 0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            // 
            // m_panelPreview
            // 
            this.m_panelPreview.BackColor = System.Drawing.SystemColors.Control;
            this.m_panelPreview.Controls.Add(this.m_previewLabel);
            this.m_panelPreview.Controls.Add(this.m_labelStyleName);
            resources.ApplyResources(this.m_panelPreview, "m_panelPreview");
            this.m_panelPreview.Name = "m_panelPreview";
            this.m_tableLayoutPanel.SetRowSpan(this.m_panelPreview, 2);
            // 
            // m_previewLabel
            // 
            resources.ApplyResources(this.m_previewLabel, "m_previewLabel");
            this.m_previewLabel.Name = "m_previewLabel";
            // 
            // m_labelStyleName
            // 
            resources.ApplyResources(this.m_labelStyleName, "m_labelStyleName");
            this.m_labelStyleName.MaximumSize = new System.Drawing.Size(215, 0);
            this.m_labelStyleName.Name = "m_labelStyleName";
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.SystemColors.Control;
            this.panel2.Controls.Add(this.m_tempLabel);
            this.panel2.Controls.Add(this.m_checkPreview);
            this.panel2.Controls.Add(this.m_btnHelp);
            this.panel2.Controls.Add(this.m_btnCancel);
            this.panel2.Controls.Add(this.m_btnOK);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // m_tempLabel
            // 
            resources.ApplyResources(this.m_tempLabel, "m_tempLabel");
            this.m_tempLabel.Name = "m_tempLabel";
            // 
            // m_checkPreview
            // 
            resources.ApplyResources(this.m_checkPreview, "m_checkPreview");
            this.m_checkPreview.Checked = true;
            this.m_checkPreview.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_checkPreview.Name = "m_checkPreview";
            this.m_checkPreview.UseVisualStyleBackColor = true;
            this.m_checkPreview.CheckedChanged += new System.EventHandler(this.m_checkPreview_CheckedChanged);
            // 
            // m_btnHelp
            // 
            resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
            this.m_btnHelp.Name = "m_btnHelp";
            this.m_btnHelp.UseVisualStyleBackColor = true;
            this.m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Text = global::Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_BTNCANCEL;
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_btnOK
            // 
            resources.ApplyResources(this.m_btnOK, "m_btnOK");
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Text = global::Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_BTNOK;
            this.m_btnOK.UseVisualStyleBackColor = true;
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_EditPanel
            // 
            resources.ApplyResources(this.m_EditPanel, "m_EditPanel");
            this.m_EditPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_EditPanel.Name = "m_EditPanel";
            // 
            // AnnotationDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AnnotationDlg";
            this.ShowInTaskbar = false;
            this.ResizeBegin += new System.EventHandler(this.AnnotationDlg_ResizeBegin);
            this.Shown += new System.EventHandler(this.AnnotationDlg_Shown);
            this.Resize += new System.EventHandler(this.AnnotationDlg_Resize);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.AnnotationDlg_HelpRequested);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AnnotationDlg_KeyDown);
            this.ResizeEnd += new System.EventHandler(this.AnnotationDlg_ResizeEnd);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_panelPreview.ResumeLayout(false);
            this.m_panelPreview.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
