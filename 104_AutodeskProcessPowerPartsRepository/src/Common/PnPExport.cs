using System.Collections;
using System.Collections.Specialized;
using ClosedXML.Excel;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>What a caller knows about a sheet it exports (layout, validation data) and hands to the export manager.</summary>
    public interface ISheetDescription
    {
        string SheetName { get; set; }
    }

    /// <summary>A sheet of data to export: its property names (the columns) and its rows of values as text.</summary>
    public interface PnPExportSource
    {
        string SheetName { get; }

        /// <summary>A source that only flags the kind of data the workbook holds (its sheet carries no rows).</summary>
        bool IsFlag { get; set; }

        void Prepare(PnPMap map);

        List<string> GetPropertyNames();

        List<List<string>> GetRows();

        /// <summary>Whether a column's cells are locked in a protected sheet.</summary>
        bool IsReadOnly(string colname);

        /// <summary>The table the source's data came from, as its caller hands it on.</summary>
        System.Data.DataTable DataTable { get; set; }

        void Close();
    }

    /// <summary>Where an export goes: a workbook file.</summary>
    public class PnPExportTarget
    {
        public PnPExportTarget(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }

        /// <summary>Writes the workbook to the file; a target of another format overrides it.</summary>
        public virtual void Save(IXLWorkbook wb, string filePath)
        {
            wb.SaveAs(filePath);
        }
    }

    /// <summary>
    /// Writes export sources into a workbook, one sheet each, and saves it to the target's file. A sheet holds a
    /// note row (row 1, which a subclass's DecorateSheet may fill and hide), the column names (row 2) and the
    /// rows from row 3; in a protected sheet only the read-only columns are locked.
    /// </summary>
    public class PnPExportManager
    {
        public const int HeaderRow = 2;
        public const int FirstDataRow = 3;

        private readonly PnPMap m_map;
        private readonly PnPExportTarget m_target;
        private readonly List<PnPExportSource> m_sources = new List<PnPExportSource>();

        public PnPExportManager(PnPMap map, PnPExportTarget target, PnPExportSource source)
        {
            m_map = map;
            m_target = target;
            if (source != null)
                m_sources.Add(source);
        }

        public PnPExportManager(PnPMap map, PnPExportTarget target, ArrayList sources)
        {
            m_map = map;
            m_target = target;
            if (sources != null)
                m_sources.AddRange(sources.OfType<PnPExportSource>());
        }

        /// <summary>
        /// Writes every source (a source with no rows only when bWriteSheetsWithNoData, a flag source always),
        /// each with its sheet's description when one is given, and saves the workbook to the target's file.
        /// </summary>
        public void Export(bool bWriteSheetsWithNoData, Dictionary<string, ISheetDescription> descriptions, bool bProtectSheet)
        {
            using (XLWorkbook wb = new XLWorkbook())
            {
                foreach (PnPExportSource source in m_sources)
                {
                    source.Prepare(m_map);
                    ISheetDescription description = null;
                    if (descriptions != null && source.SheetName != null)
                        descriptions.TryGetValue(source.SheetName, out description);
                    ExportFromRowAndColumns(wb, source, bWriteSheetsWithNoData, description, bProtectSheet);
                }
                if (wb.Worksheets.Count == 0)
                    wb.Worksheets.Add("Sheet1");
                SaveAs(wb, m_target.FilePath);
            }
        }

        public virtual void SaveAs(IXLWorkbook wb, string filePath)
        {
            m_target.Save(wb, filePath);
        }

        public virtual void ExportFromRowAndColumns(IXLWorkbook wb, PnPExportSource source, bool bWriteSheetsWithNoData, ISheetDescription data, bool bProtectSheet = true)
        {
            List<string> columns = source.GetPropertyNames() ?? new List<string>();
            List<List<string>> rows = source.GetRows() ?? RowsOf(source.DataTable, columns);
            if (rows.Count == 0 && !bWriteSheetsWithNoData && !source.IsFlag)
                return;

            IXLWorksheet ws = wb.Worksheets.Add(ExcelUtils.NormalizeSheetName(source.SheetName, wb.Worksheets.Select(s => s.Name), 1));
            for (int c = 0; c < columns.Count; c++)
                ws.Cell(HeaderRow, c + 1).Value = columns[c];
            for (int r = 0; r < rows.Count; r++)
            {
                for (int c = 0; c < rows[r].Count && c < columns.Count; c++)
                    ws.Cell(FirstDataRow + r, c + 1).Value = rows[r][c];
            }
            if (bProtectSheet)
            {
                for (int c = 0; c < columns.Count; c++)
                    ws.Column(c + 1).Style.Protection.SetLocked(source.IsReadOnly(columns[c]));
                ws.Row(HeaderRow).Style.Protection.SetLocked(true);
                ws.Protect();
            }
            DecorateSheet(ws, data);
        }

        /// <summary>The rows of a source that holds them in its data table (053's sources), the columns' values in order.</summary>
        private static List<List<string>> RowsOf(System.Data.DataTable table, List<string> columns)
        {
            if (table == null)
                return new List<List<string>>();
            return table.Rows.Cast<System.Data.DataRow>().Select(r => columns.Select(c => r.IsNull(c) ? string.Empty : r[c].ToString()).ToList()).ToList();
        }

        /// <summary>Adds to a written sheet what its description asks for; the base adds nothing.</summary>
        public virtual void DecorateSheet(IXLWorksheet ws, ISheetDescription sd)
        {
        }
    }

    public static partial class ExcelUtils
    {
        public const int MaxSheetNameLength = 31;

        /// <summary>The names of the workbook file's sheets, in order.</summary>
        public static List<string> GetSheets(string filePath)
        {
            using (XLWorkbook wb = new XLWorkbook(filePath))
                return wb.Worksheets.Select(ws => ws.Name).ToList();
        }

        /// <summary>
        /// A sheet name Excel takes: []:*?/\ become _, at most 31 characters, never empty. With a suffix other
        /// than 0, a name the keys already hold gets "_n" added, n counting up from the suffix until it is new.
        /// </summary>
        public static string NormalizeSheetName(string srcSheetName, IEnumerable<string> keys, int suffix)
        {
            string name = new string((srcSheetName ?? string.Empty).Select(c => "[]:*?/\\".IndexOf(c) >= 0 ? '_' : c).ToArray()).Trim('\'');
            if (name.Length == 0)
                name = "Sheet";
            if (name.Length > MaxSheetNameLength)
                name = name.Substring(0, MaxSheetNameLength);
            if (suffix == 0 || keys == null)
                return name;
            HashSet<string> used = new HashSet<string>(keys, StringComparer.OrdinalIgnoreCase);
            string candidate = name;
            for (int n = suffix; used.Contains(candidate); n++)
            {
                string tail = "_" + n;
                candidate = (name.Length + tail.Length > MaxSheetNameLength ? name.Substring(0, MaxSheetNameLength - tail.Length) : name) + tail;
            }
            return candidate;
        }
    }
}
