/*
 * Shows exactly two rows for comparing two connectors: the source first, then the target.
 * InitializeDataContext clears both the data and the view model's cached models, so both rows are
 * built from fresh queries. IndicateCurrentDrawing depends on that order, adding drawing labels to
 * the first cell of rows 0 and 1, so it must run after the grid rows are made.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Autodesk.ProcessPower.Runtime;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnPProjectManager;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    using Properties;

    class OPCMismatchUIGrid : BaseOPCListGrid
    {
        private int m_targetId;
        public string drawingName;

        public OPCMismatchUIGrid(int opcSourceId, int opcTargetId, DataGridView gridView, OPCViewModel ovm) : base(opcSourceId, gridView, ovm)
        {
            m_targetId = opcTargetId;
        }

        protected override List<Tuple<string,string>> GetProperties()
        {
            return GetUIProperties();
        }

        protected override void InitializeDataContext()
        {
            // Clearing the models means no values cached by an earlier load are reused for these
            // two rows.
            DataContext.Clear();
            ViewModel.ClearModels();
            
            OPCListDataRow sourceDataRow = CreateOPCListDataRow(m_sourceId);
            sourceDataRow.IsSource = true;
            OPCListDataRow targetDataRow = CreateOPCListDataRow(m_targetId);

            DataContext.Add(sourceDataRow);
            DataContext.Add(targetDataRow);
        }

        public void IndicateCurrentDrawing()
        {
            // indicate which drawing the target is residing in, either current or another one
            OPCDataGridView.Rows[0].Cells[0].Value += Properties.Resources.IDS_VIEWCONNECTED_CURRENT_DRAWING;
            OPCDataGridView.Rows[1].Cells[0].Value += Properties.Resources.IDS_VIEWCONNECTED_CONNECTED_DRAWING;
            OPCDataGridView.Rows[0].Selected = false;
        }

        public void InitializeDrawingName()
        {
            // Builds a separate row for the target to read its drawing name into drawingName.
            OPCListDataRow targetDataRow = CreateOPCListDataRow(m_targetId);
            drawingName = GetDataRowPropertyValue(targetDataRow, GetProperty("Dwg Name", DRAWINGCATEGORY));
        }
    }
}
