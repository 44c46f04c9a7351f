namespace Autodesk.ProcessPower.DataGrid
{
    partial class DataGridInfoDialog
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox m_iconPicture;
        private System.Windows.Forms.LinkLabel m_helperLinkLabel;
        private System.Windows.Forms.CheckBox m_notShowAgainChkBox;
        private System.Windows.Forms.Button m_OKButton;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataGridInfoDialog));
            this.m_iconPicture = new System.Windows.Forms.PictureBox();
            this.m_helperLinkLabel = new System.Windows.Forms.LinkLabel();
            this.m_notShowAgainChkBox = new System.Windows.Forms.CheckBox();
            this.m_OKButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_iconPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // m_iconPicture
            // 
            resources.ApplyResources(this.m_iconPicture, "m_iconPicture");
            this.m_iconPicture.Name = "m_iconPicture";
            this.m_iconPicture.TabStop = false;
            // 
            // m_helperLinkLabel
            // 
            resources.ApplyResources(this.m_helperLinkLabel, "m_helperLinkLabel");
            this.m_helperLinkLabel.Name = "m_helperLinkLabel";
            this.m_helperLinkLabel.TabStop = true;
            this.m_helperLinkLabel.UseCompatibleTextRendering = true;
            this.m_helperLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_importLinkLabel_LinkClicked);
            // 
            // m_notShowAgainChkBox
            // 
            resources.ApplyResources(this.m_notShowAgainChkBox, "m_notShowAgainChkBox");
            this.m_notShowAgainChkBox.Name = "m_notShowAgainChkBox";
            this.m_notShowAgainChkBox.UseVisualStyleBackColor = true;
            this.m_notShowAgainChkBox.CheckedChanged += new System.EventHandler(this.m_notShowAgainChkBox_CheckedChanged);
            // 
            // m_OKButton
            // 
            this.m_OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.m_OKButton, "m_OKButton");
            this.m_OKButton.Name = "m_OKButton";
            this.m_OKButton.UseVisualStyleBackColor = true;
            this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
            // 
            // DataGridInfoDialog
            // 
            this.AcceptButton = this.m_OKButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_OKButton);
            this.Controls.Add(this.m_notShowAgainChkBox);
            this.Controls.Add(this.m_helperLinkLabel);
            this.Controls.Add(this.m_iconPicture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataGridInfoDialog";
            this.ShowInTaskbar = false;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataGridInfoDialog_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.m_iconPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
