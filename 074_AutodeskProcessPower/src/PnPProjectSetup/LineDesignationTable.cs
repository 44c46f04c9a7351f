using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.ProcessPower.PnP3dIsoUI;
using ClosedXML.Excel;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Shows a sheet of the line data table (LDT) as the iso reads it: the columns named by the header row, and the
    /// rows below it (read only).
    /// </summary>
    public class LineDesignationTable : Form
    {
        private readonly DataGridView m_grid = new DataGridView();

        public LineDesignationTable()
        {
            Text = "Line Designation Table";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(700, 450);
            m_grid.Dock = DockStyle.Fill;
            m_grid.ReadOnly = true;
            m_grid.AllowUserToAddRows = false;
            m_grid.AllowUserToDeleteRows = false;
            Controls.Add(m_grid);
        }

        /// <summary>Fills the grid from the workbook's sheet; headerRow counts from 1.</summary>
        public void setupLDTable(XLWorkbook workbook, string sheetName, int headerRow)
        {
            m_grid.Columns.Clear();
            DataTable table = workbook == null ? null : ISOUIUtils.getLDTDataTable(workbook, sheetName);
            List<string> columns = ISOUIUtils.GetLineTableColumns(table, headerRow);
            if (columns == null)
                return;
            foreach (string column in columns)
                m_grid.Columns.Add(column, column);
            // the table's first row is sheet row 1 only when the header is there (its names became the column names)
            for (int r = headerRow == 1 ? 0 : headerRow - 1; r < table.Rows.Count; r++)
            {
                object[] values = new object[columns.Count];
                for (int c = 0; c < columns.Count && c < table.Columns.Count; c++)
                    values[c] = table.Rows[r][c];
                m_grid.Rows.Add(values);
            }
        }
    }
}
