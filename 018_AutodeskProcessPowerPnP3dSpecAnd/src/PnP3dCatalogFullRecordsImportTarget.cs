using System;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PnP3dSpecAndCatalogEditorUI
{
    /// <summary>
    /// A part family's records as exported (one row per part, its PnPID among the columns), as the target of an Excel
    /// reimport: the import compares the workbook's sheet with them, and a changed cell is known by the part's id
    /// (the row's key column) and the column.
    /// </summary>
    public class PnP3dCatalogFullRecordsImportTarget : PnPImportTarget
    {
        private readonly DataTable m_table;
        private int m_current = -1;

        public PnP3dCatalogFullRecordsImportTarget(DataTable table)
        {
            m_table = table ?? new DataTable();
        }

        public void Prepare(PnPMap map)
        {
            m_current = -1;
        }

        public void Finish()
        {
            m_current = -1;
        }

        public void Reset()
        {
            m_current = -1;
        }

        public bool Next()
        {
            if (m_current + 1 >= m_table.Rows.Count)
                return false;
            m_current++;
            return true;
        }

        public string this[string col]
        {
            get { return this[col, m_current]; }
        }

        public string this[int col]
        {
            get { return this[col, m_current]; }
        }

        public string this[int col, int row]
        {
            get { return Text(m_table.Rows[row][col]); }
        }

        public string this[string col, int row]
        {
            get { return m_table.Columns.Contains(col) ? Text(m_table.Rows[row][col]) : string.Empty; }
        }

        public StringCollection getPropertyNames()
        {
            StringCollection names = new StringCollection();
            foreach (DataColumn column in m_table.Columns)
                names.Add(column.ColumnName);
            return names;
        }

        public string GetBoundPropertyName(string propName)
        {
            return propName;
        }

        /// <summary>The part id of the row (its key column) with the column; id -1 when the row has no numeric key.</summary>
        public MapCellKey MakeDiffKey(string keyCol, string colname, int rowIdx)
        {
            int id;
            if (!m_table.Columns.Contains(keyCol) || !int.TryParse(this[keyCol, rowIdx], NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                return new MapCellKey { id = -1, colName = colname };
            return new MapCellKey { id = id, colName = colname };
        }

        private static string Text(object value)
        {
            return value == null || value is DBNull ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
