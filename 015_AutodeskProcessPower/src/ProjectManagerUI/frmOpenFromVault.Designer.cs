namespace Autodesk.ProcessPower.ProjectManagerUI
{
    partial class frmOpenFromVault
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label m_labelServer;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.ListView m_listViewProjects;
        private System.Windows.Forms.Label m_labelLocalWS;
        private System.Windows.Forms.Button m_btnOpen;
        private System.Windows.Forms.Button m_btnChange;
        private System.Windows.Forms.TextBox m_textBoxLocalWS;
        private System.Windows.Forms.LinkLabel m_A360ProjLink;
        private System.Windows.Forms.Integration.ElementHost searchHost;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmOpenFromVault));
            this.m_labelServer = new System.Windows.Forms.Label();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_listViewProjects = new System.Windows.Forms.ListView();
            this.m_labelLocalWS = new System.Windows.Forms.Label();
            this.m_btnOpen = new System.Windows.Forms.Button();
            this.m_btnChange = new System.Windows.Forms.Button();
            this.m_textBoxLocalWS = new System.Windows.Forms.TextBox();
            this.m_A360ProjLink = new System.Windows.Forms.LinkLabel();
            this.searchHost = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // m_labelServer
            // 
            this.m_labelServer.AutoEllipsis = true;
            resources.ApplyResources(this.m_labelServer, "m_labelServer");
            this.m_labelServer.Name = "m_labelServer";
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_listViewProjects
            // 
            resources.ApplyResources(this.m_listViewProjects, "m_listViewProjects");
            this.m_listViewProjects.FullRowSelect = true;
            this.m_listViewProjects.HideSelection = false;
            this.m_listViewProjects.MultiSelect = false;
            this.m_listViewProjects.Name = "m_listViewProjects";
            this.m_listViewProjects.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.m_listViewProjects.UseCompatibleStateImageBehavior = false;
            this.m_listViewProjects.View = System.Windows.Forms.View.Details;
            this.m_listViewProjects.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.m_listViewProjects_ColumnClick);
            this.m_listViewProjects.ColumnWidthChanging += new System.Windows.Forms.ColumnWidthChangingEventHandler(this.m_listViewProjects_ColumnWidthChanging);
            this.m_listViewProjects.SelectedIndexChanged += new System.EventHandler(this.m_listViewProjects_SelectedIndexChanged);
            this.m_listViewProjects.DoubleClick += new System.EventHandler(this.m_listViewProjects_DoubleClick);
            this.m_listViewProjects.Resize += new System.EventHandler(this.m_listViewProjects_Resize);
            // 
            // m_labelLocalWS
            // 
            resources.ApplyResources(this.m_labelLocalWS, "m_labelLocalWS");
            this.m_labelLocalWS.Name = "m_labelLocalWS";
            // 
            // m_btnOpen
            // 
            resources.ApplyResources(this.m_btnOpen, "m_btnOpen");
            this.m_btnOpen.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnOpen.Name = "m_btnOpen";
            this.m_btnOpen.UseVisualStyleBackColor = true;
            this.m_btnOpen.Click += new System.EventHandler(this.m_btnOpen_Click);
            // 
            // m_btnChange
            // 
            resources.ApplyResources(this.m_btnChange, "m_btnChange");
            this.m_btnChange.Name = "m_btnChange";
            this.m_btnChange.UseVisualStyleBackColor = true;
            this.m_btnChange.Click += new System.EventHandler(this.m_btnChange_Click);
            // 
            // m_textBoxLocalWS
            // 
            resources.ApplyResources(this.m_textBoxLocalWS, "m_textBoxLocalWS");
            this.m_textBoxLocalWS.Name = "m_textBoxLocalWS";
            // 
            // m_A360ProjLink
            // 
            resources.ApplyResources(this.m_A360ProjLink, "m_A360ProjLink");
            this.m_A360ProjLink.Name = "m_A360ProjLink";
            this.m_A360ProjLink.TabStop = true;
            this.m_A360ProjLink.Click += new System.EventHandler(this.m_A360ProjectLink_click);
            // 
            // searchHost
            // 
            resources.ApplyResources(this.searchHost, "searchHost");
            this.searchHost.Name = "searchHost";
            this.searchHost.Child = null;
            // 
            // frmOpenFromVault
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnCancel;
            this.Controls.Add(this.searchHost);
            this.Controls.Add(this.m_A360ProjLink);
            this.Controls.Add(this.m_textBoxLocalWS);
            this.Controls.Add(this.m_btnChange);
            this.Controls.Add(this.m_btnOpen);
            this.Controls.Add(this.m_labelLocalWS);
            this.Controls.Add(this.m_listViewProjects);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_labelServer);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmOpenFromVault";
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmOpenFromVault_FormClosed);
            this.Load += new System.EventHandler(this.frmOpenFromVault_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmOpenFromVault_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
