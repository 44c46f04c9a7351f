/*
 * Shows, in a modal dialog, the project differences given as a dictionary keyed by part name. The
 * static ShowDialog builds the form with that dictionary. The constructor stores it, creates the
 * controls, and then InitializeDataGrid flattens each part's folder and file conflicts into a
 * four-column DataTable through AddDiffToGrid and binds the table to the grid. The Refresh button
 * closes the dialog with OK and Cancel closes it with Cancel, and the result is returned to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PnPProjectManagerUI.Properties;
using Autodesk.ProcessPower.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    using Windows = System.Windows;

    public class frmVaultOutOfSyncResults : Form
    {
        /// <summary>
        /// Keyed by part name; it stays null with the parameterless constructor, and in that case
        /// the grid is never filled.
        /// </summary>
        private Dictionary<string, ProjectDifferences> m_diffs;
        private DataTable m_tab;
        private System.ComponentModel.IContainer components;
        private Label label1;
        private DataGridView m_gvDiffs;
        private Button btn_Refresh;
        private Button btn_Cancel;

        public frmVaultOutOfSyncResults()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="diffs"> New dictionary of part names and project differences</param>
        public frmVaultOutOfSyncResults(Dictionary<string, ProjectDifferences> diffs)
        {
            m_diffs = diffs;
            // This order is required because InitializeDataGrid sets properties on m_gvDiffs,
            // which InitializeComponent creates.
            InitializeComponent();
            InitializeDataGrid();
        }

        /// <summary>
        /// Show dialog method to invoke dialog
        /// </summary>
        /// <param name="diffs"></param>
        /// <returns></returns>
        public static System.Windows.Forms.DialogResult ShowDialog(Dictionary<string, ProjectDifferences> diffs)
        {
            // The form's result comes from the button pressed: Refresh gives OK and Cancel gives
            // Cancel.
            return Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(new frmVaultOutOfSyncResults(diffs));
        }

        internal void InitializeDataGrid()
        {
            // if there are no differences - possibly error
            if (m_diffs == null)
                return;

            // create data table
            System.Data.DataTable tab = new System.Data.DataTable();
            // AddDiffToGrid writes by index, so this column order fixes the mapping 0 Project
            // Part, 1 Name, 2 Type, 3 Status.
            System.Data.DataColumn column = new System.Data.DataColumn("Project Part", typeof(string));
            tab.Columns.Add(column);
            column = new System.Data.DataColumn("Name", typeof(string));
            tab.Columns.Add(column);
            column = new System.Data.DataColumn("Type", typeof(string));
            tab.Columns.Add(column);
            column = new System.Data.DataColumn("Status", typeof(string));
            tab.Columns.Add(column);

            // loop through each part
            // dictionary with key of parts name and project differences
            foreach (KeyValuePair<string, ProjectDifferences> pair in m_diffs)
            {
                string partName = pair.Key;
                ProjectDifferences diffs = pair.Value;

                // add added folders to datagrid
                foreach (PnPSyncConflict conflict in diffs.AddedFolders)
                    AddDiffToGrid(conflict.Data as PnPProjectItem, partName, "Added", tab);

                // add removed folders to datagrid
                foreach (PnPSyncConflict conflict in diffs.RemovedFolders)
                    AddDiffToGrid(conflict.Data as PnPProjectItem, partName, "Removed", tab);

                // add updated (modified) folders to datagrid
                foreach (PnPSyncConflict conflict in diffs.UpdatedFolders)
                    AddDiffToGrid(conflict.Data as PnPProjectItem, partName, "Modified", tab);

                // add added files to datagrid
                foreach (PnPSyncConflict conflict in diffs.AddedFiles)
                    AddDiffToGrid(conflict.Data as PnPProjectItem, partName, "Added", tab);

                // add removed files to datagrid
                foreach (PnPSyncConflict conflict in diffs.RemovedFiles)
                    AddDiffToGrid(conflict.Data as PnPProjectItem, partName, "Remove", tab);

                // add updated (modified) files to datagrid
                foreach (PnPSyncConflict conflict in diffs.UpdatedFiles)
                    AddDiffToGrid(conflict.Data as PnPProjectItem, partName, "Modified", tab);

                m_tab = tab;

                // The grid only displays rows; its columns are generated from the table's four
                // columns.
                m_gvDiffs.AllowUserToAddRows = false;
                m_gvDiffs.AllowUserToDeleteRows = false;
                m_gvDiffs.AutoGenerateColumns = true;
                m_gvDiffs.DataSource = tab;
            }

        }

        /// <summary>
        /// Adds one row. When item is neither a folder nor a file, including null from a failed
        /// cast, Name and Type stay empty and only the part and status are set.
        /// </summary>
        private void AddDiffToGrid(PnPProjectItem item, string partname, string state, DataTable tab)
        {
            DataRow row = tab.NewRow();
            if (item is PnPProjectFolder folder)
            {
                row[1] = folder.RelativeFolderPath;
                row[2] = "Folder";
            }

            if (item is PnPProjectFile file)
            {
                row[1] = file.RelativeFileName;
                row[2] = "File";
            }

            row[0] = partname;
            row[3] = state;
            tab.Rows.Add(row);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposal of components happens only on an explicit Dispose call, not when called
            // from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, sizes and captions come from the form's resources through ApplyResources;
        /// AcceptButton and CancelButton map Enter to Refresh and Esc to Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVaultOutOfSyncResults));
            this.label1 = new System.Windows.Forms.Label();
            this.m_gvDiffs = new System.Windows.Forms.DataGridView();
            this.btn_Refresh = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_gvDiffs)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_gvDiffs
            // 
            resources.ApplyResources(this.m_gvDiffs, "m_gvDiffs");
            this.m_gvDiffs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_gvDiffs.Name = "m_gvDiffs";
            this.m_gvDiffs.RowTemplate.Height = 24;
            // 
            // btn_Refresh
            // 
            resources.ApplyResources(this.btn_Refresh, "btn_Refresh");
            this.btn_Refresh.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_Refresh.Name = "btn_Refresh";
            this.btn_Refresh.UseVisualStyleBackColor = true;
            // 
            // btn_Cancel
            // 
            resources.ApplyResources(this.btn_Cancel, "btn_Cancel");
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // frmVaultOutOfSyncResults
            // 
            this.AcceptButton = this.btn_Refresh;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Cancel;
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_Refresh);
            this.Controls.Add(this.m_gvDiffs);
            this.Controls.Add(this.label1);
            this.Name = "frmVaultOutOfSyncResults";
            ((System.ComponentModel.ISupportInitialize)(this.m_gvDiffs)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
