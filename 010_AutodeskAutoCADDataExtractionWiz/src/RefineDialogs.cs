// The refine page's dialogs (InsertFormulaDialog / FilterOptionsDialog / SortColumnsDialog / ExternalLinkDialog /
// FullDxPreviewDialog): plain forms that ask for a formula, the values to keep, a sort column, a spreadsheet to link,
// or show the table.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ClosedXML.Excel;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    /// <summary>
    /// Base form for the refine dialogs: each AddRow call stacks a label and a control one row
    /// below the previous one, and AddButtons places OK and Cancel at the bottom of the fixed
    /// client area.
    /// </summary>
    public abstract class SimpleDialog : Form
    {
        /// <summary>
        /// Top of the next row; it starts at 10 and grows by each added control's height plus 8, so
        /// a 20-pixel control at 10 puts the next row at 38.
        /// </summary>
        private int m_top = 10;

        protected SimpleDialog(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // Rows are placed from the top and buttons from this height, so a dialog whose rows
            // pass about 160 pixels would run under the buttons at 165.
            ClientSize = new System.Drawing.Size(360, 200);
        }

        protected T AddRow<T>(string label, T control) where T : Control
        {
            // The label sits 3 pixels lower than its control so its text lines up with the
            // control's text, and its 110-pixel width ends before the control's left edge at 120.
            Controls.Add(new Label { Text = label, Left = 10, Top = m_top + 3, Width = 110 });
            control.Left = 120;
            control.Top = m_top;
            // Left 120 plus width 230 ends at 350, inside the 360-pixel client width.
            control.Width = 230;
            Controls.Add(control);
            m_top += control.Height + 8;
            return control;
        }

        /// <summary>
        /// The OK button closes the dialog with the given result, so a caller must test for that
        /// result; Enter and Escape are bound to OK and Cancel.
        /// </summary>
        protected void AddButtons(DialogResult okResult)
        {
            var ok = new Button { Text = "OK", DialogResult = okResult, Left = 190, Top = ClientSize.Height - 35 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 275, Top = ClientSize.Height - 35 };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }

    /// <summary>A formula column: its name and an expression over other columns written as [column].</summary>
    public class InsertFormulaDialog : SimpleDialog
    {
        private readonly TextBox m_name;
        private readonly TextBox m_equation;

        public InsertFormulaDialog(TableLook tableLook, DataGridView grid, int columnIndex) : this(tableLook, grid, columnIndex, "Formula", string.Empty) { }

        /// <summary>
        /// Both text boxes are prefilled, so the same dialog serves a new column (name "Formula",
        /// empty formula) and an edit of an existing one.
        /// </summary>
        public InsertFormulaDialog(TableLook tableLook, DataGridView grid, int columnIndex, string name, string displayedFormula) : base("Insert Formula Column")
        {
            m_name = AddRow("Column name", new TextBox { Text = name });
            m_equation = AddRow("Formula", new TextBox { Text = displayedFormula });
            // This dialog returns DialogResult.Yes on OK, not OK.
            AddButtons(DialogResult.Yes);
        }

        public string NewColumnName => m_name.Text;
        /// <summary>
        /// Equation and DisplayedEquation both return the formula box's text exactly as typed.
        /// </summary>
        public string Equation => m_equation.Text;
        public string DisplayedEquation => m_equation.Text;
    }

    /// <summary>Keeps the rows whose value in one column is among the checked values.</summary>
    public class FilterOptionsDialog : SimpleDialog
    {
        private readonly CheckedListBox m_values;
        private readonly string m_column;

        public FilterOptionsDialog(TableLook tableLook, string columnName, string globalName, Type dataType, List<object> values) : base("Filter - " + columnName)
        {
            // The title shows the column's display name, but the filter expression uses the global
            // name kept here.
            m_column = globalName;
            m_values = AddRow("Values", new CheckedListBox { Height = 110, CheckOnClick = true });
            foreach (object value in values)
                m_values.Items.Add(value ?? string.Empty, true);
            AddButtons(DialogResult.OK);
        }

        /// <summary>Empty when every value is kept.</summary>
        public string Filter
        {
            get
            {
                // When all values stay checked, including a list with no values, no filter is
                // needed and an empty string is returned.
                if (m_values.CheckedItems.Count == m_values.Items.Count)
                    return string.Empty;
                // Strings are quoted for a DataView expression with inner quotes doubled, so
                // O'Brien becomes 'O''Brien'; other values use invariant-culture text, so 2.5
                // stays 2.5 whatever the locale.
                IEnumerable<string> kept = m_values.CheckedItems.Cast<object>().Select(v => v is string s ? "'" + s.Replace("'", "''") + "'" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                // With Door and Wall kept on column Layer this gives [Layer] IN ('Door','Wall');
                // with nothing checked, 1 = 0 matches no row.
                return kept.Any() ? "[" + m_column + "] IN (" + string.Join(",", kept) + ")" : "1 = 0";
            }
        }
    }

    public class SortColumnsDialog : SimpleDialog
    {
        private readonly ComboBox m_column;
        private readonly CheckBox m_descending;
        /// <summary>
        /// Parallel to the display names in the list, which sit one position later because item 0
        /// is a blank entry.
        /// </summary>
        private readonly List<string> m_globalNames;

        public SortColumnsDialog(string sortSpecification, List<string> globalNames, List<string> displayNames) : base("Sort Columns")
        {
            m_globalNames = globalNames;
            m_column = AddRow("Sort by", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            m_column.Items.Add(string.Empty);
            m_column.Items.AddRange(displayNames.Cast<object>().ToArray());
            // The list opens on the blank entry, which means no sort.
            m_column.SelectedIndex = 0;
            m_descending = AddRow("Descending", new CheckBox());
            AddButtons(DialogResult.OK);
        }

        /// <summary>
        /// With the second column chosen and Descending checked, SelectedIndex is 2 and this gives
        /// "[" plus globalNames[1] plus "] DESC"; the blank entry gives an empty string.
        /// </summary>
        public string Sort => m_column.SelectedIndex <= 0 ? string.Empty
            : "[" + m_globalNames[m_column.SelectedIndex - 1] + "]" + (m_descending.Checked ? " DESC" : " ASC");
    }

    /// <summary>
    /// Links a spreadsheet: the workbook file (its first sheet, column names in the first row), the report's key column
    /// and the sheet's. OK without a readable sheet removes the link.
    /// </summary>
    public class ExternalLinkDialog : SimpleDialog
    {
        private readonly TextBox m_fileName;
        private readonly ComboBox m_tableKey;
        private readonly ComboBox m_sheetKey;
        /// <summary>
        /// Global names parallel to the table key list items, so a list index maps straight to a
        /// global name here and not to a TableLook index.
        /// </summary>
        private readonly List<string> m_tableKeys = new List<string>();
        /// <summary>
        /// The sheet read from the current file name, or null when the file is missing or could not
        /// be read.
        /// </summary>
        private DataTable m_sheet;

        public ExternalLinkDialog(TableLook tableLook) : base("Link External Data")
        {
            m_fileName = AddRow("Spreadsheet (.xlsx)", new TextBox());
            m_tableKey = AddRow("Table key column", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            m_sheetKey = AddRow("Sheet key column", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            // Only the report's own columns, neither formula nor external, are offered as the
            // table key.
            for (int i = 0; i < tableLook.Count; i++)
                if (!tableLook.IsExternalCol(i) && !tableLook.IsFormulaCol(i))
                {
                    m_tableKeys.Add(tableLook[i].GlobalName);
                    m_tableKey.Items.Add(tableLook[i].DisplayName);
                }
            // Each edit of the path re-reads the file, so the sheet key choices follow the text as
            // soon as it names an existing file.
            m_fileName.TextChanged += (sender, e) => ReadSheet();
            AddButtons(DialogResult.OK);
        }

        /// <summary>Reads the named workbook's first sheet; its columns are the sheet key's choices.</summary>
        private void ReadSheet()
        {
            // Cleared first so a missing or unreadable file leaves no sheet and no sheet key
            // choices, which makes MergeSetting null.
            m_sheet = null;
            m_sheetKey.Items.Clear();
            if (!File.Exists(m_fileName.Text))
                return;
            try
            {
                using (var workbook = new XLWorkbook(m_fileName.Text))
                {
                    IXLRange range = workbook.Worksheet(1).RangeUsed();
                    var sheet = new DataTable("Sheet");
                    // Each first-row cell's formatted text names a string column; a repeated name
                    // makes Columns.Add throw, which the catch below handles.
                    foreach (IXLCell cell in range.FirstRow().Cells())
                        sheet.Columns.Add(cell.GetFormattedString(), typeof(string));
                    foreach (IXLRangeRow row in range.Rows().Skip(1))
                        sheet.Rows.Add(row.Cells(1, sheet.Columns.Count).Select(c => (object)c.GetFormattedString()).ToArray());
                    // Assigned only after the whole sheet is read, so a failure part-way keeps
                    // m_sheet null.
                    m_sheet = sheet;
                }
            }
            catch (Exception)
            {
                return;   // not a workbook, an empty sheet or one whose first row names no columns: nothing to link
            }
            m_sheetKey.Items.AddRange(m_sheet.Columns.Cast<DataColumn>().Select(c => (object)c.ColumnName).ToArray());
        }

        /// <summary>
        /// Null unless a sheet was read and both keys are chosen; the table key is mapped to its
        /// global name, and the sheet key is the sheet's column name itself.
        /// </summary>
        public MergeSetting MergeSetting => m_sheet == null || m_tableKey.SelectedIndex < 0 || m_sheetKey.SelectedIndex < 0 ? null
            : new MergeSetting(m_sheet, m_tableKeys[m_tableKey.SelectedIndex], (string)m_sheetKey.SelectedItem);
    }

    public class FullDxPreviewDialog : Form
    {
        public FullDxPreviewDialog()
        {
            Text = "Preview";
            ClientSize = new System.Drawing.Size(640, 400);
            // Read-only and without a blank new row; the grid is exposed so the caller supplies
            // its data.
            DataGridView = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            Controls.Add(DataGridView);
        }

        public DataGridView DataGridView { get; }
    }
}
