using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnPProject;
using Autodesk.ProcessPower.HelpManager;
using Autodesk.ProcessPower.COMInterfaces;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.DataGrid;

namespace Autodesk.ProcessPower.DataGrid
{
    partial class PnPViewTypeComboBox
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnPViewTypeComboBox));
            this.m_comboBox = new System.Windows.Forms.ComboBox();
            this.m_contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_comboBox
            // 
            resources.ApplyResources(this.m_comboBox, "m_comboBox");
            this.m_comboBox.DropDownHeight = 1;
            this.m_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboBox.DropDownWidth = 1;
            this.m_comboBox.FormattingEnabled = true;
            this.m_comboBox.Items.AddRange(new object[] { resources.GetString("m_comboBox.Items"), resources.GetString("m_comboBox.Items1") });
            this.m_comboBox.Name = "m_comboBox";
            this.m_toolTip.SetToolTip(this.m_comboBox, resources.GetString("m_comboBox.ToolTip"));
            this.m_comboBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_comboBox_MouseClick);
            // 
            // m_contextMenuStrip
            // 
            this.m_contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItem1,
            this.ToolStripMenuItem2});
            this.m_contextMenuStrip.Name = "m_contextMenuStrip";
            resources.ApplyResources(this.m_contextMenuStrip, "m_contextMenuStrip");
            this.m_contextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.m_contextMenuStrip_ItemClicked);
            // 
            // ToolStripMenuItem1
            // 
            this.ToolStripMenuItem1.Name = "ToolStripMenuItem1";
            resources.ApplyResources(this.ToolStripMenuItem1, "ToolStripMenuItem1");
            // 
            // ToolStripMenuItem2
            // 
            this.ToolStripMenuItem2.Name = "ToolStripMenuItem2";
            resources.ApplyResources(this.ToolStripMenuItem2, "ToolStripMenuItem2");

            // 
            // PnPViewTypeComboBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.m_contextMenuStrip;
            this.Controls.Add(this.m_comboBox);
            this.Name = "PnPViewTypeComboBox";
            this.m_contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox m_comboBox;
        private System.Windows.Forms.ContextMenuStrip m_contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem ToolStripMenuItem2;
        private System.Windows.Forms.ToolTip m_toolTip;
    }
}
