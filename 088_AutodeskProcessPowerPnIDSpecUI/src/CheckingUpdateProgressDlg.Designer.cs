namespace Autodesk.ProcessPower.PnIDSpecUI
{
    partial class CheckingUpdateProgressDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CheckingUpdateProgressDlg));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_checkingProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_checkLabel = new System.Windows.Forms.Label();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_checkingProgressBar);
            this.groupBox1.Controls.Add(this.m_checkLabel);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_checkingProgressBar
            // 
            resources.ApplyResources(this.m_checkingProgressBar, "m_checkingProgressBar");
            this.m_checkingProgressBar.Name = "m_checkingProgressBar";
            this.m_checkingProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // m_checkLabel
            // 
            resources.ApplyResources(this.m_checkLabel, "m_checkLabel");
            this.m_checkLabel.Name = "m_checkLabel";
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // CheckingUpdateProgressDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CheckingUpdateProgressDlg";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CheckingUpdateProgressDlg_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CheckingUpdateProgressDlg_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label m_checkLabel;
        private System.Windows.Forms.ProgressBar m_checkingProgressBar;
        private System.Windows.Forms.Button m_btnCancel;
    }
}
