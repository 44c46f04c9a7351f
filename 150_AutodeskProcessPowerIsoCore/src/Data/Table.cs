using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;
using Autodesk.ProcessPower.Iso.Core;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// The tables of a drawing as computed from the model: one table info per table type (scheme,
    /// position, styles) and the sub-tables (one per group of rows) that fill them.
    /// </summary>
    public class Table : Component
    {
        private readonly List<SubTable> m_subTables = new List<SubTable>();
        private readonly List<TableInfo> m_tableInfos = new List<TableInfo>();

        public Table()
        {
        }

        public Table(Vector3d normal)
        {
            NormalVector = normal;
        }

        public IEnumerable<SubTable> SubTables => m_subTables;

        public IEnumerable<TableInfo> TableInfos => m_tableInfos;

        public bool AllowOverflow { get; set; }

        public OverflowSheet OverflowSheet { get; set; }

        public double Width { get; set; }

        public double MaxHeight { get; set; }

        /// <summary>
        /// The height a table takes with no rows: title and header.
        /// </summary>
        public double MinimumTableHeight { get; set; }

        public void AddSubTables(IEnumerable<SubTable> subTables) => m_subTables.AddRange(subTables);

        public void AddTableInfo(TableInfo tableInfo) => m_tableInfos.Add(tableInfo);

        public void CopyFrom(Table other)
        {
            Start = other.Start;
            End = other.End;
            NormalVector = other.NormalVector;
            AllowOverflow = other.AllowOverflow;
            OverflowSheet = other.OverflowSheet;
            MaxHeight = other.MaxHeight;
            MinimumTableHeight = other.MinimumTableHeight;
            LayerName = other.LayerName;
            m_subTables.Clear();
            m_subTables.AddRange(other.m_subTables);
            m_tableInfos.Clear();
            m_tableInfos.AddRange(other.m_tableInfos);
        }

        /// <summary>
        /// The file a scheme's tables are exported to: the prefix, the drawing's name and the
        /// suffix, in the output folder, with the extension of the file type.
        /// </summary>
        public static string GetExportFileName(TableScheme scheme, string outputPath, string fileName)
        {
            var naming = scheme.ExportToFile.ExportFileNaming;
            string name = (naming.Prefix ?? string.Empty) + Path.GetFileNameWithoutExtension(fileName) + (naming.Suffix ?? string.Empty);
            string ext = scheme.ExportToFile.ExportFileType == ExportFileType.Xml ? ".xml" : ".csv";
            return Path.Combine(outputPath ?? string.Empty, name + ext);
        }

        /// <summary>
        /// Writes the cells of the drawing's tables to the file, row by row: comma separated values
        /// or an XML document of tables, rows and cells. Nothing is written for tables with no
        /// cells unless forced.
        /// </summary>
        public static void ExportTable(Database db, IEnumerable<ObjectId> ids, ExportFileType fileType, string destination, bool forceOnEmpty, ILogger log)
        {
            var tables = new List<List<string[]>>();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (var id in ids)
                {
                    if (!(tr.GetObject(id, OpenMode.ForRead) is Autodesk.AutoCAD.DatabaseServices.Table table))
                        continue;
                    var rows = new List<string[]>();
                    for (int r = 0; r < table.Rows.Count; r++)
                    {
                        var cells = new string[table.Columns.Count];
                        for (int c = 0; c < cells.Length; c++)
                            cells[c] = table.Cells[r, c].TextString ?? string.Empty;
                        rows.Add(cells);
                    }
                    tables.Add(rows);
                }
                tr.Commit();
            }
            if (!forceOnEmpty && tables.All(t => t.Count == 0))
            {
                log?.Message(LogLevel.Warning, "No table data to export to " + destination);
                return;
            }
            if (fileType == ExportFileType.Xml)
            {
                new XElement("Tables", tables.Select(t => new XElement("Table",
                    t.Select(r => new XElement("Row", r.Select(c => new XElement("Cell", c))))))).Save(destination);
            }
            else
            {
                var sb = new StringBuilder();
                foreach (var t in tables)
                    foreach (var r in t)
                        sb.AppendLine(string.Join(",", r.Select(Quote)));
                File.WriteAllText(destination, sb.ToString());
            }
        }

        private static string Quote(string value) =>
            value.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// One table type's placement and style in a drawing, and the range of sub-tables it shows.
    /// </summary>
    public class TableInfo
    {
        private List<TableRowStyle> m_rowStyles = new List<TableRowStyle>();

        public string Name { get; set; }
        public TableType Type { get; set; }
        public string Title { get; set; }
        public string SchemeName { get; set; }
        public string TemplateName { get; set; }
        public string StyleName { get; set; }
        public string CombinationName { get; set; }
        public bool Combined { get; set; }
        public double CombinedHeight { get; set; }
        public int Order { get; set; }
        public LayoutOption LayoutOption { get; set; }
        public TableDirection Direction { get; set; }
        public Point3d StartPoint { get; set; }
        public Point3d TableStartPoint { get; set; }
        public double Spacing { get; set; }
        public double InternalSpacing { get; set; }
        public double MaxHeight { get; set; }
        public bool AutoWidth { get; set; }
        public bool SingleTable { get; set; }
        public bool MoreTables { get; set; }

        /// <summary>
        /// The table's layout or style was not found; it is skipped.
        /// </summary>
        public bool Bad { get; set; }

        public RowType BlankRowType { get; set; }
        public int FirstSubTable { get; set; }
        public int LastSubTable { get; set; }
        public ExportFileType ExportFileType { get; set; }
        public string ExportFileNamePrefix { get; set; }
        public string ExportFileNameSuffix { get; set; }

        public List<TableRowStyle> RowStyles => m_rowStyles;

        public void SetRowStyles(IEnumerable<TableRowStyle> rowStyles) => m_rowStyles = rowStyles?.ToList() ?? new List<TableRowStyle>();
    }

    /// <summary>
    /// The rows of one group in a table: an optional title row and header row, then the data,
    /// kept flat row by row, and blank rows from BlankRowStartIndex on.
    /// </summary>
    public class SubTable
    {
        private List<string> m_columnHeaders = new List<string>();
        private List<double> m_columnWidths = new List<double>();
        private List<string> m_columnAlignments = new List<string>();
        private List<TableRowStyle> m_columnStyles = new List<TableRowStyle>();
        private List<string> m_data;

        public string Title { get; set; }
        public string TableTypeName { get; set; }
        public string GroupName { get; set; }
        public string GroupDispName { get; set; }
        public bool TitleVisible { get; set; }
        public bool HeaderVisible { get; set; }
        public int NumRows { get; set; }
        public int NumDataColumns { get; set; }
        public int BlankRowStartIndex { get; set; } = -1;

        private int? m_numColumns;

        /// <summary>
        /// As set, else the most of the data, width and header columns.
        /// </summary>
        public int NumColumns
        {
            get => m_numColumns ?? Math.Max(NumDataColumns, Math.Max(m_columnWidths.Count, m_columnHeaders.Count));
            set => m_numColumns = value;
        }

        public IEnumerable<string> ColumnHeaders => m_columnHeaders;
        public IEnumerable<double> ColumnWidths => m_columnWidths;
        public IEnumerable<string> ColumnAlignments => m_columnAlignments;
        public IEnumerable<TableRowStyle> ColumnStyles => m_columnStyles;
        public IEnumerable<string> Data => m_data;

        private bool? m_noData;

        /// <summary>
        /// As set, else whether the sub-table holds no data rows.
        /// </summary>
        public bool NoData
        {
            get => m_noData ?? (m_data == null || m_data.Count == 0);
            set => m_noData = value;
        }

        public bool HasBlankRows() => BlankRowStartIndex >= 0;

        public void SetColumnHeaders(IEnumerable<string> headers) => m_columnHeaders = headers?.ToList() ?? new List<string>();
        public void SetColumnWidths(IEnumerable<double> widths) => m_columnWidths = widths?.ToList() ?? new List<double>();
        public void SetColumnAlignments(IEnumerable<string> alignments) => m_columnAlignments = alignments?.ToList() ?? new List<string>();
        public void SetColumnStyles(IEnumerable<TableRowStyle> styles) => m_columnStyles = styles?.ToList() ?? new List<TableRowStyle>();
        public void SetData(IEnumerable<string> data) => m_data = data?.ToList();

        private int FirstDataRow => (TitleVisible ? 1 : 0) + (HeaderVisible ? 1 : 0);

        public bool IsTitleRowShown(int start, int end) => TitleVisible && start <= 0 && end >= 0;

        public bool IsHeaderRowShown(int start, int end)
        {
            int header = TitleVisible ? 1 : 0;
            return HeaderVisible && start <= header && end >= header;
        }

        /// <summary>
        /// The data rows that the sub-table rows from start to end hold.
        /// </summary>
        public void GetDataRowIndex(int start, int end, ref int dataStart, ref int dataEnd)
        {
            dataStart = Math.Max(0, start - FirstDataRow);
            dataEnd = end - FirstDataRow;
        }
    }

    public class TableRowStyle
    {
        public TableRowStyle(RowType rowType, string styleName)
        {
            RowType = rowType;
            StyleName = styleName;
        }

        public TableRowStyle(RowType rowType, string styleName, int column) : this(rowType, styleName)
        {
            ColumnIndex = column;
        }

        public RowType RowType { get; }
        public string StyleName { get; set; }

        /// <summary>
        /// The column the style is for; -1 for a whole row.
        /// </summary>
        public int ColumnIndex { get; } = -1;
    }

    /// <summary>
    /// Names the overflow sheets a table continues on: prefix, a number (or letter) with the
    /// given digits counted from a start, separator and suffix.
    /// </summary>
    public class OverflowSheet
    {
        public OverflowSheet(string prefix, string suffix, AutoLabelOption option, string separator, int numberOfDigits, int startFrom)
        {
            Prefix = prefix;
            Suffix = suffix;
            Option = option;
            Separator = separator;
            NumberOfDigits = numberOfDigits;
            StartFrom = startFrom;
        }

        public string Prefix { get; }
        public string Suffix { get; }
        public AutoLabelOption Option { get; }
        public string Separator { get; }
        public int NumberOfDigits { get; }
        public int StartFrom { get; }

        /// <summary>
        /// The number of the current overflow sheet, counted from zero.
        /// </summary>
        public int CurrentNumber { get; set; }

        public string GenerateLabel(string name)
        {
            int n = StartFrom + CurrentNumber;
            string number = Option == AutoLabelOption.Alphabetic
                ? ToLetters(n)
                : n.ToString(CultureInfo.InvariantCulture).PadLeft(Math.Max(1, NumberOfDigits), '0');
            return name + Separator + Prefix + number + Suffix;
        }

        private static string ToLetters(int n)
        {
            var s = string.Empty;
            for (n = Math.Max(1, n); n > 0; n = (n - 1) / 26)
                s = (char)('A' + (n - 1) % 26) + s;
            return s;
        }
    }
}
