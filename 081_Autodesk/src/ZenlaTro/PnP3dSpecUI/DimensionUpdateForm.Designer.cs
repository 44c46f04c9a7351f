using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnIDSpecUI;
using Autodesk.ProcessPower.P3dUI;
using System.Collections.Generic;

using Autodesk.AutoCAD.EditorInput;
using sysSize = System.Drawing.Size;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnPCommonUiUtils;
using Autodesk.ProcessPower.PnPUtilMgd;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPDataObjects;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dSpecUI
{
    public class DimensionUpdateForm : System.Windows.Forms.UserControl
    {
        private Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> m_dataSource;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView m_gridView;
        private System.Windows.Forms.Button m_btnUpdateParts;
        private System.Windows.Forms.Button m_btnHelp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel m_SelectAllLinkLabel;

        #region ControlMethod
        
        public DimensionUpdateForm(Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> results)
        {
            // This call is required by the windows form designer.
            InitializeComponent();
            LoadDataGridView(results);
            m_gridView.CellContentClick += new DataGridViewCellEventHandler(gridView_CellContentClick);
        }

        public void LoadDataGridView(Dictionary<PnP3dSpecCheckKey, PnP3dSpecCheckValue> results)
        {
            m_dataSource = results;
            InitializeDataGridView();
        }

        #endregion

        #region Form Initialization

        public void InitializeDataGridView()
        {
            MakeDataGridViewColumns();
            MakeDataGridViewRows();
        }

        private void MakeDataGridViewColumns()
        {
            m_gridView.Rows.Clear();
            m_gridView.Columns.Clear();

            m_gridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            m_gridView.ColumnHeadersDefaultCellStyle.BackColor = Color.LightGray;
            m_gridView.BackgroundColor = SystemColors.Control;
            m_gridView.RowHeadersVisible = true;
            m_gridView.AllowUserToAddRows = false;

            for (int i = 0; i < (int) DimensionUpdateColumnIndex.MaxNum_DimensionUpdateColumn; i++)
            {
                DataGridViewColumn column = DimensionUpdateDlgHelper.MakeDataGridViewColumn((DimensionUpdateColumnIndex) i);
                column.Name = DimensionUpdateDlgHelper.GetColumnName((DimensionUpdateColumnIndex)i);
                m_gridView.Columns.Add(column);
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
        }

        private void MakeDataGridViewRows()
        {
            ArrayList dimensionUpdateRowList = DimensionUpdateDlgHelper.GetDimensionUpdateRows(m_dataSource);
            
            for (int i = 0; i < dimensionUpdateRowList.Count; i++)
            {
                DimensionUpdateRow oDimensionRow = dimensionUpdateRowList[i] as DimensionUpdateRow;
                DataGridViewRow newRow = DimensionUpdateDlgHelper.ConstructGridRowFromDimensionUpdateRow();
                m_gridView.Rows.Add(newRow);
                DimensionUpdateDlgHelper.AssignValueForGridRow(oDimensionRow, m_gridView.Rows[i]);
                if (!oDimensionRow.IsUpdatePartsEnabled)
                { 
                    MarkUpdatedRowReadonly(m_gridView.Rows[i]);
                }
                RefreshReadonlyStatus(m_gridView.Rows[i]);
            }
        }

        private void RefreshReadonlyStatus(DataGridViewRow newRow)
        {
            if (newRow == null)
                return;

            newRow.Cells[(int)DimensionUpdateColumnIndex.ePartLongDesc].ReadOnly = true;
            newRow.Cells[(int)DimensionUpdateColumnIndex.eSpecName].ReadOnly = true;
        }

        private void gridView_CellContentClick(Object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == (int)DimensionUpdateColumnIndex.eShowParts)
            {
                PnP3dSpecUIHelper.ShowParts(m_gridView.Rows[e.RowIndex].Tag as DimensionUpdateRow);
            }
        }
        
        #endregion

        #region EventHandler

        private void m_btnUpdateParts_Click(object sender, EventArgs e)
        {
            SubmitCurrentEditingCell(m_gridView);
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // Lock the current document.
                using (doc.LockDocument())
                {
                    List<DataGridViewRow> updatedRowList = new List<DataGridViewRow>();
                    foreach (DataGridViewRow row in m_gridView.Rows)
                    {
                        if (row.Cells[(int)DimensionUpdateColumnIndex.eUpdateParts].Value.ToString() == Boolean.TrueString)
                        {
                            updatedRowList.Add(row);
                            DimensionUpdateRow dimensionUpdateRow = row.Tag as DimensionUpdateRow;
                            foreach (object item in dimensionUpdateRow.PartIdArray)
                            {
                                PnP3dSpecUIHelper.UpdateGraphicData(item as PnP3dSpecCheckValueItem);
                            }
                        }
                    }
                    MarkUpdatedRowReadonly(updatedRowList);
                }
                Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
            }
        }

        // submit the current editing cell.
        private void SubmitCurrentEditingCell(DataGridView dataGridView)
        {
            if (dataGridView != null)
            {
                DataGridViewCell cell = dataGridView.CurrentCell;
                if (cell != null && cell.IsInEditMode)
                {
                    dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            }
        }

        private void MarkUpdatedRowReadonly(List<DataGridViewRow> updatedRowList)
        {
            foreach (DataGridViewRow row in updatedRowList)
            {
                MarkUpdatedRowReadonly(row);
            }
        }

        private void MarkUpdatedRowReadonly(DataGridViewRow gridRow)
        {
            DataGridViewCheckBoxCell checkboxCell = gridRow.Cells[(int)DimensionUpdateColumnIndex.eUpdateParts] as DataGridViewCheckBoxCell;
            if (checkboxCell == null)
                return;

            DimensionUpdateRow oUpdateRow = gridRow.Tag as DimensionUpdateRow;
            if (oUpdateRow != null && !(oUpdateRow.IsUpdatePartsEnabled))
                checkboxCell.ToolTipText = oUpdateRow.SpecDescription;
            else
                checkboxCell.ToolTipText = LocalResources.IDS_HASBEENUPDATEDTOPARTS;
            checkboxCell.Value = false;
            checkboxCell.Style.BackColor = SystemColors.InactiveBorder;
            gridRow.ReadOnly = true;
            gridRow.Visible = true;

        }

        private void m_SelectAllLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            foreach (DataGridViewRow gridRow in m_gridView.Rows)
            {
                if (!(gridRow.Cells[(int)DimensionUpdateColumnIndex.eUpdateParts].ReadOnly))
                {
                    gridRow.Cells[(int)DimensionUpdateColumnIndex.eUpdateParts].Value = true;
                }
            }
        }

        private void m_btnHelp_Click(object sender, EventArgs e)
        {
            HelpHookup.InvokeHelp(HelpHookup.PNP3D_TOPIC_ID_SPECUI_DIMENSIONALSPECUPDATEDIALOG);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DimensionUpdateForm));
            this.m_gridView = new System.Windows.Forms.DataGridView();
            this.m_btnUpdateParts = new System.Windows.Forms.Button();
            this.m_btnHelp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.m_SelectAllLinkLabel = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_gridView
            // 
            resources.ApplyResources(this.m_gridView, "m_gridView");
            this.m_gridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_gridView.Name = "m_gridView";
            // 
            // m_btnUpdateParts
            // 
            resources.ApplyResources(this.m_btnUpdateParts, "m_btnUpdateParts");
            this.m_btnUpdateParts.Name = "m_btnUpdateParts";
            this.m_btnUpdateParts.UseVisualStyleBackColor = true;
            this.m_btnUpdateParts.Click += new System.EventHandler(this.m_btnUpdateParts_Click);
            // 
            // m_btnHelp
            // 
            resources.ApplyResources(this.m_btnHelp, "m_btnHelp");
            this.m_btnHelp.Name = "m_btnHelp";
            this.m_btnHelp.UseVisualStyleBackColor = true;
            this.m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // m_SelectAllLinkLabel
            // 
            resources.ApplyResources(this.m_SelectAllLinkLabel, "m_SelectAllLinkLabel");
            this.m_SelectAllLinkLabel.LinkColor = System.Drawing.Color.Blue;
            this.m_SelectAllLinkLabel.Name = "m_SelectAllLinkLabel";
            this.m_SelectAllLinkLabel.TabStop = true;
            this.m_SelectAllLinkLabel.VisitedLinkColor = System.Drawing.Color.Blue;
            this.m_SelectAllLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_SelectAllLinkLabel_LinkClicked);
            // 
            // DimensionUpdateForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_SelectAllLinkLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_btnHelp);
            this.Controls.Add(this.m_btnUpdateParts);
            this.Controls.Add(this.m_gridView);
            this.Name = "DimensionUpdateForm";
            ((System.ComponentModel.ISupportInitialize)(this.m_gridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
