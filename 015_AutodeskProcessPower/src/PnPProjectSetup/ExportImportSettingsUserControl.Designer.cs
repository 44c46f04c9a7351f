namespace Autodesk.ProcessPower.PnPProjectSetup
{
    partial class ExportImportSettingsUserControl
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportImportSettingsUserControl));
            this.m_listBox = new System.Windows.Forms.ListBox();
            this.m_btnNew = new System.Windows.Forms.Button();
            this.m_btnModify = new System.Windows.Forms.Button();
            this.m_btnDelete = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_listBox
            // 
            resources.ApplyResources(this.m_listBox, "m_listBox");
            this.m_listBox.FormattingEnabled = true;
            this.m_listBox.Name = "m_listBox";
            this.m_listBox.Sorted = false;
            this.m_listBox.SelectedIndexChanged += new System.EventHandler(this.m_listBox_SelectedIndexChanged);
            this.m_listBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_listBox_MouseDown);
            this.m_listBox.MouseLeave += new System.EventHandler(this.m_listBox_MouseLeave);
            // 
            // m_btnNew
            // 
            resources.ApplyResources(this.m_btnNew, "m_btnNew");
            this.m_btnNew.Name = "m_btnNew";
            this.m_btnNew.UseVisualStyleBackColor = true;
            this.m_btnNew.Click += new System.EventHandler(this.m_btnNew_Click);
            // 
            // m_btnModify
            // 
            resources.ApplyResources(this.m_btnModify, "m_btnModify");
            this.m_btnModify.Name = "m_btnModify";
            this.m_btnModify.UseVisualStyleBackColor = true;
            this.m_btnModify.Click += new System.EventHandler(this.m_btnModify_Click);
            // 
            // m_btnDelete
            // 
            resources.ApplyResources(this.m_btnDelete, "m_btnDelete");
            this.m_btnDelete.Name = "m_btnDelete";
            this.m_btnDelete.UseVisualStyleBackColor = true;
            this.m_btnDelete.Click += new System.EventHandler(this.m_btnDelete_Click);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.m_btnDelete);
            this.groupBox1.Controls.Add(this.m_btnModify);
            this.groupBox1.Controls.Add(this.m_btnNew);
            this.groupBox1.Controls.Add(this.m_listBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // ExportImportSettingsUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "ExportImportSettingsUserControl";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ListBox m_listBox;
        private System.Windows.Forms.Button m_btnNew;
        private System.Windows.Forms.Button m_btnModify;
        private System.Windows.Forms.Button m_btnDelete;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolTip m_toolTip;
    }
}
