using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PartsRepository.Specification;
using Autodesk.ProcessPower.PnP3dCustomControlLibrary;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// An export sheet whose rows are taken as text when the source is made; a source with no rows is not exported
    /// (IsValidExportSource).
    /// </summary>
    public abstract class PnP3dEditorExportSource : PnPExportSource
    {
        protected List<string> m_columns = new List<string>();
        protected List<List<string>> m_rows = new List<List<string>>();

        public string SheetName { get; protected set; }
        public bool IsFlag { get; set; }
        public DataTable DataTable { get; set; }

        public bool IsValidExportSource()
        {
            return m_columns.Count > 0 && m_rows.Count > 0;
        }

        public void Prepare(PnPMap map)
        {
        }

        public List<string> GetPropertyNames()
        {
            return new List<string>(m_columns);
        }

        public List<List<string>> GetRows()
        {
            return m_rows;
        }

        public bool IsReadOnly(string colname)
        {
            return true;
        }

        public void Close()
        {
        }
    }

    /// <summary>
    /// The spec sheet as the editor shows it: a separator or header row gives its text in the first column, a part
    /// family row its size, description, class and category.
    /// </summary>
    public class PnP3dSpecSheetExportSource : PnP3dEditorExportSource
    {
        public PnP3dSpecSheetExportSource(ArrayList rows)
        {
            SheetName = Properties.Resources.IDS_EXPORT_SPECSHEET;
            m_columns.AddRange(new[] { "Size", "Description", "Class", "Category" });
            if (rows == null)
                return;
            foreach (SpecSheetEditorRow row in rows.OfType<SpecSheetEditorRow>())
            {
                if (string.IsNullOrEmpty(row.PartFamilyId))
                    m_rows.Add(new List<string> { row.Text ?? string.Empty, string.Empty, string.Empty, string.Empty });
                else
                    m_rows.Add(new List<string> { row.Size, row.LongDesc, row.ClassName, row.CategoryName });
            }
        }
    }

    /// <summary>The spec's parts with their properties (one row each, from the spec data view), for a reimport.</summary>
    public class PnP3dSpecDataExportSource : PnP3dEditorExportSource
    {
        public PnP3dSpecDataExportSource(PnPDataView specRows, PipePartSpecification spec)
        {
            SheetName = PnP3dExportManager.SpecData;
            if (specRows == null)
                return;
            DataTable = specRows.GetDataTable();
            foreach (DataColumn column in DataTable.Columns)
                m_columns.Add(column.ColumnName);
            foreach (DataRow row in DataTable.Rows)
                m_rows.Add(m_columns.Select(c => row.IsNull(c) ? string.Empty : Convert.ToString(row[c], System.Globalization.CultureInfo.InvariantCulture)).ToList());
        }
    }

    /// <summary>
    /// The branch table as drawn: the header row is the branch sizes (the column head grid), each row starts with its
    /// header size (the row head grid) and holds the symbol text of each cell; the legend (symbol, description; then the notes)
    /// follows below a row titled with the legend caption.
    /// </summary>
    public class PnP3dBrachTableExportSource : PnP3dEditorExportSource
    {
        public PnP3dBrachTableExportSource(string specName, Grid mainGrid, Grid rowHeadGrid, Grid columnHeadGrid,
                                           StringCollection symbolNames, StringCollection symbolDescriptions, string legendNotes, string legendTitle)
        {
            SheetName = Properties.Resources.IDS_EXPORT_BRANCHTABLE;
            List<string> columnHeads = CellTexts(columnHeadGrid).OrderBy(c => c.Key.Value).Select(c => c.Value).ToList();
            if (columnHeads.Count == 0)
                return;
            m_columns.Add(specName ?? string.Empty);
            m_columns.AddRange(columnHeads);

            Dictionary<int, string> rowHeads = CellTexts(rowHeadGrid).ToDictionary(c => c.Key.Key, c => c.Value);
            var cells = CellTexts(mainGrid);
            foreach (int row in rowHeads.Keys.OrderBy(r => r))
            {
                List<string> line = new List<string> { rowHeads[row] };
                for (int col = 0; col < columnHeads.Count; col++)
                {
                    var cell = cells.FirstOrDefault(c => c.Key.Key == row && c.Key.Value == col);
                    line.Add(cell.Value ?? string.Empty);
                }
                m_rows.Add(line);
            }

            if (symbolNames == null || symbolNames.Count == 0)
                return;
            m_rows.Add(new List<string> { legendTitle ?? string.Empty });
            for (int i = 0; i < symbolNames.Count; i++)
            {
                m_rows.Add(new List<string> { symbolNames[i],
                                              symbolDescriptions != null && i < symbolDescriptions.Count ? symbolDescriptions[i] : string.Empty });
            }
            if (!string.IsNullOrEmpty(legendNotes))
                m_rows.Add(new List<string> { legendNotes });
        }

        /// <summary>The text of each text element of the grid (its children, one level of panels down), by (row, column).</summary>
        private static List<KeyValuePair<KeyValuePair<int, int>, string>> CellTexts(Grid grid)
        {
            var cells = new List<KeyValuePair<KeyValuePair<int, int>, string>>();
            if (grid == null)
                return cells;
            foreach (UIElement child in grid.Children)
            {
                string text = TextOf(child);
                if (text == null)
                    continue;
                cells.Add(new KeyValuePair<KeyValuePair<int, int>, string>(
                    new KeyValuePair<int, int>(Grid.GetRow(child), Grid.GetColumn(child)), text));
            }
            return cells;
        }

        private static string TextOf(object element)
        {
            switch (element)
            {
                case TextBlock tb: return tb.Text;
                case TextBox box: return box.Text;
                case ContentControl cc: return cc.Content is string s ? s : TextOf(cc.Content);
                case Panel panel:
                    var texts = panel.Children.Cast<object>().Select(TextOf).Where(t => !string.IsNullOrEmpty(t)).ToList();
                    return texts.Count == 0 ? null : string.Join(" ", texts);
                default: return null;
            }
        }
    }
}
