// Stand-in for the CAD host's table entity and table style (Autodesk.AutoCAD.DatabaseServices.Table / Cell /
// CellRange / TableStyle / TableContent / DataLink): a grid of text cells placed at a point.
using System.Collections;
using System.Collections.Specialized;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum RowType
    {
        Unknown = 0,
        DataRow = 1,
        TitleRow = 2,
        HeaderRow = 4,
    }

    public enum UpdateDirection
    {
        SourceToData = 1,
        DataToSource = 2,
    }

    [Flags]
    public enum UpdateOption
    {
        None = 0,
        SkipFormat = 131072,
    }

    public partial class CellRange
    {
        internal CellRange(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            Table = table;
            TopRow = topRow;
            LeftColumn = leftColumn;
            BottomRow = bottomRow;
            RightColumn = rightColumn;
        }

        internal Table Table { get; }
        public int TopRow { get; }
        public int LeftColumn { get; }
        public int BottomRow { get; }
        public int RightColumn { get; }
        public string Style { get; set; } = string.Empty;
        public double? TextHeight { get; set; }

        public static CellRange Create(Table table, int topRow, int leftColumn, int bottomRow, int rightColumn) =>
            new CellRange(table, topRow, leftColumn, bottomRow, rightColumn);
    }

    public sealed partial class CellContent
    {
        public string TextString { get; set; } = string.Empty;
    }

    public sealed class Cell : CellRange
    {
        private readonly CellContentsCollection m_contents = new CellContentsCollection { new CellContent() };

        internal Cell(Table table, int row, int column) : base(table, row, column, row, column) { }

        public CellContentsCollection Contents => m_contents;
        public string TextString { get => m_contents[0].TextString; set { Table.AssertWriteEnabled(); m_contents[0].TextString = value ?? string.Empty; } }
        public object Value { get => TextString; set => TextString = Convert.ToString(value); }
        public ObjectId DataLink { get; set; }

        /// <summary>The merged range holding this cell; null when the cell is not merged.</summary>
        public CellRange GetMergeRange() => Table.Merges.At(TopRow, LeftColumn);

        /// <summary>A cell's data link here holds no source data, so an update leaves the cell as it is.</summary>
        public void UpdateDataLink(UpdateDirection direction, UpdateOption option) => Table.AssertWriteEnabled();
    }

    public sealed partial class CellCollection
    {
        private readonly Table m_table;

        internal CellCollection(Table table) { m_table = table; }

        public Cell this[int row, int column] => m_table.CellAt(row, column);
    }

    public sealed partial class RowsCollection : IEnumerable
    {
        private readonly Func<int> m_count;

        internal RowsCollection(Func<int> count) { m_count = count; }

        public int Count => m_count();

        public IEnumerator GetEnumerator() => Enumerable.Range(0, Count).GetEnumerator();
    }

    /// <summary>The merged cell ranges of a table; a merge takes the place of the merges it overlaps.</summary>
    internal sealed class MergedCells
    {
        private readonly List<CellRange> m_ranges = new List<CellRange>();

        internal IEnumerable<CellRange> Ranges => m_ranges;

        internal void Merge(CellRange range) { Unmerge(range); m_ranges.Add(range); }

        internal void Unmerge(CellRange range) => m_ranges.RemoveAll(r => r.TopRow <= range.BottomRow && range.TopRow <= r.BottomRow && r.LeftColumn <= range.RightColumn && range.LeftColumn <= r.RightColumn);

        internal CellRange At(int row, int column) => m_ranges.FirstOrDefault(r => r.TopRow <= row && row <= r.BottomRow && r.LeftColumn <= column && column <= r.RightColumn);
    }

    public partial class Table : BlockReference
    {
        private List<List<Cell>> m_cells = new List<List<Cell>>();
        internal MergedCells Merges { get; private set; } = new MergedCells();
        private ObjectId m_tableStyle;
        private double m_rowHeight = 1;
        private double m_columnWidth = 10;

        public Table() { }

        public CellCollection Cells => new CellCollection(this);
        public RowsCollection Rows => new RowsCollection(this);
        public ColumnsCollection Columns => new ColumnsCollection(this);
        public ObjectId TableStyle { get => m_tableStyle; set { AssertWriteEnabled(); m_tableStyle = value; } }
        public bool HasSubSelection => SubSelection != null;
        public CellRange SubSelection { get; set; }
        public double RowHeight => m_rowHeight;
        public double ColumnWidth => m_columnWidth;

        internal Cell CellAt(int row, int column)
        {
            if (row < 0 || row >= m_cells.Count || column < 0 || column >= m_cells[row].Count)
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidIndex);
            return m_cells[row][column];
        }

        public void SetSize(int rows, int columns)
        {
            AssertWriteEnabled();
            m_cells = Enumerable.Range(0, rows).Select(r => Enumerable.Range(0, columns).Select(c => new Cell(this, r, c)).ToList()).ToList();
            Merges = new MergedCells();
        }

        public void MergeCells(CellRange range) { AssertWriteEnabled(); Merges.Merge(range); }
        public void UnmergeCells(CellRange range) { AssertWriteEnabled(); Merges.Unmerge(range); }

        public void SetRowHeight(double height) { AssertWriteEnabled(); m_rowHeight = height; }
        public void SetColumnWidth(double width) { AssertWriteEnabled(); m_columnWidth = width; }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            yield return Position;
            yield return Position + new Vector3d(m_columnWidth * Columns.Count, -m_rowHeight * Rows.Count, 0);
        }

        protected internal override void SubTransformBy(Matrix3d transform) => Position = Position.TransformBy(transform);

        /// <summary>
        /// This draws only each cell's text, at a fixed row height and column width. It ignores
        /// merges and draws no grid lines or borders, unlike AutoCAD's table, which draws its cell
        /// borders.
        /// </summary>
        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            for (int row = 0; row < m_cells.Count; row++)
                for (int column = 0; column < m_cells[row].Count; column++)
                    wd.Geometry.Text(Position + new Vector3d(column * m_columnWidth, -(row + 1) * m_rowHeight, 0), Normal, Vector3d.XAxis, m_rowHeight * 0.6, 1, 0, m_cells[row][column].TextString);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            writer.Add("position", Position);
            writer.Add("rows", (double)Rows.Count);
            writer.Add("columns", (double)Columns.Count);
            foreach (Cell cell in m_cells.SelectMany(r => r))
                writer.Add("cell", cell.TextString);
            foreach (CellRange range in Merges.Ranges)
                writer.Add("merge", $"{range.TopRow},{range.LeftColumn},{range.BottomRow},{range.RightColumn}");
            WriteSizes(writer);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            int rows = (int)reader.Double("rows", 0), columns = (int)reader.Double("columns", 0);
            m_cells = Enumerable.Range(0, rows).Select(r => Enumerable.Range(0, columns).Select(c => new Cell(this, r, c)).ToList()).ToList();
            List<string> cells = reader.Strings("cell");
            for (int i = 0; i < cells.Count && columns > 0 && i / columns < rows; i++)
                m_cells[i / columns][i % columns].Contents[0].TextString = cells[i];
            Merges = new MergedCells();
            foreach (int[] merge in reader.Strings("merge").Select(m => m.Split(',').Select(int.Parse).ToArray()))
                Merges.Merge(new CellRange(this, merge[0], merge[1], merge[2], merge[3]));
            ReadSizes(reader);
        }
    }

    public partial class TableStyle : DBObject
    {
        public bool IsTitleSuppressed { get; set; }
        public bool IsHeaderSuppressed { get; set; }
        public double VerticalCellMargin { get; set; } = 0.06;
        public double HorizontalCellMargin { get; set; } = 0.06;
        public string Name { get; set; } = "Standard";
        public ArrayList CellStyles { get; } = new ArrayList { "_DATA", "_HEADER", "_TITLE" };

        public double TextHeight(RowType rowType) => m_textHeights.TryGetValue((int)rowType, out double height) ? height : rowType == RowType.TitleRow ? 0.25 : 0.18;

        /// <summary>
        /// Both overloads ignore their argument and give the drawing's current text style. AutoCAD
        /// returns the text style that the table style sets for that row type or cell style.
        /// </summary>
        public ObjectId TextStyle(RowType rowType) => Database?.Textstyle ?? ObjectId.Null;

        public ObjectId TextStyle(string cellStyle) => Database?.Textstyle ?? ObjectId.Null;
    }

    /// <summary>The cell data of a table without its entity.</summary>
    public class TableContent : DBObject
    {
        private readonly List<List<object>> m_values = new List<List<object>>();
        private MergedCells m_merges = new MergedCells();

        public ObjectId TableStyleId { get; set; }
        public int NumberOfRows => m_values.Count;
        public int NumberOfColumns => m_values.Count == 0 ? 0 : m_values[0].Count;

        /// <summary>
        /// This TableContent never checks that it is open for write. In AutoCAD, changing a
        /// DBObject that is not open for write throws eNotOpenForWrite.
        /// </summary>
        public void SetSize(int rows, int columns)
        {
            m_values.Clear();
            for (int r = 0; r < rows; r++)
                m_values.Add(Enumerable.Repeat<object>(string.Empty, columns).ToList());
            m_merges = new MergedCells();
        }

        public void MergeCells(CellRange range) => m_merges.Merge(range);
        public void UnmergeCells(CellRange range) => m_merges.Unmerge(range);
        public bool IsMerged(int row, int column) => m_merges.At(row, column) != null;
        public object GetValue(int row, int column) => m_values[row][column];
        public void SetValue(int row, int column, object value) => m_values[row][column] = value;
        /// <summary>
        /// These give fixed values whatever the cell: an empty style name and a height of 0.18.
        /// AutoCAD returns each cell's own style and text height.
        /// </summary>
        public string GetCellStyle(int row, int column) => string.Empty;
        public double GetTextHeight(int row, int column) => 0.18;
    }

    /// <summary>A link from table cells to outside data (a file named by ConnectionString).</summary>
    public class DataLink : DBObject
    {
        public string ConnectionString { get; set; } = string.Empty;
    }
}
