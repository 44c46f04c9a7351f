// The refine page's dialogs (InsertFormulaDialog / FilterOptionsDialog / SortColumnsDialog / ExternalLinkDialog /
// FullDxPreviewDialog): plain forms that ask for a formula, the values to keep, a sort column, or show the table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.DataExtractionWizard
{
    public abstract class SimpleDialog : Form
    {
        private int m_top = 10;

        protected SimpleDialog(string title)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new System.Drawing.Size(360, 200);
        }

        protected T AddRow<T>(string label, T control) where T : Control
        {
            Controls.Add(new Label { Text = label, Left = 10, Top = m_top + 3, Width = 110 });
            control.Left = 120;
            control.Top = m_top;
            control.Width = 230;
            Controls.Add(control);
            m_top += control.Height + 8;
            return control;
        }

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

        public InsertFormulaDialog(TableLook tableLook, DataGridView grid, int columnIndex, string name, string displayedFormula) : base("Insert Formula Column")
        {
            m_name = AddRow("Column name", new TextBox { Text = name });
            m_equation = AddRow("Formula", new TextBox { Text = displayedFormula });
            AddButtons(DialogResult.Yes);
        }

        public string NewColumnName => m_name.Text;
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
                if (m_values.CheckedItems.Count == m_values.Items.Count)
                    return string.Empty;
                IEnumerable<string> kept = m_values.CheckedItems.Cast<object>().Select(v => v is string s ? "'" + s.Replace("'", "''") + "'" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                return kept.Any() ? "[" + m_column + "] IN (" + string.Join(",", kept) + ")" : "1 = 0";
            }
        }
    }

    public class SortColumnsDialog : SimpleDialog
    {
        private readonly ComboBox m_column;
        private readonly CheckBox m_descending;
        private readonly List<string> m_globalNames;

        public SortColumnsDialog(string sortSpecification, List<string> globalNames, List<string> displayNames) : base("Sort Columns")
        {
            m_globalNames = globalNames;
            m_column = AddRow("Sort by", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            m_column.Items.Add(string.Empty);
            m_column.Items.AddRange(displayNames.Cast<object>().ToArray());
            m_column.SelectedIndex = 0;
            m_descending = AddRow("Descending", new CheckBox());
            AddButtons(DialogResult.OK);
        }

        public string Sort => m_column.SelectedIndex <= 0 ? string.Empty
            : "[" + m_globalNames[m_column.SelectedIndex - 1] + "]" + (m_descending.Checked ? " DESC" : " ASC");
    }

    /// <summary>Linking spreadsheet data is not available in the stand-in: OK keeps no link.</summary>
    public class ExternalLinkDialog : SimpleDialog
    {
        public ExternalLinkDialog(TableLook tableLook) : base("Link External Data")
        {
            Controls.Add(new Label { Text = "No external data source is available.", Left = 10, Top = 10, Width = 330 });
            AddButtons(DialogResult.OK);
        }

        public object MergeSetting => null;
    }

    public class FullDxPreviewDialog : Form
    {
        public FullDxPreviewDialog()
        {
            Text = "Preview";
            ClientSize = new System.Drawing.Size(640, 400);
            DataGridView = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
            Controls.Add(DataGridView);
        }

        public DataGridView DataGridView { get; }
    }
}
