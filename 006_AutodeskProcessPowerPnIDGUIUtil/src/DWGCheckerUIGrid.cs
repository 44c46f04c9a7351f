/*
 * Fills a WinForms DataGridView with one two-column row per AnnotationCheckInfo, showing the first
 * key/value pair of its AnnotationDiffList. The constructor only stores the grid and list.
 * InitializeDataGridView applies colours, then rebuilds the rows, and MakeDataGridViewRows alone
 * can refresh rows after DataContext changes.
 */
using Autodesk.Windows;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.PnIDUI;
namespace Autodesk.ProcessPower.PnIDGUIUtil
{
    public class DWGCheckerUIGrid
    {
        public List<AnnotationCheckInfo> DataContext;
        DataGridView annotationDataGridView;
        public void InitializeDataGridView()
        {
            SetColumnStyle();
            MakeDataGridViewRows();
        }

        public DWGCheckerUIGrid(DataGridView dataGridView, List<AnnotationCheckInfo> infos)
        {
            DataContext = infos;
            annotationDataGridView = dataGridView;
        }

        public void SetColumnStyle()
        {
            annotationDataGridView.GridColor = Color.FromArgb(180, 180, 180);
            annotationDataGridView.DefaultCellStyle.BackColor = Color.White;
            annotationDataGridView.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(102, 102, 102);
            annotationDataGridView.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            annotationDataGridView.EnableHeadersVisualStyles = false;
        }
        public void MakeDataGridViewRows()
        {
            // Clearing first makes repeated calls replace rows rather than append duplicates.
            annotationDataGridView.Rows.Clear();
            for (int i = 0; i < DataContext.Count; i++)
            {
                AnnotationCheckInfo anno = DataContext[i];
                List<KeyValuePair<string, string>> annoDifference = anno.AnnotationDiffList;

                DataGridViewRow row = new DataGridViewRow();
                // Rows are built by hand, so the grid must already have at least two columns for
                // Rows.Add to accept them.
                row.Cells.Add(new DataGridViewTextBoxCell());
                row.Cells.Add(new DataGridViewTextBoxCell());
                // Only the first difference is shown; an empty AnnotationDiffList throws here.
                row.Cells[0].Value = annoDifference[0].Key;
                row.Cells[1].Value = annoDifference[0].Value;
                // Tag keeps the source item so a selected row maps back to its data.
                row.Tag = anno;
                annotationDataGridView.Rows.Add(row);
            }
            foreach (DataGridViewRow r in annotationDataGridView.Rows)
            {
                r.Cells[1].Style.Font = new Font(annotationDataGridView.Font, FontStyle.Bold);
            }
            // An empty DataContext leaves no row to select.
            if (annotationDataGridView.Rows.Count > 0)
            {
                annotationDataGridView.Rows[0].Selected = true;
            }
        }
    }
}
