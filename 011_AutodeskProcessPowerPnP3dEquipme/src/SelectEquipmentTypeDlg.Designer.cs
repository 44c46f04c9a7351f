namespace Autodesk.ProcessPower.PnP3dEquipmentUI
{
    partial class SelectEquipmentTypeDlg
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectEquipmentTypeDlg));
            this.m_TypeTree = new System.Windows.Forms.TreeView();
            this.m_Select = new System.Windows.Forms.Button();
            this.m_Cancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_TypeTree
            // 
            resources.ApplyResources(this.m_TypeTree, "m_TypeTree");
            this.m_TypeTree.HideSelection = false;
            this.m_TypeTree.Name = "m_TypeTree";
            this.m_TypeTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_TypeTree_AfterSelect);
            // 
            // m_Select
            // 
            resources.ApplyResources(this.m_Select, "m_Select");
            this.m_Select.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_Select.Name = "m_Select";
            this.m_Select.UseVisualStyleBackColor = true;
            // 
            // m_Cancel
            // 
            resources.ApplyResources(this.m_Cancel, "m_Cancel");
            this.m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_Cancel.Name = "m_Cancel";
            this.m_Cancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // SelectEquipmentTypeDlg
            // 
            this.AcceptButton = this.m_Select;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_Cancel;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_Cancel);
            this.Controls.Add(this.m_Select);
            this.Controls.Add(this.m_TypeTree);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectEquipmentTypeDlg";
            this.ShowInTaskbar = false;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SelectEquipmentTypeDlg_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
    }
}
