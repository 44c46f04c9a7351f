/*
 * Exports a DataTable as a sheet. GetPropertyNames returns a copy of the column list given to the
 * constructor, and GetRows turns each table row into text in that column order. Prepare and Close
 * do nothing, and IsReadOnly always returns false, so no column is locked.
 */
using System.Data;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>A sheet exported from a data table: the named columns of each of its rows, as text.</summary>
    public class PnPExcelSheetExportSource : PnPExportSource
    {
        private readonly List<string> m_columns;

        public PnPExcelSheetExportSource(string sheetName, List<string> columns, DataTable dt)
        {
            SheetName = sheetName;
            m_columns = new List<string>(columns ?? new List<string>());
            DataTable = dt;
        }

        public string SheetName { get; private set; }

        public bool IsFlag { get; set; }

        public DataTable DataTable { get; set; }

        public void Prepare(PnPMap map)
        {
        }

        public List<string> GetPropertyNames()
        {
            return new List<string>(m_columns);
        }

        public List<List<string>> GetRows()
        {
            List<List<string>> rows = new List<List<string>>();
            if (DataTable == null)
                return rows;
            foreach (DataRow row in DataTable.Rows)
                rows.Add(m_columns.Select(c => DataTable.Columns.Contains(c) ? System.Convert.ToString(row[c]) : string.Empty).ToList());
            return rows;
        }

        public bool IsReadOnly(string colname)
        {
            return false;
        }

        public void Close()
        {
        }
    }
}
