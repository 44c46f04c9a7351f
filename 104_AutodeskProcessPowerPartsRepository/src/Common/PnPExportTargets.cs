using System.Collections.Specialized;
using System.Text;
using ClosedXML.Excel;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>An Excel workbook file taking one or more sheets.</summary>
    public class PnPExcelMultiSheetExportTarget : PnPExportTarget
    {
        public PnPExcelMultiSheetExportTarget(string filePath, string sheet)
            : base(filePath)
        {
            Sheets = new StringCollection { sheet };
        }

        public PnPExcelMultiSheetExportTarget(string filePath, StringCollection sheets)
            : base(filePath)
        {
            Sheets = sheets;
        }

        public StringCollection Sheets { get; private set; }
    }

    /// <summary>
    /// A comma separated text file taking one sheet: the column names on the first line, then a line a row
    /// (a field holding a comma, a quote or a line break in double quotes, its quotes doubled).
    /// </summary>
    public class PnPCsvExportTarget : PnPExportTarget
    {
        public PnPCsvExportTarget(string filePath)
            : base(filePath)
        {
        }

        public override void Save(IXLWorkbook wb, string filePath)
        {
            WriteSheet(wb.Worksheets.First(), filePath);
        }

        protected static void WriteSheet(IXLWorksheet ws, string filePath)
        {
            int lastColumn = ws.Row(PnPExportManager.HeaderRow).LastCellUsed()?.Address.ColumnNumber ?? 0;
            int lastRow = Math.Max(ws.LastRowUsed()?.RowNumber() ?? 0, PnPExportManager.HeaderRow);
            StringBuilder text = new StringBuilder();
            for (int r = PnPExportManager.HeaderRow; r <= lastRow; r++)
            {
                for (int c = 1; c <= lastColumn; c++)
                {
                    if (c > 1)
                        text.Append(',');
                    string value = ws.Cell(r, c).GetString();
                    text.Append(value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"");
                }
                text.Append("\r\n");
            }
            File.WriteAllText(filePath, text.ToString(), Encoding.UTF8);
        }
    }

    /// <summary>Comma separated text files, one a sheet: a single sheet goes to the file itself, several each to the file's name plus the sheet's name.</summary>
    public class PnPCsvMultiSheetExportTarget : PnPCsvExportTarget
    {
        public PnPCsvMultiSheetExportTarget(string filePath, StringCollection sheets)
            : base(filePath)
        {
            Sheets = sheets;
        }

        public StringCollection Sheets { get; private set; }

        public override void Save(IXLWorkbook wb, string filePath)
        {
            if (wb.Worksheets.Count == 1)
            {
                WriteSheet(wb.Worksheets.First(), filePath);
                return;
            }
            string stem = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(filePath)), Path.GetFileNameWithoutExtension(filePath));
            foreach (IXLWorksheet ws in wb.Worksheets)
                WriteSheet(ws, stem + ws.Name + ".csv");
        }
    }

    /// <summary>A sheet of an Excel workbook as an import source: the column names in the header row, the rows below (the layout the export writes).</summary>
    public class PnPExcelSheetImportSource : PnPImportSource
    {
        private readonly XLWorkbook m_workbook;
        private readonly bool m_ownsWorkbook;
        private readonly StringCollection m_propertyNames = new StringCollection();

        public PnPExcelSheetImportSource(string fileName, string sheetName)
            : base(fileName, sheetName)
        {
            m_workbook = new XLWorkbook(fileName);
            m_ownsWorkbook = true;
        }

        public PnPExcelSheetImportSource(string fileName, string sheetName, XLWorkbook workbook)
            : base(fileName, sheetName)
        {
            m_workbook = workbook;
        }

        public override void Prepare(PnPMap map)
        {
            m_propertyNames.Clear();
            Rows.Clear();
            Reset();
            IXLWorksheet ws;
            if (!m_workbook.TryGetWorksheet(SheetName, out ws))
                return;
            PnPClassMap classMap = map == null ? null : map.FindClassPropertyMapByClassName(SheetName);
            int lastColumn = ws.Row(PnPExportManager.HeaderRow).LastCellUsed()?.Address.ColumnNumber ?? 0;
            for (int c = 1; c <= lastColumn; c++)
            {
                string column = ws.Cell(PnPExportManager.HeaderRow, c).GetString();
                PnPPropertyPair pair = classMap == null ? null : classMap.FindPairByExternalPropertyName(column);
                m_propertyNames.Add(pair == null ? column : pair.Name);
            }
            int lastRow = ws.LastRowUsed()?.RowNumber() ?? 0;
            for (int r = PnPExportManager.FirstDataRow; r <= lastRow; r++)
            {
                List<string> row = new List<string>();
                for (int c = 1; c <= lastColumn; c++)
                    row.Add(ws.Cell(r, c).GetString());
                Rows.Add(row);
            }
        }

        public override StringCollection getPropertyNames()
        {
            return m_propertyNames;
        }

        public override void Dispose()
        {
            if (m_ownsWorkbook)
                m_workbook.Dispose();
        }
    }
}
