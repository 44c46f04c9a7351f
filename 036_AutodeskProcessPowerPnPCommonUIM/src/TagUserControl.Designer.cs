namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public partial class TagUserControl : System.Windows.Forms.UserControl
    {
        public enum ClickType { None, AutoGenertate, GenerateNextNumber, AcquisitionProperty };

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox m_tbTagName;
        private System.Windows.Forms.Button m_btnControl;
        private System.Windows.Forms.TextBox m_tbTagValue;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ContextMenuStrip m_cmAcquiredMenu;
        private System.Windows.Forms.ToolStripMenuItem m_tsmiAcquiring;
        private System.Windows.Forms.ToolStripMenuItem m_tsmiLocal;
        private System.Windows.Forms.TextBox m_tbTagValueMirror;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TagUserControl));
            this.m_tbTagName = new System.Windows.Forms.TextBox();
            this.m_btnControl = new System.Windows.Forms.Button();
            this.m_tbTagValue = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_tbTagValueMirror = new System.Windows.Forms.TextBox();
            this.m_cmAcquiredMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_tsmiAcquiring = new System.Windows.Forms.ToolStripMenuItem();
            this.m_tsmiLocal = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.m_cmAcquiredMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tbTagName
            // 
            this.m_tbTagName.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.m_tbTagName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.m_tbTagName, "m_tbTagName");
            this.m_tbTagName.Name = "m_tbTagName";
            this.m_tbTagName.ReadOnly = true;
            this.m_tbTagName.TabStop = false;
            // 
            // m_btnControl
            // 
            resources.ApplyResources(this.m_btnControl, "m_btnControl");
            this.m_btnControl.BackColor = System.Drawing.SystemColors.Control;
            this.m_btnControl.BackgroundImage = global::Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.BrowseTag;
            this.m_btnControl.Name = "m_btnControl";
            this.m_btnControl.UseVisualStyleBackColor = false;
            this.m_btnControl.Click += new System.EventHandler(this.m_btnControl_Click);
            this.m_btnControl.Leave += new System.EventHandler(this.m_btnControl_Leave);
            // 
            // m_tbTagValue
            // 
            resources.ApplyResources(this.m_tbTagValue, "m_tbTagValue");
            this.m_tbTagValue.BackColor = System.Drawing.SystemColors.Window;
            this.m_tbTagValue.CausesValidation = false;
            this.m_tbTagValue.Name = "m_tbTagValue";
            this.m_tbTagValue.TextChanged += new System.EventHandler(this.m_tbTagValue_TextChanged);
            this.m_tbTagValue.Enter += new System.EventHandler(this.m_tbTagValue_Enter);
            this.m_tbTagValue.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_tbTagValue_KeyDown);
            this.m_tbTagValue.Leave += new System.EventHandler(this.m_tbTagValue_Leave);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.m_btnControl);
            this.panel1.Controls.Add(this.m_tbTagName);
            this.panel1.Controls.Add(this.m_tbTagValue);
            this.panel1.Controls.Add(this.m_tbTagValueMirror);
            this.panel1.Name = "panel1";
            // 
            // m_tbTagValueMirror
            // 
            resources.ApplyResources(this.m_tbTagValueMirror, "m_tbTagValueMirror");
            this.m_tbTagValueMirror.BackColor = System.Drawing.SystemColors.Window;
            this.m_tbTagValueMirror.CausesValidation = false;
            this.m_tbTagValueMirror.Name = "m_tbTagValueMirror";
            this.m_tbTagValueMirror.ReadOnly = true;
            this.m_tbTagValueMirror.TabStop = false;
            this.m_tbTagValueMirror.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_tbTagValueMirror_MouseClick);
            this.m_tbTagValueMirror.Enter += new System.EventHandler(this.m_tbTagValueMirror_Enter);
            // 
            // m_cmAcquiredMenu
            // 
            this.m_cmAcquiredMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_tsmiAcquiring,
            this.m_tsmiLocal});
            this.m_cmAcquiredMenu.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.m_cmAcquiredMenu.Name = "m_cmAcquiredMenu";
            this.m_cmAcquiredMenu.ShowCheckMargin = true;
            resources.ApplyResources(this.m_cmAcquiredMenu, "m_cmAcquiredMenu");
            // 
            // m_tsmiAcquiring
            // 
            this.m_tsmiAcquiring.Checked = true;
            this.m_tsmiAcquiring.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_tsmiAcquiring.Image = global::Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.AcquiringMode_Icon;
            this.m_tsmiAcquiring.Name = "m_tsmiAcquiring";
            resources.ApplyResources(this.m_tsmiAcquiring, "m_tsmiAcquiring");
            this.m_tsmiAcquiring.Click += new System.EventHandler(this.m_tsmiAcquiring_Click);
            // 
            // m_tsmiLocal
            // 
            this.m_tsmiLocal.Checked = true;
            this.m_tsmiLocal.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_tsmiLocal.Image = global::Autodesk.ProcessPower.PnPCommonUIMgdCs.Properties.Resources.LocalMode_Icon;
            this.m_tsmiLocal.Name = "m_tsmiLocal";
            resources.ApplyResources(this.m_tsmiLocal, "m_tsmiLocal");
            this.m_tsmiLocal.Click += new System.EventHandler(this.m_tsmiLocal_Click);
            // 
            // TagUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "TagUserControl";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.m_cmAcquiredMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
