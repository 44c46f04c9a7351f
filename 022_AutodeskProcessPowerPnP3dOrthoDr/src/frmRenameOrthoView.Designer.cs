namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    partial class frmRenameOrthoView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmRenameOrthoView));
            this.label1 = new System.Windows.Forms.Label();
            this.m_label_Warning = new System.Windows.Forms.Label();
            this.m_txt_ViewName = new System.Windows.Forms.TextBox();
            this.m_btn_OK = new System.Windows.Forms.Button();
            this.m_btn_Cancel = new System.Windows.Forms.Button();
            this.m_btn_Help = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_label_Warning
            // 
            resources.ApplyResources(this.m_label_Warning, "m_label_Warning");
            this.m_label_Warning.ForeColor = System.Drawing.Color.Red;
            this.m_label_Warning.Name = "m_label_Warning";
            // 
            // m_txt_ViewName
            // 
            resources.ApplyResources(this.m_txt_ViewName, "m_txt_ViewName");
            this.m_txt_ViewName.Name = "m_txt_ViewName";
            this.m_txt_ViewName.TextChanged += new System.EventHandler(this.m_txt_ViewName_TextChanged);
            // 
            // m_btn_OK
            // 
            resources.ApplyResources(this.m_btn_OK, "m_btn_OK");
            this.m_btn_OK.Name = "m_btn_OK";
            this.m_btn_OK.UseVisualStyleBackColor = true;
            this.m_btn_OK.Click += new System.EventHandler(this.m_btn_OK_Click);
            // 
            // m_btn_Cancel
            // 
            this.m_btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_btn_Cancel, "m_btn_Cancel");
            this.m_btn_Cancel.Name = "m_btn_Cancel";
            this.m_btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // m_btn_Help
            // 
            resources.ApplyResources(this.m_btn_Help, "m_btn_Help");
            this.m_btn_Help.Name = "m_btn_Help";
            this.m_btn_Help.UseVisualStyleBackColor = true;
            this.m_btn_Help.Click += new System.EventHandler(this.m_btn_Help_Click);
            // 
            // frmRenameOrthoView
            // 
            this.AcceptButton = this.m_btn_OK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btn_Cancel;
            this.Controls.Add(this.m_btn_Help);
            this.Controls.Add(this.m_btn_Cancel);
            this.Controls.Add(this.m_btn_OK);
            this.Controls.Add(this.m_txt_ViewName);
            this.Controls.Add(this.m_label_Warning);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRenameOrthoView";
            this.Load += new System.EventHandler(this.frmRenameOrthoView_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmRenameOrthoView_KeyUp);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label m_label_Warning;
        private System.Windows.Forms.TextBox m_txt_ViewName;
        private System.Windows.Forms.Button m_btn_OK;
        private System.Windows.Forms.Button m_btn_Cancel;
        private System.Windows.Forms.Button m_btn_Help;
    }
}
