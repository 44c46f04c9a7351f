using System.Windows.Forms;

namespace XDbReferenceUI
{
    partial class XDbReferenceManagerControl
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
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.m_tabCtrlSelection = new System.Windows.Forms.TabControl();
            this.m_tabDataSources = new System.Windows.Forms.TabPage();
            this.m_tabClasses = new System.Windows.Forms.TabPage();
            this.m_xDbDataSources = new XDbReferenceUI.XDbDataSources();
            this.m_xDbClassView = new XDbReferenceUI.XDbClassView();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.m_tabCtrlSelection.SuspendLayout();
            this.m_tabDataSources.SuspendLayout();
            this.m_tabClasses.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Margin = new System.Windows.Forms.Padding(2);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.m_tabCtrlSelection);
            this.splitContainer.Panel1MinSize = 205;
            this.splitContainer.Size = new System.Drawing.Size(626, 502);
            this.splitContainer.SplitterDistance = 205;
            this.splitContainer.SplitterWidth = 3;
            this.splitContainer.TabIndex = 0;
            // 
            // m_tabCtrlSelection
            // 
            this.m_tabCtrlSelection.Controls.Add(this.m_tabDataSources);
            this.m_tabCtrlSelection.Controls.Add(this.m_tabClasses);
            this.m_tabCtrlSelection.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tabCtrlSelection.Location = new System.Drawing.Point(0, 0);
            this.m_tabCtrlSelection.Margin = new System.Windows.Forms.Padding(0);
            this.m_tabCtrlSelection.Name = "m_tabCtrlSelection";
            this.m_tabCtrlSelection.SelectedIndex = 0;
            this.m_tabCtrlSelection.Size = new System.Drawing.Size(205, 502);
            this.m_tabCtrlSelection.TabIndex = 0;
            this.m_tabCtrlSelection.Tag = "DataSources";
            this.m_tabCtrlSelection.Selected += new System.Windows.Forms.TabControlEventHandler(this.m_tabCtrlSelection_Selected);
            // 
            // m_tabDataSources
            // 
            this.m_tabDataSources.BackColor = System.Drawing.SystemColors.Control;
            this.m_tabDataSources.Controls.Add(this.m_xDbDataSources);
            this.m_tabDataSources.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_tabDataSources.Location = new System.Drawing.Point(4, 22);
            this.m_tabDataSources.Margin = new System.Windows.Forms.Padding(2);
            this.m_tabDataSources.Name = "m_tabDataSources";
            this.m_tabDataSources.Padding = new System.Windows.Forms.Padding(2);
            this.m_tabDataSources.Size = new System.Drawing.Size(197, 476);
            this.m_tabDataSources.TabIndex = 2;
            this.m_tabDataSources.Text = "Data Sources";
            // 
            // m_tabClasses
            // 
            this.m_tabClasses.BackColor = System.Drawing.SystemColors.Control;
            this.m_tabClasses.Controls.Add(this.m_xDbClassView);
            this.m_tabClasses.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_tabClasses.Location = new System.Drawing.Point(4, 22);
            this.m_tabClasses.Margin = new System.Windows.Forms.Padding(2);
            this.m_tabClasses.Name = "m_tabClasses";
            this.m_tabClasses.Padding = new System.Windows.Forms.Padding(2);
            this.m_tabClasses.Size = new System.Drawing.Size(197, 476);
            this.m_tabClasses.TabIndex = 4;
            this.m_tabClasses.Text = "Property Mapping";
            // 
            // m_xDbDataSources
            // 
            this.m_xDbDataSources.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_xDbDataSources.Location = new System.Drawing.Point(2, 2);
            this.m_xDbDataSources.Margin = new System.Windows.Forms.Padding(2);
            this.m_xDbDataSources.Name = "m_xDbDataSources";
            this.m_xDbDataSources.SelectedItem = null;
            this.m_xDbDataSources.Size = new System.Drawing.Size(193, 472);
            this.m_xDbDataSources.TabIndex = 0;
            this.m_xDbDataSources.DataSourceDeleted += new XDbReferenceUI.DataSourceDeletedHandler(this.xDbDataSources1_DataSourceDeleted);
            this.m_xDbDataSources.DataSourceSelected += new XDbReferenceUI.DataSourceSelectedHandler(this.xDbDataSources1_DataSourceSelected);
            // 
            // m_xDbClassView
            // 
            this.m_xDbClassView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_xDbClassView.Location = new System.Drawing.Point(2, 2);
            this.m_xDbClassView.Margin = new System.Windows.Forms.Padding(2);
            this.m_xDbClassView.Name = "m_xDbClassView";
            this.m_xDbClassView.SelectedItem = null;
            this.m_xDbClassView.Size = new System.Drawing.Size(193, 472);
            this.m_xDbClassView.TabIndex = 0;
            this.m_xDbClassView.Tag = "ClassDefinitions";
            this.m_xDbClassView.ClassSelected += new XDbReferenceUI.ClassSelectedHandler(this.m_xDbClassView_ClassSelected);
            // 
            // XDbReferenceManagerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "XDbReferenceManagerControl";
            this.Size = new System.Drawing.Size(626, 502);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.m_tabCtrlSelection.ResumeLayout(false);
            this.m_tabDataSources.ResumeLayout(false);
            this.m_tabClasses.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private SplitContainer splitContainer;
        private TabControl m_tabCtrlSelection;
        private TabPage m_tabDataSources;
        private XDbDataSources m_xDbDataSources;
        private TabPage m_tabClasses;
        private XDbClassView m_xDbClassView;
    }
}
