using System.Data;
using System.Linq;
using ClosedXML.Excel;

namespace Autodesk.ProcessPower.Common
{
    public static partial class ExcelUtils
    {
        /// <summary>
        /// The sheet's used range as a table named tableName: one text column per sheet column (Column1, Column2, ...)
        /// and one row per sheet row, header rows included; null when the sheet is missing.
        /// </summary>
        public static DataTable GetDataTable(XLWorkbook workbook, string sheetName, string tableName)
        {
            IXLWorksheet sheet;
            if (workbook == null || !workbook.TryGetWorksheet(sheetName, out sheet))
                return null;
            var table = new DataTable(tableName);
            IXLRange range = sheet.RangeUsed();
            if (range == null)
                return table;
            int columns = range.ColumnCount();
            for (int c = 1; c <= columns; c++)
                table.Columns.Add("Column" + c, typeof(string));
            foreach (IXLRangeRow row in range.Rows())
                table.Rows.Add(Enumerable.Range(1, columns).Select(c => (object)row.Cell(c).GetString()).ToArray());
            return table;
        }

        public static DataTable GetDataTable(string filePath, string sheetName, string tableName)
        {
            using (XLWorkbook workbook = GetWorkbook(filePath, false))
                return GetDataTable(workbook, sheetName, tableName);
        }
    }
}
