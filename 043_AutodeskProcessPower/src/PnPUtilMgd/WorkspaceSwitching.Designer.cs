namespace Autodesk.ProcessPower.PnPUtilMgd
{
    partial class WorkspaceSwitching
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkspaceSwitching));
            this.m_WorkspaceList = new System.Windows.Forms.ListBox();
            this.m_ChooseWorkspace = new System.Windows.Forms.Label();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.m_Ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_WorkspaceList
            // 
            this.m_WorkspaceList.FormattingEnabled = true;
            resources.ApplyResources(this.m_WorkspaceList, "m_WorkspaceList");
            this.m_WorkspaceList.Name = "m_WorkspaceList";
            // 
            // m_ChooseWorkspace
            // 
            resources.ApplyResources(this.m_ChooseWorkspace, "m_ChooseWorkspace");
            this.m_ChooseWorkspace.Name = "m_ChooseWorkspace";
            // 
            // m_Cancel
            // 
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.Name = "m_Cancel";
            this.m_Cancel.UseVisualStyleBackColor = true;
            this.m_Cancel.Click += new System.EventHandler(this.m_Cancel_Click);
            // 
            // m_Ok
            // 
            resources.ApplyResources(this.m_Ok, "m_Ok");
            this.m_Ok.Name = "m_Ok";
            this.m_Ok.UseVisualStyleBackColor = true;
            this.m_Ok.Click += new System.EventHandler(this.m_Ok_Click);
            // 
            // WorkspaceSwitching
            // 
            this.AcceptButton = this.m_Ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_Cancel);
            this.Controls.Add(this.m_Ok);
            this.Controls.Add(this.m_ChooseWorkspace);
            this.Controls.Add(this.m_WorkspaceList);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WorkspaceSwitching";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.WorkspaceSwitching_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListBox m_WorkspaceList;
        private System.Windows.Forms.Label m_ChooseWorkspace;
        private System.Windows.Forms.Button m_Cancel;
        private System.Windows.Forms.Button m_Ok;
    }
}
