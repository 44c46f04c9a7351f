using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataGrid;

namespace Autodesk.ProcessPower.DataGrid
{
    partial class PnPDataGridMainFrame
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PnPDataGridMainFrame));
            this.m_toolStripImport = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_toolBtnPrint = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnExport = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.m_toolBtnImport = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnAccept = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnReject = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnAcceptAll = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnRejectAll = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnRevCloud = new System.Windows.Forms.ToolStripButton();
            this.m_currentValueToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.m_toolStripExport = new System.Windows.Forms.ToolStrip();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.m_toolBtnRefresh = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnSyncSymbols = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnHideBlank = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnClearFilter = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnFilter = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.m_toolBtnZoom = new System.Windows.Forms.ToolStripButton();
            this.m_toolBtnShowSelected = new System.Windows.Forms.ToolStripButton();
            this.m_dataGridPanel = new System.Windows.Forms.Panel();
            this.m_gridView = new Autodesk.ProcessPower.DataGrid.PnPDataGridViewControl();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.m_treeView = new Autodesk.ProcessPower.DataGrid.PnPTreeViewControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.m_btnChevron = new System.Windows.Forms.Button();
            this.m_textBoxSearch = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.m_dataModeCombo = new Autodesk.ProcessPower.DataGrid.DataModeSelectionCombo();
            this.m_btnSearch = new System.Windows.Forms.Button();
            this.m_menuStripChevron = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_toolStripImport.SuspendLayout();
            this.m_toolStripExport.SuspendLayout();
            this.m_dataGridPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_toolStripImport
            // 
            resources.ApplyResources(this.m_toolStripImport, "m_toolStripImport");
            this.m_toolStripImport.GripMargin = new System.Windows.Forms.Padding(0);
            this.m_toolStripImport.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStripImport.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.m_toolBtnPrint,
            this.m_toolBtnExport,
            this.toolStripSeparator2,
            this.m_toolBtnImport,
            this.m_toolBtnAccept,
            this.m_toolBtnReject,
            this.m_toolBtnAcceptAll,
            this.m_toolBtnRejectAll,
            this.m_toolBtnRevCloud,
            this.m_currentValueToolStripLabel});
            this.m_toolStripImport.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.m_toolStripImport.Name = "m_toolStripImport";
            this.m_toolStripImport.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_toolBtnPrint
            // 
            this.m_toolBtnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnPrint, "m_toolBtnPrint");
            this.m_toolBtnPrint.Name = "m_toolBtnPrint";
            this.m_toolBtnPrint.Click += new System.EventHandler(this.m_toolBtnPrint_Click);
            // 
            // m_toolBtnExport
            // 
            this.m_toolBtnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnExport, "m_toolBtnExport");
            this.m_toolBtnExport.Name = "m_toolBtnExport";
            this.m_toolBtnExport.Click += new System.EventHandler(this.m_toolBtnExport_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // m_toolBtnImport
            // 
            this.m_toolBtnImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnImport, "m_toolBtnImport");
            this.m_toolBtnImport.Name = "m_toolBtnImport";
            this.m_toolBtnImport.Click += new System.EventHandler(this.m_toolBtnImport_Click);
            // 
            // m_toolBtnAccept
            // 
            this.m_toolBtnAccept.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnAccept, "m_toolBtnAccept");
            this.m_toolBtnAccept.Name = "m_toolBtnAccept";
            this.m_toolBtnAccept.Click += new System.EventHandler(this.m_toolBtnAccept_Click);
            // 
            // m_toolBtnReject
            // 
            this.m_toolBtnReject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnReject, "m_toolBtnReject");
            this.m_toolBtnReject.Name = "m_toolBtnReject";
            this.m_toolBtnReject.Click += new System.EventHandler(this.m_toolBtnReject_Click);
            // 
            // m_toolBtnAcceptAll
            // 
            this.m_toolBtnAcceptAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnAcceptAll, "m_toolBtnAcceptAll");
            this.m_toolBtnAcceptAll.Name = "m_toolBtnAcceptAll";
            this.m_toolBtnAcceptAll.Click += new System.EventHandler(this.m_toolBtnAcceptAll_Click);
            // 
            // m_toolBtnRejectAll
            // 
            this.m_toolBtnRejectAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnRejectAll, "m_toolBtnRejectAll");
            this.m_toolBtnRejectAll.Name = "m_toolBtnRejectAll";
            this.m_toolBtnRejectAll.Click += new System.EventHandler(this.m_toolBtnRejectAll_Click);
            // 
            // m_toolBtnRevCloud
            // 
            this.m_toolBtnRevCloud.Checked = true;
            this.m_toolBtnRevCloud.CheckOnClick = true;
            this.m_toolBtnRevCloud.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_toolBtnRevCloud.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnRevCloud, "m_toolBtnRevCloud");
            this.m_toolBtnRevCloud.Name = "m_toolBtnRevCloud";
            this.m_toolBtnRevCloud.CheckedChanged += new System.EventHandler(this.m_toolBtnRevCloud_CheckedChanged);
            // 
            // m_currentValueToolStripLabel
            // 
            resources.ApplyResources(this.m_currentValueToolStripLabel, "m_currentValueToolStripLabel");
            this.m_currentValueToolStripLabel.Name = "m_currentValueToolStripLabel";
            this.m_currentValueToolStripLabel.Tag = "";
            // 
            // m_toolStripExport
            // 
            resources.ApplyResources(this.m_toolStripExport, "m_toolStripExport");
            this.m_toolStripExport.GripMargin = new System.Windows.Forms.Padding(0);
            this.m_toolStripExport.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStripExport.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator4,
            this.m_toolBtnRefresh,
            this.m_toolBtnSyncSymbols,
            this.m_toolBtnHideBlank,
            this.m_toolBtnClearFilter,
            this.m_toolBtnFilter,
            this.toolStripSeparator5,
            this.m_toolBtnZoom,
            this.m_toolBtnShowSelected});
            this.m_toolStripExport.Name = "m_toolStripExport";
            this.m_toolStripExport.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // m_toolBtnRefresh
            // 
            this.m_toolBtnRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnRefresh, "m_toolBtnRefresh");
            this.m_toolBtnRefresh.Name = "m_toolBtnRefresh";
            this.m_toolBtnRefresh.Click += new System.EventHandler(this.m_toolBtnRefresh_Click);
            // 
            // m_toolBtnSyncSymbols
            // 
            this.m_toolBtnSyncSymbols.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnSyncSymbols, "m_toolBtnSyncSymbols");
            this.m_toolBtnSyncSymbols.Name = "m_toolBtnSyncSymbols";
            this.m_toolBtnSyncSymbols.Click += new System.EventHandler(this.m_toolBtnSyncSymbols_Click);
            // 
            // m_toolBtnHideBlank
            // 
            this.m_toolBtnHideBlank.CheckOnClick = true;
            this.m_toolBtnHideBlank.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnHideBlank, "m_toolBtnHideBlank");
            this.m_toolBtnHideBlank.Name = "m_toolBtnHideBlank";
            this.m_toolBtnHideBlank.CheckedChanged += new System.EventHandler(this.m_toolBtnHideBlank_CheckedChanged);
            // 
            // m_toolBtnClearFilter
            // 
            this.m_toolBtnClearFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnClearFilter, "m_toolBtnClearFilter");
            this.m_toolBtnClearFilter.Name = "m_toolBtnClearFilter";
            this.m_toolBtnClearFilter.Click += new System.EventHandler(this.m_toolBtnClearFilter_Click);
            // 
            // m_toolBtnFilter
            // 
            this.m_toolBtnFilter.Checked = true;
            this.m_toolBtnFilter.CheckOnClick = true;
            this.m_toolBtnFilter.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_toolBtnFilter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnFilter, "m_toolBtnFilter");
            this.m_toolBtnFilter.Name = "m_toolBtnFilter";
            this.m_toolBtnFilter.CheckedChanged += new System.EventHandler(this.m_toolBtnFilter_CheckedChanged);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // m_toolBtnZoom
            // 
            this.m_toolBtnZoom.Checked = true;
            this.m_toolBtnZoom.CheckOnClick = true;
            this.m_toolBtnZoom.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_toolBtnZoom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnZoom, "m_toolBtnZoom");
            this.m_toolBtnZoom.Name = "m_toolBtnZoom";
            this.m_toolBtnZoom.CheckedChanged += new System.EventHandler(this.m_toolBtnZoom_CheckedChanged);
            // 
            // m_toolBtnShowSelected
            // 
            this.m_toolBtnShowSelected.CheckOnClick = true;
            this.m_toolBtnShowSelected.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_toolBtnShowSelected, "m_toolBtnShowSelected");
            this.m_toolBtnShowSelected.Name = "m_toolBtnShowSelected";
            this.m_toolBtnShowSelected.CheckedChanged += new System.EventHandler(this.m_toolBtnShowSelected_CheckedChanged);
            // 
            // m_dataGridPanel
            // 
            resources.ApplyResources(this.m_dataGridPanel, "m_dataGridPanel");
            this.m_dataGridPanel.Controls.Add(this.m_gridView);
            this.m_dataGridPanel.Controls.Add(this.splitter1);
            this.m_dataGridPanel.Controls.Add(this.m_treeView);
            this.m_dataGridPanel.Name = "m_dataGridPanel";
            // 
            // m_gridView
            // 
            this.m_gridView.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.m_gridView, "m_gridView");
            this.m_gridView.HighlightFromSelected = false;
            this.m_gridView.IgnoredSaveStatus = false;
            this.m_gridView.isComponentNewCreated = false;
            this.m_gridView.Name = "m_gridView";
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // m_treeView
            // 
            this.m_treeView.ActiveTreeView = null;
            this.m_treeView.BackColor = this.BackColor;
            resources.ApplyResources(this.m_treeView, "m_treeView");
            this.m_treeView.Name = "m_treeView";
            this.m_treeView.RemovingNode = false;
            this.m_treeView.PnIDTreeViewAfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_treeView_PnIDTreeViewAfterSelect);
            this.m_treeView.PnIDTreeViewBeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.m_treeView_PnIDTreeViewBeforeSelect);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.m_btnChevron);
            this.panel1.Controls.Add(this.m_textBoxSearch);
            this.panel1.Controls.Add(this.m_toolStripExport);
            this.panel1.Controls.Add(this.m_toolStripImport);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // m_btnChevron
            // 
            resources.ApplyResources(this.m_btnChevron, "m_btnChevron");
            this.m_btnChevron.FlatAppearance.BorderSize = 0;
            this.m_btnChevron.Name = "m_btnChevron";
            this.m_btnChevron.UseVisualStyleBackColor = true;
            this.m_btnChevron.Click += new System.EventHandler(this.m_btnChevron_Click);
            // 
            // m_textBoxSearch
            // 
            this.m_textBoxSearch.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.m_textBoxSearch, "m_textBoxSearch");
            this.m_textBoxSearch.Name = "m_textBoxSearch";
            this.m_textBoxSearch.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.M_textBoxSearch_PreviewKeyDown);
            this.m_textBoxSearch.KeyUp += new System.Windows.Forms.KeyEventHandler(this.M_textBoxSearch_KeyUp);
            this.m_textBoxSearch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_textBoxSearch_MouseDown);
            // 
            // m_dataModeCombo
            // 
            this.m_dataModeCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.m_dataModeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.m_dataModeCombo, "m_dataModeCombo");
            this.m_dataModeCombo.Name = "m_dataModeCombo";
            this.m_dataModeCombo.SelectedDataMode = "";
            this.toolTip1.SetToolTip(this.m_dataModeCombo, resources.GetString("m_dataModeCombo.ToolTip"));
            this.m_dataModeCombo.SelectedIndexChanged += new System.EventHandler(this.m_dataModeCombo_SelectedIndexChanged);
            // 
            // m_btnSearch
            // 
            resources.ApplyResources(this.m_btnSearch, "m_btnSearch");
            this.m_btnSearch.FlatAppearance.BorderSize = 0;
            this.m_btnSearch.Name = "m_btnSearch";
            this.m_btnSearch.UseVisualStyleBackColor = true;
            this.m_btnSearch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.M_btnSearch_MouseDown);
            this.m_btnSearch.Click += new System.EventHandler(this.m_btnSearch_Click);
            // 
            // m_menuStripChevron
            // 
            this.m_menuStripChevron.Name = "m_menuStripChevron";
            resources.ApplyResources(this.m_menuStripChevron, "m_menuStripChevron");
            this.m_menuStripChevron.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.m_menuStripChevron_ItemClicked);
            // 
            // PnPDataGridMainFrame
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_btnSearch);
            this.Controls.Add(this.m_dataModeCombo);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.m_dataGridPanel);
            this.Name = "PnPDataGridMainFrame";
            this.Load += new System.EventHandler(this.PnIDDataGridControl_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.PnPDataGridMainFrame_HelpRequested);
            this.m_toolStripImport.ResumeLayout(false);
            this.m_toolStripImport.PerformLayout();
            this.m_toolStripExport.ResumeLayout(false);
            this.m_toolStripExport.PerformLayout();
            this.m_dataGridPanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.ToolStrip m_toolStripImport;
        private System.Windows.Forms.ToolStripButton m_toolBtnImport;
        private System.Windows.Forms.ToolStrip m_toolStripExport;
        private System.Windows.Forms.ToolStripButton m_toolBtnZoom;
        private System.Windows.Forms.ToolStripButton m_toolBtnClearFilter;
        private System.Windows.Forms.ToolStripButton m_toolBtnHideBlank;
        private System.Windows.Forms.ToolStripButton m_toolBtnShowSelected;
        private System.Windows.Forms.Panel m_dataGridPanel;
        private PnPDataGridViewControl m_gridView;
        private System.Windows.Forms.Splitter splitter1;
        private PnPTreeViewControl m_treeView;
        private System.Windows.Forms.ToolStripButton m_toolBtnExport;
        private System.Windows.Forms.ToolStripLabel m_currentValueToolStripLabel;
        private System.Windows.Forms.ToolStripButton m_toolBtnRefresh;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton m_toolBtnPrint;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton m_toolBtnFilter;
        private System.Windows.Forms.ToolStripButton m_toolBtnAccept;
        private System.Windows.Forms.ToolStripButton m_toolBtnReject;
        private System.Windows.Forms.ToolStripButton m_toolBtnAcceptAll;
        private System.Windows.Forms.ToolStripButton m_toolBtnRejectAll;
        private System.Windows.Forms.ToolStripButton m_toolBtnRevCloud;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.Panel panel1;
        private DataModeSelectionCombo m_dataModeCombo;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ToolStripButton m_toolBtnSyncSymbols;
        private System.Windows.Forms.TextBox m_textBoxSearch;
        private System.Windows.Forms.Button m_btnChevron;
        private System.Windows.Forms.Button m_btnSearch;
        private System.Windows.Forms.ContextMenuStrip m_menuStripChevron;
    }
}
