using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPProject;
using Autodesk.ProcessPower.HelpManager;
using Autodesk.ProcessPower.SpecAccessEditor;


namespace Autodesk.ProcessPower.DataGrid
{
	public partial class SheetSelectionDlg
	{
	    private IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SheetSelectionDlg));
            this.m_cbSheetNames = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_cbSheetNames
            // 
            this.m_cbSheetNames.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cbSheetNames.FormattingEnabled = true;
            resources.ApplyResources(this.m_cbSheetNames, "m_cbSheetNames");
            this.m_cbSheetNames.Name = "m_cbSheetNames";
            this.m_cbSheetNames.SelectedIndexChanged += new System.EventHandler(this.m_cbSheetNames_SelectedIndexChanged);
            this.m_cbSheetNames.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SheetSelectionDlg_KeyPress);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SheetSelectionDlg_KeyPress);
            // 
            // SheetSelectionDlg
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_cbSheetNames);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SheetSelectionDlg";
            this.ShowInTaskbar = false;
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SheetSelectionDlg_KeyPress);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.SheetSelectionDlg_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ComboBox m_cbSheetNames;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button1;
    }
}
