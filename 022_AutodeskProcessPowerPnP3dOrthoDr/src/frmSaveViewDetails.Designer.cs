namespace Autodesk.ProcessPower.PnP3dOrthoDrawingsUI
{
    partial class frmSaveViewDetails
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSaveViewDetails));
            this.m_ViewNameTextBoxLbl = new System.Windows.Forms.Label();
            this.m_viewNameTxtBox = new System.Windows.Forms.TextBox();
            this.mViewListLbl = new System.Windows.Forms.Label();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_viewListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // m_ViewNameTextBoxLbl
            // 
            resources.ApplyResources(this.m_ViewNameTextBoxLbl, "m_ViewNameTextBoxLbl");
            this.m_ViewNameTextBoxLbl.Name = "m_ViewNameTextBoxLbl";
            // 
            // m_viewNameTxtBox
            // 
            resources.ApplyResources(this.m_viewNameTxtBox, "m_viewNameTxtBox");
            this.m_viewNameTxtBox.Name = "m_viewNameTxtBox";
            this.m_viewNameTxtBox.TextChanged += new System.EventHandler(this.m_viewNameTxtBox_TextChanged);
            this.m_viewNameTxtBox.Validated += new System.EventHandler(this.m_viewNameTxtBox_Validated);
            // 
            // mViewListLbl
            // 
            resources.ApplyResources(this.mViewListLbl, "mViewListLbl");
            this.mViewListLbl.Name = "mViewListLbl";
            // 
            // m_btnOK
            // 
            resources.ApplyResources(this.m_btnOK, "m_btnOK");
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.UseVisualStyleBackColor = true;
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_viewListBox
            // 
            this.m_viewListBox.FormattingEnabled = true;
            resources.ApplyResources(this.m_viewListBox, "m_viewListBox");
            this.m_viewListBox.Name = "m_viewListBox";
            this.m_viewListBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.m_viewListBox_MouseDoubleClick);
            this.m_viewListBox.SelectedIndexChanged += new System.EventHandler(this.m_viewListBox_SelectedIndexChanged);
            // 
            // frmSaveViewDetails
            // 
            this.AcceptButton = this.m_btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.m_viewListBox);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.mViewListLbl);
            this.Controls.Add(this.m_viewNameTxtBox);
            this.Controls.Add(this.m_ViewNameTextBoxLbl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSaveViewDetails";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmSaveViewDetails_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmSaveViewDetails_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label m_ViewNameTextBoxLbl;
        private System.Windows.Forms.TextBox m_viewNameTxtBox;
        private System.Windows.Forms.Label mViewListLbl;
        private System.Windows.Forms.Button m_btnOK;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.ListBox m_viewListBox;
    }
}
