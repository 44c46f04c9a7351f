// Stands in for DevExpress.XtraReports.UI.XtraReport (DevExpress is not served): a report over a
// data source whose current row the report's cells read from.
using System.Collections;
using System.ComponentModel;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        /// <summary>The rows the report prints: a DataTable, a DataView or any list.</summary>
        public object DataSource { get; set; }

        /// <summary>Index of the row being printed. The stand-in has no print engine walking the
        /// rows, so whoever drives the report sets it.</summary>
        public int CurrentRowIndex { get; set; }

        /// <summary>Value of the named column in the current row, or null when there is no such
        /// row or column.</summary>
        public object GetCurrentColumnValue(string fieldName)
        {
            IList rows = DataSource is IListSource source ? source.GetList() : DataSource as IList;
            if (rows == null || CurrentRowIndex < 0 || CurrentRowIndex >= rows.Count)
                return null;

            object row = rows[CurrentRowIndex];
            PropertyDescriptorCollection columns = rows is ITypedList typed
                ? typed.GetItemProperties(null)
                : TypeDescriptor.GetProperties(row);
            PropertyDescriptor column = columns.Find(fieldName, true);
            return column?.GetValue(row);
        }
    }
}
