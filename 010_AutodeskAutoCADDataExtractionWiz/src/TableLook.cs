// The refine page's report model (TableLook): the raw report (a Count column, a Name column and one column per
// chosen property) and how it is shown: column order, hidden columns, display names, combining identical rows,
// filters, sort, formula columns, total rows, and the columns of a linked spreadsheet.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using Autodesk.AutoCAD.DataExtraction;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>The shown rows of a report; Resort applies the current sort again.</summary>
    public class DxReportView : DataView
    {
        public DxReportView(DataTable table) : base(table) { }

        /// <summary>
        /// Clearing the sort before restoring it makes the view apply the same sort string anew to
        /// the current rows.
        /// </summary>
        public void Resort()
        {
            string sort = Sort;
            Sort = string.Empty;
            Sort = sort;
        }
    }

    /// <summary>A spreadsheet to link: its rows (columns named by its first row), the report's key column (global name) and the sheet's.</summary>
    public class MergeSetting
    {
        public MergeSetting(DataTable sheet, string tableKey, string sheetKey)
        {
            Sheet = sheet;
            TableKey = tableKey;
            SheetKey = sheetKey;
        }

        public DataTable Sheet { get; }
        public string TableKey { get; }
        public string SheetKey { get; }
    }

    public class TableLook
    {
        public const string CountColumn = "AcDxCount";
        public const string NameColumn = "AcDxObjectTypeName";

        /// <summary>
        /// Every column in display order with its flags, filter, totals and formula: the raw report
        /// columns, inserted formula columns and linked sheet columns.
        /// </summary>
        private readonly List<DxColumn2> m_columns = new List<DxColumn2>();
        /// <summary>
        /// Each raw row's Name value as it was at construction, so UpdateDxReport can map from the
        /// original type after the Name cells have been renamed.
        /// </summary>
        private readonly Dictionary<DataRow, string> m_rowTypes = new Dictionary<DataRow, string>();
        private bool m_aggregate = true;
        private string m_sort = string.Empty;

        /// <summary>
        /// Null raw data is accepted; the model then has no columns and an empty view.
        /// </summary>
        public TableLook(DataTable rawReportData)
        {
            RawReportData = rawReportData;
            if (rawReportData != null)
                foreach (DataRow row in rawReportData.Rows)
                    m_rowTypes[row] = Convert.ToString(row[NameColumn]);
            if (rawReportData != null)
                foreach (DataColumn column in rawReportData.Columns)
                {
                    DxColumnFlags flags = column.ColumnName == CountColumn ? DxColumnFlags.CountCol
                        : column.ColumnName == NameColumn ? DxColumnFlags.NameCol : DxColumnFlags.None;
                    m_columns.Add(new DxColumn2(column.ColumnName, column.Caption, flags));
                }
            // Builds the first view, so ReportView is set as soon as the object exists.
            Rebuild();
        }

        public DataTable RawReportData { get; }
        public DxReportView ReportView { get; private set; }
        public int Count => m_columns.Count;
        public IDxColumn2 this[int index] => m_columns[index];
        public bool MultiSorted { get; set; }
        public bool HasHiddenCols => m_columns.Any(c => (c.Flags & DxColumnFlags.Hidden) != 0);
        public bool HasSubTotalRow => m_columns.Any(c => c.SubTotalMode != DxSubTotalMode.NoTotal);
        /// <summary>
        /// The total row follows the shown rows, so with 5 shown rows its index is 5; with no total
        /// it is -1.
        /// </summary>
        public int SubTotalRowIndex => HasSubTotalRow ? ReportView.Count : -1;

        public bool InAggregateMode
        {
            get => m_aggregate;
            // Each setter rebuilds and replaces ReportView, so a caller holding the previous view
            // must read ReportView again.
            set { m_aggregate = value; Rebuild(); }
        }

        public string SortSpecification
        {
            get => m_sort;
            // Null is stored as an empty string, which means no sort.
            set { m_sort = value ?? string.Empty; Rebuild(); }
        }

        public int IndexOf(string globalName) => m_columns.FindIndex(c => c.GlobalName == globalName);
        public int GetCountColIndex() => IndexOf(CountColumn);
        public int GetNameColIndex() => IndexOf(NameColumn);
        public bool IsFormulaCol(int index) => (m_columns[index].Flags & DxColumnFlags.FormulaCol) != 0;
        public bool IsExternalCol(int index) => (m_columns[index].Flags & DxColumnFlags.ExternalCol) != 0;
        /// <summary>
        /// The pattern binds the found index; a missing name gives -1 and so false.
        /// </summary>
        public bool IsColumnVisible(string globalName) => IndexOf(globalName) is int i && i >= 0 && (m_columns[i].Flags & DxColumnFlags.Hidden) == 0;
        public List<IDxColumn2> GetHiddenCols() => m_columns.Where(c => (c.Flags & DxColumnFlags.Hidden) != 0).Cast<IDxColumn2>().ToList();
        public bool HasFilters() => m_columns.Any(c => c.Filter.Length > 0);
        public bool CanCalculate(Type dataType) => dataType == typeof(int) || dataType == typeof(double) || dataType == typeof(decimal) || dataType == typeof(long);
        /// <summary>
        /// Only raw numeric columns can be combined by summing; formula columns are not in the raw
        /// data, and the count column is always summed by Rebuild anyway.
        /// </summary>
        public bool CanCombineSum(int index) => RawReportData != null && RawReportData.Columns.Contains(m_columns[index].GlobalName)
            && CanCalculate(RawReportData.Columns[m_columns[index].GlobalName].DataType) && index != GetCountColIndex();

        public List<string> GetDisplayingFieldsGlobalName() => Visible().Select(c => c.GlobalName).ToList();
        public List<string> GetDisplayingFieldsDispName() => Visible().Select(c => c.DisplayName).ToList();
        public string GetRawTableColNameFromGlobalName(string globalName) => globalName;

        private IEnumerable<DxColumn2> Visible() => m_columns.Where(c => (c.Flags & DxColumnFlags.Hidden) == 0);

        /// <summary>
        /// Hiding changes only flags and does not rebuild; the hidden column stays in ReportView
        /// and is left out by Visible in the output.
        /// </summary>
        public void HideColumn(int index) { m_columns[index].Flags |= DxColumnFlags.Hidden; }
        public void ShowColumn(int index) { m_columns[index].Flags &= ~DxColumnFlags.Hidden; }

        public void ShowColumn(string displayName)
        {
            // Matches the first column with that display or global name; no match does nothing.
            DxColumn2 column = m_columns.FirstOrDefault(c => c.DisplayName == displayName || c.GlobalName == displayName);
            if (column != null)
                column.Flags &= ~DxColumnFlags.Hidden;
        }

        public void ShowAllCols() { foreach (DxColumn2 column in m_columns) column.Flags &= ~DxColumnFlags.Hidden; }

        /// <summary>Puts the columns in the order of the given global names.</summary>
        public void ChangeColumnPos(List<string> globalNames)
        {
            List<DxColumn2> ordered = globalNames.Select(n => m_columns.FirstOrDefault(c => c.GlobalName == n)).Where(c => c != null).ToList();
            // Names that match no column are dropped and unnamed columns keep their order after
            // the named ones: A,B,C given C,X,A becomes C,A,B.
            ordered.AddRange(m_columns.Where(c => !ordered.Contains(c)));
            m_columns.Clear();
            m_columns.AddRange(ordered);
        }

        /// <summary>Applies the names from the object and property pages to the Name cells and column headers.</summary>
        public void UpdateDxReport(Dictionary<string, string> objectDisplayNames, Dictionary<string, string> propertyDisplayNames)
        {
            if (RawReportData == null)
                return;
            foreach (DataRow row in RawReportData.Rows)
                if (m_rowTypes.TryGetValue(row, out string type) && objectDisplayNames.TryGetValue(type, out string name))
                    row[NameColumn] = name;
            foreach (DxColumn2 column in m_columns)
                if (propertyDisplayNames.TryGetValue(column.GlobalName, out string display))
                    column.DisplayName = display;
            Rebuild();
        }

        /// <summary>
        /// The filter is a DataView row-filter expression; one that cannot be parsed or evaluated
        /// is undone and false is returned, while other exceptions propagate.
        /// </summary>
        public bool AddFilter(int index, string filter)
        {
            string previous = m_columns[index].Filter;
            m_columns[index].Filter = filter ?? string.Empty;
            try
            {
                Rebuild();
                return true;
            }
            catch (Exception e) when (e is EvaluateException || e is SyntaxErrorException)
            {
                m_columns[index].Filter = previous;
                Rebuild();
                return false;
            }
        }

        public void RemoveFilter(int index) { m_columns[index].Filter = string.Empty; Rebuild(); }
        public void ResetAllFilters() { foreach (DxColumn2 column in m_columns) column.Filter = string.Empty; Rebuild(); }
        /// <summary>
        /// Totals do not change the shown rows, so no rebuild is needed; CreateAcDbTable computes
        /// them on output.
        /// </summary>
        public void AddFooter(int index, DxSubTotalMode mode) { m_columns[index].SubTotalMode = mode; }
        public void RemoveFooter(int index) { m_columns[index].SubTotalMode = DxSubTotalMode.NoTotal; }
        public void AggregateIdenticalRows() => InAggregateMode = true;
        public void UnAggregateIdenticalRows() => InAggregateMode = false;

        /// <summary>Adds or removes a column from the sort string (ascending or descending).</summary>
        public void UpdateSortString(string globalName, bool descending)
        {
            // The whole sort is replaced by this one column, so Layer with descending gives
            // [Layer] DESC.
            SortSpecification = "[" + globalName + "]" + (descending ? " DESC" : " ASC");
        }

        public void InsertFormulaCol(int index, string name, string equation, string displayedEquation)
        {
            string globalName = name;
            // Makes the global name unique: if Total exists it tries Total1, then Total2; the
            // display name stays as given.
            for (int i = 1; IndexOf(globalName) >= 0; i++)
                globalName = name + i;
            // The equation becomes a DataColumn expression in Rebuild.
            m_columns.Insert(index, new DxColumn2(globalName, name, DxColumnFlags.FormulaCol) { Formula = equation, DisplayedFormula = displayedEquation });
            Rebuild();
        }

        public void EditFormulaCol(int index, string name, string equation, string displayedEquation)
        {
            DxColumn2 column = m_columns[index];
            // Only the display name changes; the global name stays, so filters and sorts that name
            // it still work.
            column.DisplayName = name;
            column.Formula = equation;
            column.DisplayedFormula = displayedEquation;
            Rebuild();
        }

        public void RemoveFormulaCol(int index)
        {
            // Any column that is not a formula column is left in place and only the view is
            // rebuilt.
            if (IsFormulaCol(index))
                m_columns.RemoveAt(index);
            Rebuild();
        }

        /// <summary>Removes the columns of the linked spreadsheet (and a sort on one of them).</summary>
        public void RemovePreviousLink()
        {
            // Copied to a list first so columns can be removed while looping.
            foreach (DxColumn2 column in m_columns.Where(c => (c.Flags & DxColumnFlags.ExternalCol) != 0).ToList())
            {
                m_columns.Remove(column);
                // The sheet's columns were added to the raw data too, so they are removed there as
                // well.
                RawReportData.Columns.Remove(column.GlobalName);
                if (m_sort.Contains("[" + column.GlobalName + "]"))
                    m_sort = string.Empty;
            }
            Rebuild();
        }

        /// <summary>
        /// Links a spreadsheet in place of the previous one: each sheet column but its key becomes an external column,
        /// filled on the rows whose key column holds the value of a sheet row's key (the first such sheet row).
        /// </summary>
        public void MergeTableRemovePrevious(MergeSetting mergeSetting)
        {
            // The old sheet's columns go first, so the new sheet's names are checked only against
            // the report's remaining columns.
            RemovePreviousLink();
            var external = new Dictionary<string, DataColumn>();
            foreach (DataColumn column in mergeSetting.Sheet.Columns)
                if (column.ColumnName != mergeSetting.SheetKey)
                {
                    // A sheet column named like an existing column gets a number appended: Layer
                    // becomes Layer1.
                    string name = NewColumnName(column.ColumnName);
                    // Added to the raw data as text, so every later rebuild carries them.
                    RawReportData.Columns.Add(name, typeof(string));
                    m_columns.Add(new DxColumn2(name, name, DxColumnFlags.ExternalCol));
                    external[name] = column;
                }
            Dictionary<string, DataRow> sheetRows = mergeSetting.Sheet.Rows.Cast<DataRow>()
                .GroupBy(r => Convert.ToString(r[mergeSetting.SheetKey])).ToDictionary(g => g.Key, g => g.First());
            foreach (DataRow row in RawReportData.Rows)
                if (sheetRows.TryGetValue(Convert.ToString(row[mergeSetting.TableKey]), out DataRow sheetRow))
                    foreach (KeyValuePair<string, DataColumn> column in external)
                        row[column.Key] = sheetRow[column.Value];
            Rebuild();
        }

        /// <summary>The name, or the name with the first number after it, that no column has as its global or display name.</summary>
        private string NewColumnName(string name)
        {
            string unique = name;
            for (int i = 1; m_columns.Any(c => c.GlobalName == unique || c.DisplayName == unique); i++)
                unique = name + i;
            return unique;
        }

        /// <summary>Recomputes the shown rows: combine identical rows (adding their counts), formula columns, filters, sort.</summary>
        private void Rebuild()
        {
            // A fresh table each time; the raw data is only read here.
            var table = new DataTable("Report");
            if (RawReportData != null)
            {
                foreach (DataColumn column in RawReportData.Columns)
                    table.Columns.Add(column.ColumnName, column.DataType);
                if (m_aggregate)
                {
                    // Rows are grouped on every column except the count, including any column set
                    // to sum.
                    var keyColumns = RawReportData.Columns.Cast<DataColumn>().Where(c => c.ColumnName != CountColumn).ToList();
                    foreach (var group in RawReportData.Rows.Cast<DataRow>().GroupBy(r => string.Join("\u0001", keyColumns.Select(c => Convert.ToString(r[c])))))
                    {
                        DataRow row = table.Rows.Add(group.First().ItemArray);
                        // Three identical rows with counts 2, 1 and 4 become one row with count 7.
                        row[CountColumn] = group.Sum(r => Convert.ToInt32(r[CountColumn]));
                        foreach (DxColumn2 column in m_columns.Where(c => c.CombineMode == DxCombineMode.Sum && keyColumns.Any(k => k.ColumnName == c.GlobalName)))
                            row[column.GlobalName] = group.Sum(r => Convert.ToDouble(r[column.GlobalName]));
                    }
                }
                else
                {
                    // Without combining, a raw row with count 3 becomes three rows each with count
                    // 1, and a count of 0 adds no row.
                    foreach (DataRow raw in RawReportData.Rows)
                        for (int i = 0, count = Convert.ToInt32(raw[CountColumn]); i < count; i++)
                        {
                            DataRow row = table.Rows.Add(raw.ItemArray);
                            row[CountColumn] = 1;
                        }
                }
                foreach (DxColumn2 column in m_columns.Where(c => (c.Flags & DxColumnFlags.FormulaCol) != 0))
                    table.Columns.Add(column.GlobalName, typeof(double), column.Formula);
            }
            var view = new DxReportView(table);
            // Every column's filter is wrapped in parentheses and joined by AND, for example
            // ([Layer] IN ('0')) AND ([Count] > 1); with no filters the string is empty.
            view.RowFilter = string.Join(" AND ", m_columns.Where(c => c.Filter.Length > 0).Select(c => "(" + c.Filter + ")"));
            view.Sort = m_sort;
            // Assigned only after the filter and sort are accepted, so a failing expression leaves
            // the previous view in place.
            ReportView = view;
        }

        /// <summary>The table as it is output: shown columns in order under their display names, then a total row if any.</summary>
        public DataTable CreateAcDbTable()
        {
            var result = new DataTable("Extraction");
            List<DxColumn2> visible = Visible().ToList();
            foreach (DxColumn2 column in visible)
                result.Columns.Add(column.DisplayName, ReportView.Table.Columns.Contains(column.GlobalName) ? ReportView.Table.Columns[column.GlobalName].DataType : typeof(string));
            foreach (DataRowView row in ReportView)
                result.Rows.Add(visible.Select(c => ReportView.Table.Columns.Contains(c.GlobalName) ? row[c.GlobalName] : DBNull.Value).ToArray());
            if (HasSubTotalRow)
            {
                // Only columns with a total mode get a value in this row; the others stay DBNull.
                DataRow totals = result.NewRow();
                foreach (DxColumn2 column in visible.Where(c => c.SubTotalMode != DxSubTotalMode.NoTotal))
                {
                    // DBNull cells are skipped, and a column with no values left gets no total.
                    List<double> values = ReportView.Cast<DataRowView>().Select(r => r[column.GlobalName]).Where(v => v != DBNull.Value).Select(Convert.ToDouble).ToList();
                    if (values.Count == 0)
                        continue;
                    // For values 2, 4 and 9: Sum 15, Max 9, Min 2, and any other mode the average,
                    // 5.
                    double total = column.SubTotalMode == DxSubTotalMode.Sum ? values.Sum() : column.SubTotalMode == DxSubTotalMode.Max ? values.Max()
                        : column.SubTotalMode == DxSubTotalMode.Min ? values.Min() : values.Average();
                    // The total is converted back to the column's type; an average of 2.5 in an
                    // int column becomes 2, since Convert rounds halves to even.
                    totals[column.DisplayName] = Convert.ChangeType(total, result.Columns[column.DisplayName].DataType);
                }
                // Appended after every shown row, which is where SubTotalRowIndex points.
                result.Rows.Add(totals);
            }
            return result;
        }
    }
}
