/*
 * Reads a report's query definition from its file and walks the query's specification tree for the
 * table names it uses. The dialog then adds one row per distinct name. Each row's combo lists the
 * table itself, followed by every table below it in the derivation hierarchy. ReplacedTables turns
 * the combo choices into a name-to-name table, and its setter restores earlier choices. Choosing
 * the table itself means no replacement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    /// <summary>
    /// Lets the user replace tables of a report's query by one of their derived tables (a report on all valves made
    /// a report on hand valves): one row per P&amp;ID table of the query that has derived tables, with the table and
    /// its replacement. ReplacedTables maps each replaced table's name to its replacement's (null or empty: none).
    /// </summary>
    public class ReplaceTableDlg : Form
    {
        private readonly DataGridView m_grid;
        /// <summary>
        /// This is the document project's database. CollectTables and AllDerived both read it, so
        /// they run only after it has been found to be non-null.
        /// </summary>
        private readonly PnPDatabase m_db;

        public ReplaceTableDlg(string reportFile, Project docProject)
        {
            Text = "Replace Table";
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(460, 260);

            m_grid = new DataGridView
            {
                Dock = DockStyle.Top,
                Height = 210,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            m_grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Table", ReadOnly = true });
            m_grid.Columns.Add(new DataGridViewComboBoxColumn { Name = "ReplaceWith" });
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(290, 225), Width = 75 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(375, 225), Width = 75 };
            Controls.AddRange(new Control[] { m_grid, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;

            // Without a database or report file the grid stays empty, and ReplacedTables returns
            // an empty table.
            m_db = docProject?.DataLinksManager?.GetPnPDatabase();
            if (m_db == null || string.IsNullOrEmpty(reportFile))
                return;
            List<string> tables = new List<string>();
            CollectTables(PnPQueryDefinition.FromXmlFile(reportFile).QuerySpecification, tables);
            // The comparison ignores case, so a table the query joins twice gets a single row; of
            // "Valve" and "VALVE", the first spelling found is kept.
            foreach (string table in tables.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                int index = m_grid.Rows.Add(table);
                DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)m_grid.Rows[index].Cells[1];
                // The table itself goes first, so a cell can always be set back to "no
                // replacement". A combo cell's value has to be one of its items.
                cell.Items.Add(table);
                foreach (string derived in AllDerived(m_db.Tables[table]))
                    cell.Items.Add(derived);
                // Every row starts with no replacement chosen.
                cell.Value = table;
            }
        }

        /// <summary>The replacements: the query's table name to the name of the derived table that takes its place.</summary>
        public Hashtable ReplacedTables
        {
            // Rows whose choice is empty or equals the table, ignoring case, are left out. For
            // example, Valve to HandValve is added, while Valve to VALVE is not.
            get
            {
                Hashtable replaced = new Hashtable();
                foreach (DataGridViewRow row in m_grid.Rows)
                {
                    string table = Convert.ToString(row.Cells[0].Value);
                    string with = Convert.ToString(row.Cells[1].Value);
                    if (!string.IsNullOrEmpty(with) && !string.Equals(table, with, StringComparison.OrdinalIgnoreCase))
                        replaced[table] = with;
                }
                return replaced;
            }
            // Keys are looked up by the row's table name with the Hashtable's own comparer. A
            // missing, empty or unlisted replacement resets the row to the table itself, and a
            // null value resets every row.
            set
            {
                foreach (DataGridViewRow row in m_grid.Rows)
                {
                    string table = Convert.ToString(row.Cells[0].Value);
                    DataGridViewComboBoxCell cell = (DataGridViewComboBoxCell)row.Cells[1];
                    string with = value == null ? null : value[table] as string;
                    cell.Value = !string.IsNullOrEmpty(with) && cell.Items.Contains(with) ? with : table;
                }
            }
        }

        /// <summary>
        /// Recurses through both sides of each join. Specification kinds other than table and join
        /// add nothing.
        /// </summary>
        private void CollectTables(PnPQuerySpecification specification, List<string> tables)
        {
            if (specification is PnPTableQuerySpecification table)
            {
                // Piping tables are read from the piping database and are never replaced.
                if (table.TableQualifier != "Piping" && m_db.Tables.Contains(table.TableName) && m_db.Tables[table.TableName].HasDerivedTables)
                    tables.Add(table.TableName);
            }
            else if (specification is PnPJoinQuerySpecification join)
            {
                CollectTables(join.LeftQuerySpecification, tables);
                CollectTables(join.RightQuerySpecification, tables);
            }
        }

        /// <summary>
        /// Walks depth first and yields each derived table before its own derived tables. For Valve
        /// with HandValve (which has GateValve) and CheckValve, the result is HandValve, GateValve,
        /// CheckValve. Evaluation is lazy, so each table is looked up only as the caller
        /// enumerates.
        /// </summary>
        private IEnumerable<string> AllDerived(PnPTable table)
        {
            foreach (string derived in table.DerivedTables)
            {
                yield return derived;
                foreach (string further in AllDerived(m_db.Tables[derived]))
                    yield return further;
            }
        }
    }
}
