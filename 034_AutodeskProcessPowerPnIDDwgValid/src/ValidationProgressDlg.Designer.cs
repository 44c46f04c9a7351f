namespace Autodesk.ProcessPower.PnIDDwgValidation
{
    partial class ValidationProgressDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValidationProgressDlg));
            this.button1 = new System.Windows.Forms.Button();
            this.n_cancelButton = new System.Windows.Forms.Button();
            this.m_progress = new System.Windows.Forms.ProgressBar();
            this.m_overallProgress = new System.Windows.Forms.ProgressBar();
            this.m_curDwgFileName = new System.Windows.Forms.Label();
            this.m_curDwgNumber = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.m_totalErrorNum = new System.Windows.Forms.Label();
            this.m_curStatus = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // n_cancelButton
            // 
            this.n_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.n_cancelButton, "n_cancelButton");
            this.n_cancelButton.Name = "n_cancelButton";
            this.n_cancelButton.UseVisualStyleBackColor = true;
            this.n_cancelButton.Click += new System.EventHandler(this.n_cancelButton_Click);
            // 
            // m_progress
            // 
            resources.ApplyResources(this.m_progress, "m_progress");
            this.m_progress.Name = "m_progress";
            // 
            // m_overallProgress
            // 
            resources.ApplyResources(this.m_overallProgress, "m_overallProgress");
            this.m_overallProgress.Name = "m_overallProgress";
            // 
            // m_curDwgFileName
            // 
            resources.ApplyResources(this.m_curDwgFileName, "m_curDwgFileName");
            this.m_curDwgFileName.Name = "m_curDwgFileName";
            // 
            // m_curDwgNumber
            // 
            resources.ApplyResources(this.m_curDwgNumber, "m_curDwgNumber");
            this.m_curDwgNumber.Name = "m_curDwgNumber";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // m_totalErrorNum
            // 
            resources.ApplyResources(this.m_totalErrorNum, "m_totalErrorNum");
            this.m_totalErrorNum.Name = "m_totalErrorNum";
            // 
            // m_curStatus
            // 
            resources.ApplyResources(this.m_curStatus, "m_curStatus");
            this.m_curStatus.Name = "m_curStatus";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.label5);
            this.flowLayoutPanel1.Controls.Add(this.m_totalErrorNum);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // ValidationProgressDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.n_cancelButton;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.m_curStatus);
            this.Controls.Add(this.m_curDwgNumber);
            this.Controls.Add(this.m_curDwgFileName);
            this.Controls.Add(this.m_overallProgress);
            this.Controls.Add(this.m_progress);
            this.Controls.Add(this.n_cancelButton);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ValidationProgressDlg";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ValidationProgressDlg_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button n_cancelButton;
        private System.Windows.Forms.ProgressBar m_progress;
        private System.Windows.Forms.ProgressBar m_overallProgress;
        private System.Windows.Forms.Label m_curDwgFileName;
        private System.Windows.Forms.Label m_curDwgNumber;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label m_totalErrorNum;
        private System.Windows.Forms.Label m_curStatus;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    }
}
