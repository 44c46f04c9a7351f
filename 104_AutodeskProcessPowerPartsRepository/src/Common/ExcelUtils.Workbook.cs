using ClosedXML.Excel;

namespace Autodesk.ProcessPower.Common
{
    public static partial class ExcelUtils
    {
        /// <summary>The workbook of an Excel file, read into memory (whether to write it back is the caller's: it saves it).</summary>
        public static XLWorkbook GetWorkbook(string filePath, bool bReadWrite)
        {
            return new XLWorkbook(filePath);
        }

        /// <summary>The workbook's sheet names, in order.</summary>
        public static List<string> GetSheets(XLWorkbook workbook)
        {
            return workbook.Worksheets.Select(ws => ws.Name).ToList();
        }
    }
}
