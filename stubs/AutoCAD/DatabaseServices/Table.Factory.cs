// Stand-in for the CAD host's table layout (Autodesk.AutoCAD.DatabaseServices.Table rows and columns, Row, Column,
// CellStates, CellAlignment, FlowDirection, TableCopyOptions): per-row heights and per-column widths, the least
// height a row's text needs, deleting, inserting and copying rows and columns.
using System.Collections;
using System.Globalization;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Flags]
    public enum CellStates { None = 0, ContentLocked = 1, ContentReadOnly = 2, Linked = 4, ContentModifiedAfterUpdate = 8, FormatLocked = 16, FormatReadOnly = 32, FormatModifiedAfterUpdate = 64 }

    public enum CellAlignment { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9 }

    public enum FlowDirection { Down = 0, Up = 1, TopToBottom = Down, BottomToTop = Up }

    [Flags]
    public enum TableCopyOptions { None = 0, ExpandOrContractTable = 1, SkipContent = 2, SkipValue = 4, SkipField = 8, SkipFormat = 16, SkipBlock = 32, SkipDataLink = 64, SkipCellStyle = 1024, SkipCellState = 4096, SkipMerges = 0x1000000, SkipRowHeight = 0x2000000, SkipColumnWidth = 0x4000000 }

    public partial class CellRange
    {
        public CellStates? State { get; set; } = CellStates.None;
        public CellAlignment? Alignment { get; set; }
        public Color ContentColor { get; set; }
    }

    public sealed partial class CellContent
    {
        /// <summary>
        /// This stub keeps only the text, formatted with the invariant culture, so reading Value
        /// back gives a string. The host keeps the typed value and formats it for display.
        /// </summary>
        public object Value { get => TextString; set => TextString = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty; }
    }

    public sealed class CellContentsCollection : List<CellContent>
    {
        /// <summary>Adds an empty content; gives its index.</summary>
        public int Add()
        {
            Add(new CellContent());
            return Count - 1;
        }
    }

    public sealed partial class CellCollection
    {
        public int TopRow => 0;
        public int LeftColumn => 0;
        public int BottomRow => m_table.Rows.Count - 1;
        public int RightColumn => m_table.Columns.Count - 1;
    }

    public sealed class Row : CellRange
    {
        internal Row(Table table, int row) : base(table, row, 0, row, Math.Max(0, table.Columns.Count - 1)) { }

        public double Height { get => Table.RowHeightAt(TopRow); set => Table.SetRowHeightAt(TopRow, value); }
        public double MinimumHeight => Table.MinimumRowHeight(TopRow);
        public bool CanDeleteRows => Table.Rows.Count > 1;
    }

    public sealed class Column : CellRange
    {
        internal Column(Table table, int column) : base(table, 0, column, Math.Max(0, table.Rows.Count - 1), column) { }

        public double Width { get => Table.ColumnWidthAt(LeftColumn); set => Table.SetColumnWidthAt(LeftColumn, value); }
        public bool CanDeleteColumns => Table.Columns.Count > 1;
    }

    public sealed partial class RowsCollection
    {
        private readonly Table m_table;

        internal RowsCollection(Table table) : this(() => table.CellRows.Count) { m_table = table; }

        public Row this[int index] => index >= 0 && index < Count ? new Row(m_table, index) : throw new Runtime.Exception(Runtime.ErrorStatus.InvalidIndex);
    }

    public sealed class ColumnsCollection : IEnumerable
    {
        private readonly Table m_table;

        internal ColumnsCollection(Table table) { m_table = table; }

        public int Count => m_table.CellRows.Count == 0 ? 0 : m_table.CellRows[0].Count;

        public Column this[int index] => index >= 0 && index < Count ? new Column(m_table, index) : throw new Runtime.Exception(Runtime.ErrorStatus.InvalidIndex);

        public IEnumerator GetEnumerator() => Enumerable.Range(0, Count).GetEnumerator();
    }

    public partial class TableStyle
    {
        public FlowDirection FlowDirection { get; set; }
    }

    public partial class Table
    {
        private readonly List<double> m_rowHeights = new List<double>();
        private readonly List<double> m_columnWidths = new List<double>();
        private FlowDirection m_flowDirection;

        internal List<List<Cell>> CellRows => m_cells;

        public FlowDirection FlowDirection { get => m_flowDirection; set { AssertWriteEnabled(); m_flowDirection = value; } }
        /// <summary>Setting it scales the rows alike (none below its text).</summary>
        public double Height
        {
            get => Enumerable.Range(0, Rows.Count).Sum(RowHeightAt);
            set { double height = Height; for (int r = 0; r < Rows.Count && height > 0; r++) SetRowHeightAt(r, RowHeightAt(r) * value / height); }
        }

        /// <summary>Setting it scales the columns alike.</summary>
        public double Width
        {
            get => Enumerable.Range(0, Columns.Count).Sum(ColumnWidthAt);
            set { double width = Width; for (int c = 0; c < Columns.Count && width > 0; c++) SetColumnWidthAt(c, ColumnWidthAt(c) * value / width); }
        }
        public double MinimumTableHeight => Enumerable.Range(0, Rows.Count).Sum(MinimumRowHeight);

        /// <summary>The per-row and per-column sizes, as many as there are rows and columns; new ones take the table's default.</summary>
        private List<double> Sizes(List<double> sizes, int count, double fallback)
        {
            while (sizes.Count < count)
                sizes.Add(fallback);
            if (sizes.Count > count)
                sizes.RemoveRange(count, sizes.Count - count);
            return sizes;
        }

        internal double RowHeightAt(int row) => Sizes(m_rowHeights, m_cells.Count, m_rowHeight)[row];
        internal double ColumnWidthAt(int column) => Sizes(m_columnWidths, Columns.Count, m_columnWidth)[column];

        /// <summary>A row is never lower than its text needs.</summary>
        internal void SetRowHeightAt(int row, double height)
        {
            AssertWriteEnabled();
            Sizes(m_rowHeights, m_cells.Count, m_rowHeight)[row] = Math.Max(height, MinimumRowHeight(row));
        }

        internal void SetColumnWidthAt(int column, double width)
        {
            AssertWriteEnabled();
            Sizes(m_columnWidths, Columns.Count, m_columnWidth)[column] = width;
        }

        /// <summary>The tallest cell text of the row (lines at 5/3 of the text height) and the style's margins.</summary>
        internal double MinimumRowHeight(int row)
        {
            var style = m_tableStyle.Object as TableStyle;
            double margin = style?.VerticalCellMargin ?? 0.06;
            double fallback = style?.TextHeight(DatabaseServices.RowType.DataRow) ?? 0.18;
            double text = m_cells[row].Max(c =>
            {
                double height = c.TextHeight ?? fallback;
                int lines = Math.Max(1, c.Contents.Sum(content => content.TextString.Split('\n').Length));
                return height + (lines - 1) * height * 5 / 3;
            });
            return text + 2 * margin;
        }

        /// <summary>The cells rebuilt so that each knows its row and column again. A cell of this table keeps its
        /// contents, so a cell taken before rows or columns were inserted still writes into the table (as the host's
        /// cells do); cells copied from another table get copies.</summary>
        private void Renumber(List<List<Cell>> rows)
        {
            m_cells = rows.Select((cells, r) => cells.Select((old, c) =>
            {
                var cell = new Cell(this, r, c) { Style = old.Style, TextHeight = old.TextHeight, State = old.State, Alignment = old.Alignment, ContentColor = old.ContentColor };
                cell.Contents.Clear();
                cell.Contents.AddRange(old.Table == this ? old.Contents : old.Contents.Select(content => new CellContent { TextString = content.TextString }));
                return cell;
            }).ToList()).ToList();
            // Each insert or delete of rows or columns clears every merge in this stub, while the
            // host keeps merged ranges and shifts them with the change.
            Merges = new MergedCells();
        }

        public void DeleteRows(int index, int count)
        {
            AssertWriteEnabled();
            if (index < 0 || count < 0 || index + count > m_cells.Count)
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidIndex);
            Sizes(m_rowHeights, m_cells.Count, m_rowHeight).RemoveRange(index, count);
            var rows = new List<List<Cell>>(m_cells);
            rows.RemoveRange(index, count);
            Renumber(rows);
        }

        public void DeleteColumns(int index, int count)
        {
            AssertWriteEnabled();
            if (index < 0 || count < 0 || index + count > Columns.Count)
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidIndex);
            Sizes(m_columnWidths, Columns.Count, m_columnWidth).RemoveRange(index, count);
            Renumber(m_cells.Select(r => r.Where((c, i) => i < index || i >= index + count).ToList()).ToList());
        }

        /// <summary>New empty rows at index, with the height and cell formats of row inheritFrom (counted before the insert).</summary>
        public void InsertRowsAndInherit(int index, int inheritFrom, int count)
        {
            AssertWriteEnabled();
            List<Cell> model = m_cells[inheritFrom];
            double height = RowHeightAt(inheritFrom);
            Sizes(m_rowHeights, m_cells.Count, m_rowHeight).InsertRange(index, Enumerable.Repeat(height, count));
            var rows = new List<List<Cell>>(m_cells);
            rows.InsertRange(index, Enumerable.Range(0, count).Select(_ => model.Select(m => new Cell(this, 0, 0) { Style = m.Style, TextHeight = m.TextHeight, Alignment = m.Alignment, ContentColor = m.ContentColor }).ToList()));
            Renumber(rows);
        }

        public void InsertColumnsAndInherit(int index, int inheritFrom, int count)
        {
            AssertWriteEnabled();
            double width = ColumnWidthAt(inheritFrom);
            Sizes(m_columnWidths, Columns.Count, m_columnWidth).InsertRange(index, Enumerable.Repeat(width, count));
            Renumber(m_cells.Select(r =>
            {
                var cells = new List<Cell>(r);
                Cell m = r[inheritFrom];
                cells.InsertRange(index, Enumerable.Range(0, count).Select(_ => new Cell(this, 0, 0) { Style = m.Style, TextHeight = m.TextHeight, Alignment = m.Alignment, ContentColor = m.ContentColor }));
                return cells;
            }).ToList());
        }

        /// <summary>Takes the other table's size, cells, row heights, column widths, style and flow.</summary>
        public void CopyFrom(Table source)
        {
            AssertWriteEnabled();
            Renumber(source.m_cells);
            m_rowHeights.Clear();
            m_rowHeights.AddRange(Enumerable.Range(0, source.Rows.Count).Select(source.RowHeightAt));
            m_columnWidths.Clear();
            m_columnWidths.AddRange(Enumerable.Range(0, source.Columns.Count).Select(source.ColumnWidthAt));
            m_rowHeight = source.m_rowHeight;
            m_columnWidth = source.m_columnWidth;
            m_tableStyle = source.m_tableStyle;
            m_flowDirection = source.m_flowDirection;
            foreach (CellRange range in source.Merges.Ranges)
                Merges.Merge(new CellRange(this, range.TopRow, range.LeftColumn, range.BottomRow, range.RightColumn));
        }

        /// <summary>Copies the source range's cells onto the target range (its top left on the target's top left), with the row heights unless skipped.</summary>
        public void CopyFrom(Table source, TableCopyOptions options, CellRange sourceRange, CellRange targetRange)
        {
            AssertWriteEnabled();
            // Only SkipContent, SkipCellStyle, SkipCellState and SkipRowHeight are honoured here.
            // Column widths are never copied, and cells that fall past the target table's edge are
            // dropped. The host grows the table when ExpandOrContractTable is set.
            for (int r = 0; r <= sourceRange.BottomRow - sourceRange.TopRow && targetRange.TopRow + r < m_cells.Count; r++)
            {
                for (int c = 0; c <= sourceRange.RightColumn - sourceRange.LeftColumn && targetRange.LeftColumn + c < Columns.Count; c++)
                {
                    Cell from = source.CellAt(sourceRange.TopRow + r, sourceRange.LeftColumn + c);
                    Cell to = CellAt(targetRange.TopRow + r, targetRange.LeftColumn + c);
                    if ((options & TableCopyOptions.SkipContent) == 0)
                    {
                        to.Contents.Clear();
                        to.Contents.AddRange(from.Contents.Select(content => new CellContent { TextString = content.TextString }));
                    }
                    if ((options & TableCopyOptions.SkipCellStyle) == 0)
                    {
                        to.Style = from.Style;
                        to.TextHeight = from.TextHeight;
                        to.Alignment = from.Alignment;
                        to.ContentColor = from.ContentColor;
                    }
                    if ((options & TableCopyOptions.SkipCellState) == 0)
                        to.State = from.State;
                }
                if ((options & TableCopyOptions.SkipRowHeight) == 0)
                    Sizes(m_rowHeights, m_cells.Count, m_rowHeight)[targetRange.TopRow + r] = source.RowHeightAt(sourceRange.TopRow + r);
            }
        }

        /// <summary>Rows never stay lower than their text needs.</summary>
        public void RecomputeTableBlock(bool forceUpdate)
        {
            // forceUpdate is ignored, and only too low rows are raised. The host rebuilds the
            // table's block graphics in this call.
            for (int row = 0; row < m_cells.Count; row++)
                if (RowHeightAt(row) < MinimumRowHeight(row))
                    m_rowHeights[row] = MinimumRowHeight(row);
        }

        private void WriteSizes(DrawingFileWriter writer)
        {
            if (m_flowDirection != FlowDirection.Down) writer.Add("flow", m_flowDirection);
            writer.Add("rowheights", string.Join(",", Enumerable.Range(0, Rows.Count).Select(r => RowHeightAt(r).ToString("R", CultureInfo.InvariantCulture))));
            writer.Add("columnwidths", string.Join(",", Enumerable.Range(0, Columns.Count).Select(c => ColumnWidthAt(c).ToString("R", CultureInfo.InvariantCulture))));
        }

        private void ReadSizes(DrawingFileReader reader)
        {
            m_flowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), reader.String("flow", nameof(FlowDirection.Down)));
            m_rowHeights.Clear();
            m_rowHeights.AddRange(reader.String("rowheights", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)));
            m_columnWidths.Clear();
            m_columnWidths.AddRange(reader.String("columnwidths", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)));
        }
    }
}
