using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    partial class frmMultilineMsgBox
    {
        IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Forms Designer generated code

        private System.Windows.Forms.Label m_lbl;
        private System.Windows.Forms.RichTextBox m_txtBox;
        private System.Windows.Forms.Button m_btnOk;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMultilineMsgBox));
            this.m_lbl = new System.Windows.Forms.Label();
            this.m_txtBox = new System.Windows.Forms.RichTextBox();
            this.m_btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_lbl
            // 
            resources.ApplyResources(this.m_lbl, "m_lbl");
            this.m_lbl.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.m_lbl.Name = "m_lbl";
            // 
            // m_txtBox
            // 
            resources.ApplyResources(this.m_txtBox, "m_txtBox");
            this.m_txtBox.Name = "m_txtBox";
            this.m_txtBox.ReadOnly = true;
            // 
            // m_btnOk
            // 
            resources.ApplyResources(this.m_btnOk, "m_btnOk");
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.UseVisualStyleBackColor = true;
            // 
            // frmMultilineMsgBox
            // 
            this.AcceptButton = this.m_btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_btnOk;
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_txtBox);
            this.Controls.Add(this.m_lbl);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMultilineMsgBox";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
