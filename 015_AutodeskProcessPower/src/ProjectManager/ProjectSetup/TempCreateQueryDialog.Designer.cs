namespace Autodesk.ProcessPower.ProjectManager.ProjectSetup
{
    partial class TempCreateQueryDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TempCreateQueryDialog));
            this.m_treeViewCalsses = new System.Windows.Forms.TreeView();
            this.m_listBoxClassSelected = new System.Windows.Forms.ListBox();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_btnOk = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.m_textBoxReportName = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_treeViewCalsses
            // 
            resources.ApplyResources(this.m_treeViewCalsses, "m_treeViewCalsses");
            this.m_treeViewCalsses.CheckBoxes = true;
            this.m_treeViewCalsses.Name = "m_treeViewCalsses";
            this.m_treeViewCalsses.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.m_treeViewCalsses_AfterCheck);
            // 
            // m_listBoxClassSelected
            // 
            resources.ApplyResources(this.m_listBoxClassSelected, "m_listBoxClassSelected");
            this.m_listBoxClassSelected.FormattingEnabled = true;
            this.m_listBoxClassSelected.Name = "m_listBoxClassSelected";
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_btnOk
            // 
            resources.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.UseVisualStyleBackColor = true;
            this.m_btnOk.Click += new System.EventHandler(this.m_btnOk_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_textBoxReportName
            // 
            resources.ApplyResources(this.m_textBoxReportName, "m_textBoxReportName");
            this.m_textBoxReportName.Name = "m_textBoxReportName";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // TempCreateQueryDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.m_textBoxReportName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_listBoxClassSelected);
            this.Controls.Add(this.m_treeViewCalsses);
            this.Name = "TempCreateQueryDialog";
            this.Load += new System.EventHandler(this.TempCreateQueryDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TreeView m_treeViewCalsses;
        private System.Windows.Forms.ListBox m_listBoxClassSelected;
        private System.Windows.Forms.Button m_btnCancel;
        private System.Windows.Forms.Button m_btnOk;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox m_textBoxReportName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
    }
}
