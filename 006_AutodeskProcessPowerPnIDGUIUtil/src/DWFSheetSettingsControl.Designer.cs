using System;
using System.Drawing;
using Autodesk.ProcessPower.PnIDGUIUtil.Properties;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManager.DynamicUI;

using System.Windows.Forms;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    partial class DWFSheetSettingsControl :  System.Windows.Forms.UserControl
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DWFSheetSettingsControl));
            this.clearAllBtn = new System.Windows.Forms.Button();
            this.propDetailsGroupBox = new System.Windows.Forms.GroupBox();
            this.m_detailedPropsDataGridView = new System.Windows.Forms.DataGridView();
            this.PropName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DWFOutput = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.selectAllBtn = new System.Windows.Forms.Button();
            this.m_classTreeView = new System.Windows.Forms.TreeView();
            this.m_classTreeContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectAllInSubtreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.clearAllInSubtreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.propDetailsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_detailedPropsDataGridView)).BeginInit();
            this.m_classTreeContextMenu.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // clearAllBtn
            // 
            resources.ApplyResources(this.clearAllBtn, "clearAllBtn");
            this.clearAllBtn.Name = "clearAllBtn";
            this.clearAllBtn.UseVisualStyleBackColor = true;
            this.clearAllBtn.Click += new System.EventHandler(this.clearAllBtn_Click);
            // 
            // propDetailsGroupBox
            // 
            this.propDetailsGroupBox.Controls.Add(this.m_detailedPropsDataGridView);
            this.propDetailsGroupBox.Controls.Add(this.clearAllBtn);
            this.propDetailsGroupBox.Controls.Add(this.selectAllBtn);
            resources.ApplyResources(this.propDetailsGroupBox, "propDetailsGroupBox");
            this.propDetailsGroupBox.Name = "propDetailsGroupBox";
            this.propDetailsGroupBox.TabStop = false;
            // 
            // m_detailedPropsDataGridView
            // 
            this.m_detailedPropsDataGridView.AllowUserToAddRows = false;
            this.m_detailedPropsDataGridView.AllowUserToDeleteRows = false;
            this.m_detailedPropsDataGridView.AllowUserToResizeColumns = false;
            this.m_detailedPropsDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.m_detailedPropsDataGridView, "m_detailedPropsDataGridView");
            this.m_detailedPropsDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.m_detailedPropsDataGridView.BackgroundColor = System.Drawing.Color.White;
            this.m_detailedPropsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_detailedPropsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PropName,
            this.DWFOutput});
            this.m_detailedPropsDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.m_detailedPropsDataGridView.Name = "m_detailedPropsDataGridView";
            this.m_detailedPropsDataGridView.RowHeadersVisible = false;
            this.m_detailedPropsDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.m_detailedPropsDataGridView_CellValueChanged);
            this.m_detailedPropsDataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.m_detailedPropsDataGridView_CurrentCellDirtyStateChanged);
            // 
            // PropName
            // 
            resources.ApplyResources(this.PropName, "PropName");
            this.PropName.Name = "PropName";
            this.PropName.ReadOnly = true;
            this.PropName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // DWFOutput
            // 
            resources.ApplyResources(this.DWFOutput, "DWFOutput");
            this.DWFOutput.Name = "DWFOutput";
            // 
            // selectAllBtn
            // 
            resources.ApplyResources(this.selectAllBtn, "selectAllBtn");
            this.selectAllBtn.Name = "selectAllBtn";
            this.selectAllBtn.UseVisualStyleBackColor = true;
            this.selectAllBtn.Click += new System.EventHandler(this.selectAllBtn_Click);
            // 
            // m_classTreeView
            // 
            resources.ApplyResources(this.m_classTreeView, "m_classTreeView");
            this.m_classTreeView.BackColor = System.Drawing.SystemColors.Window;
            this.m_classTreeView.HideSelection = false;
            this.m_classTreeView.Name = "m_classTreeView";
            this.m_classTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_classTreeView_AfterSelect);
            this.m_classTreeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.m_classTreeView_MouseClick);
            // 
            // m_classTreeContextMenu
            // 
            this.m_classTreeContextMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.m_classTreeContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectAllInSubtreeToolStripMenuItem,
            this.toolStripSeparator1,
            this.clearAllInSubtreeToolStripMenuItem});
            this.m_classTreeContextMenu.Name = "m_classTreeContextMenu";
            resources.ApplyResources(this.m_classTreeContextMenu, "m_classTreeContextMenu");
            // 
            // selectAllInSubtreeToolStripMenuItem
            // 
            this.selectAllInSubtreeToolStripMenuItem.Name = "selectAllInSubtreeToolStripMenuItem";
            resources.ApplyResources(this.selectAllInSubtreeToolStripMenuItem, "selectAllInSubtreeToolStripMenuItem");
            this.selectAllInSubtreeToolStripMenuItem.Click += new System.EventHandler(this.selectAllInSubtreeToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // clearAllInSubtreeToolStripMenuItem
            // 
            this.clearAllInSubtreeToolStripMenuItem.Name = "clearAllInSubtreeToolStripMenuItem";
            resources.ApplyResources(this.clearAllInSubtreeToolStripMenuItem, "clearAllInSubtreeToolStripMenuItem");
            this.clearAllInSubtreeToolStripMenuItem.Click += new System.EventHandler(this.clearAllInSubtreeToolStripMenuItem_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            resources.ApplyResources(this.dataGridViewCheckBoxColumn1, "dataGridViewCheckBoxColumn1");
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_classTreeView);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propDetailsGroupBox);
            this.Controls.Add(this.panel1);
            this.Name = "DWFSheetSettingsControl";
            this.propDetailsGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_detailedPropsDataGridView)).EndInit();
            this.m_classTreeContextMenu.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private Button clearAllBtn;
        private GroupBox propDetailsGroupBox;
        private Button selectAllBtn;
        private System.Windows.Forms.TreeView m_classTreeView;
        private DataGridView m_detailedPropsDataGridView;
        private ContextMenuStrip m_classTreeContextMenu;
        private ToolStripMenuItem selectAllInSubtreeToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem clearAllInSubtreeToolStripMenuItem;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private DataGridViewTextBoxColumn PropName;
        private DataGridViewCheckBoxColumn DWFOutput;
        private Panel panel1;
        
    }
}
