namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    partial class NozzlePipeConnectionDlg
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NozzlePipeConnectionDlg));
            this.m_btnOK = new System.Windows.Forms.Button();
            this.m_rbPipeToNozzle = new System.Windows.Forms.RadioButton();
            this.m_rbNozzleToPipe = new System.Windows.Forms.RadioButton();
            this.m_lblPipeSpecVal = new System.Windows.Forms.Label();
            this.m_lblNozzleSpecVal = new System.Windows.Forms.Label();
            this.m_lblPipeSizeVal = new System.Windows.Forms.Label();
            this.m_lblNozzleSizeVal = new System.Windows.Forms.Label();
            this.m_lblPipeSpec = new System.Windows.Forms.Label();
            this.m_lblNozzleSpec = new System.Windows.Forms.Label();
            this.m_lblPipeSize = new System.Windows.Forms.Label();
            this.m_lblNozzleSize = new System.Windows.Forms.Label();
            this.m_lblMsg = new System.Windows.Forms.Label();
            this.m_rbLeaveInconsistant = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // m_btnOK
            // 
            resources.ApplyResources(this.m_btnOK, "m_btnOK");
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Text = global::Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_BTNOK;
            this.m_btnOK.UseVisualStyleBackColor = true;
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // m_rbPipeToNozzle
            // 
            resources.ApplyResources(this.m_rbPipeToNozzle, "m_rbPipeToNozzle");
            this.m_rbPipeToNozzle.Name = "m_rbPipeToNozzle";
            this.m_rbPipeToNozzle.Text = global::Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_NOZZLEPIPECONNECTIONDLG_PIPETONOZZLE;
            this.m_rbPipeToNozzle.UseVisualStyleBackColor = true;
            // 
            // m_rbNozzleToPipe
            // 
            resources.ApplyResources(this.m_rbNozzleToPipe, "m_rbNozzleToPipe");
            this.m_rbNozzleToPipe.Checked = true;
            this.m_rbNozzleToPipe.Name = "m_rbNozzleToPipe";
            this.m_rbNozzleToPipe.TabStop = true;
            this.m_rbNozzleToPipe.Text = global::Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_NOZZLEPIPECONNECTIONDLG_NOZZLETOPIPE;
            this.m_rbNozzleToPipe.UseVisualStyleBackColor = true;
            // 
            // m_lblPipeSpecVal
            // 
            resources.ApplyResources(this.m_lblPipeSpecVal, "m_lblPipeSpecVal");
            this.m_lblPipeSpecVal.Name = "m_lblPipeSpecVal";
            // 
            // m_lblNozzleSpecVal
            // 
            resources.ApplyResources(this.m_lblNozzleSpecVal, "m_lblNozzleSpecVal");
            this.m_lblNozzleSpecVal.Name = "m_lblNozzleSpecVal";
            // 
            // m_lblPipeSizeVal
            // 
            resources.ApplyResources(this.m_lblPipeSizeVal, "m_lblPipeSizeVal");
            this.m_lblPipeSizeVal.Name = "m_lblPipeSizeVal";
            // 
            // m_lblNozzleSizeVal
            // 
            resources.ApplyResources(this.m_lblNozzleSizeVal, "m_lblNozzleSizeVal");
            this.m_lblNozzleSizeVal.Name = "m_lblNozzleSizeVal";
            // 
            // m_lblPipeSpec
            // 
            resources.ApplyResources(this.m_lblPipeSpec, "m_lblPipeSpec");
            this.m_lblPipeSpec.Name = "m_lblPipeSpec";
            // 
            // m_lblNozzleSpec
            // 
            resources.ApplyResources(this.m_lblNozzleSpec, "m_lblNozzleSpec");
            this.m_lblNozzleSpec.Name = "m_lblNozzleSpec";
            // 
            // m_lblPipeSize
            // 
            resources.ApplyResources(this.m_lblPipeSize, "m_lblPipeSize");
            this.m_lblPipeSize.Name = "m_lblPipeSize";
            // 
            // m_lblNozzleSize
            // 
            resources.ApplyResources(this.m_lblNozzleSize, "m_lblNozzleSize");
            this.m_lblNozzleSize.Name = "m_lblNozzleSize";
            // 
            // m_lblMsg
            // 
            resources.ApplyResources(this.m_lblMsg, "m_lblMsg");
            this.m_lblMsg.Name = "m_lblMsg";
            // 
            // m_rbLeaveInconsistant
            // 
            resources.ApplyResources(this.m_rbLeaveInconsistant, "m_rbLeaveInconsistant");
            this.m_rbLeaveInconsistant.Name = "m_rbLeaveInconsistant";
            this.m_rbLeaveInconsistant.TabStop = true;
            this.m_rbLeaveInconsistant.Text = global::Autodesk.ProcessPower.PnIDGUIUtil.Properties.Resources.IDS_NOZZLEPIPECONNECTIONDLG_LEAVE_INCONSISTENT;
            this.m_rbLeaveInconsistant.UseVisualStyleBackColor = true;
            // 
            // NozzlePipeConnectionDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_rbLeaveInconsistant);
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.m_rbPipeToNozzle);
            this.Controls.Add(this.m_rbNozzleToPipe);
            this.Controls.Add(this.m_lblPipeSpecVal);
            this.Controls.Add(this.m_lblNozzleSpecVal);
            this.Controls.Add(this.m_lblPipeSizeVal);
            this.Controls.Add(this.m_lblNozzleSizeVal);
            this.Controls.Add(this.m_lblPipeSpec);
            this.Controls.Add(this.m_lblNozzleSpec);
            this.Controls.Add(this.m_lblPipeSize);
            this.Controls.Add(this.m_lblNozzleSize);
            this.Controls.Add(this.m_lblMsg);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NozzlePipeConnectionDlg";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button m_btnOK;
        private System.Windows.Forms.RadioButton m_rbPipeToNozzle;
        private System.Windows.Forms.RadioButton m_rbNozzleToPipe;
        private System.Windows.Forms.Label m_lblPipeSpecVal;
        private System.Windows.Forms.Label m_lblNozzleSpecVal;
        private System.Windows.Forms.Label m_lblPipeSizeVal;
        private System.Windows.Forms.Label m_lblNozzleSizeVal;
        private System.Windows.Forms.Label m_lblPipeSpec;
        private System.Windows.Forms.Label m_lblNozzleSpec;
        private System.Windows.Forms.Label m_lblPipeSize;
        private System.Windows.Forms.Label m_lblNozzleSize;
        private System.Windows.Forms.Label m_lblMsg;
        private System.Windows.Forms.RadioButton m_rbLeaveInconsistant;
    }
}
