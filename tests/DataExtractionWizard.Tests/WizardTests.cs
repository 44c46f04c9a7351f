/*
 * Drives the extraction wizard through the host while an Application.Idle handler plays the user.
 * On each idle tick the handler finds the visible wizard, records the shown page's type once in
 * m_pages, fills in what that page needs and clicks Next. m_refine lets a test act on the refine
 * page, and Link adds a second idle handler for the link dialog. After the host exits, the tests
 * read the settings file, the CSV and the drawing file that QSAVE wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DataExtractionWizard;
using ClosedXML.Excel;
using Xunit;

namespace DataExtractionWizard.Tests
{
    /// <summary>Runs the wizard command under Xvfb and clicks through its pages as a user would.</summary>
    public class WizardTests
    {
        /// <summary>
        /// Every descendant of root, depth first, with each parent before its children; root itself
        /// is left out.
        /// </summary>
        private static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>Clicks the check box of the unchecked rows showing the value, as the mouse does: the cell is edited, then its content clicked.</summary>
        private static void Check(DataGridView grid, string column, string value)
        {
            // The column is found by its bound property name, and the check box is taken to be the
            // first column.
            int index = grid.Columns.Cast<DataGridViewColumn>().Single(c => c.DataPropertyName == column).Index;
            foreach (DataGridViewRow row in grid.Rows)
                if (Convert.ToString(row.Cells[index].Value) == value && !(bool)row.Cells[0].Value)
                {
                    grid.CurrentCell = row.Cells[0];
                    // The check box is put into edit mode with the new value and marked dirty,
                    // then its content click is raised through the protected OnCellContentClick,
                    // so CellContentClick handlers see the pending value as they would on a mouse
                    // click; EndEdit then commits it.
                    grid.BeginEdit(false);
                    ((IDataGridViewEditingCell)row.Cells[0]).EditingCellFormattedValue = true;
                    grid.NotifyCurrentCellDirty(true);
                    typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, row.Index) });
                    grid.EndEdit();
                }
        }

        private readonly string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Page type names in the order shown across the whole host run, a second wizard run
        /// included.
        /// </summary>
        private readonly List<string> m_pages = new List<string>();
        private Action<Control> m_refine;   // what the user does on the refine page before Next

        private string Drawing => Path.Combine(m_folder, "plant.txt");

        public WizardTests()
        {
            Directory.CreateDirectory(m_folder);
            File.WriteAllText(Drawing,
                "BlockTableRecord handle=100 name=PUMP\n" +
                "BlockReference handle=200 block=PUMP position=10,0,0\n" +
                "AttributeReference owner=200 tag=TAG text=P-101 position=10,3,0\n" +
                "BlockReference handle=201 block=PUMP position=20,0,0\n" +
                "AttributeReference owner=201 tag=TAG text=P-102 position=20,3,0\n");
        }

        /// <summary>
        /// Runs the host on the drawing with the wizard loaded; each page shown is filled in (a new extraction: pumps.dxe,
        /// object PUMP, property TAG, output to pumps.csv; <paramref name="property"/> is checked too) and Next clicked.
        /// </summary>
        private int Run(TextReader answers, StringWriter output, string property, params string[] commands)
        {
            EventHandler step = (sender, e) =>
            {
                WizardBase wizard = Application.OpenForms.OfType<WizardBase>().FirstOrDefault(w => w.Visible);
                if (wizard == null || wizard.PageArea.Controls.Count == 0)
                    return;
                Control page = wizard.PageArea.Controls[0];
                // Idle fires many times while one page is shown, so a page already recorded last
                // is skipped; this way it is filled and Next is clicked only once.
                if (m_pages.LastOrDefault() == page.GetType().Name)
                    return;
                m_pages.Add(page.GetType().Name);
                if (page is BeginPanel)
                    All(page).OfType<TextBox>().Single(t => t.Name == "DxFileName").Text = Path.Combine(m_folder, "pumps.dxe");
                if (page is SelectObjectPanel)
                    Check(All(page).OfType<DataGridView>().Single(), "Object", "PUMP");
                // The property asked for is checked, or TAG when none is given.
                if (page is SelectPropertyPanel)
                    Check(All(page).OfType<DataGridView>().Single(), "Property", property ?? "TAG");
                if (page is RefineDataPanel)
                    m_refine?.Invoke(page);
                if (page is ChooseOutputPanel)
                {
                    All(page).OfType<CheckBox>().First(c => c.Text.StartsWith("Output")).Checked = true;
                    All(page).OfType<TextBox>().Single(t => t.Name == "OutputFileName").Text = Path.Combine(m_folder, "pumps.csv");
                }
                wizard.NavigateNext.PerformClick();
            };

            // Application.Idle is a static event, so the handler is removed in finally; if it
            // stayed attached, it would keep clicking in later tests.
            Application.Idle += step;
            try
            {
                // Arguments: the drawing, the wizard's assembly, then the commands in the order
                // they run.
                return HostRunner.Program.Run(new[] { Drawing, typeof(DXCommandLine).Assembly.Location }.Concat(commands).ToArray(), answers, output);
            }
            finally
            {
                Application.Idle -= step;
            }
        }

        [Theory]
        [InlineData("DATAEXTRACTION")]
        [InlineData("EATTEXT")]
        public void WizardExtractsTheCheckedPropertiesAndInsertsTheTable(string command)
        {
            var output = new StringWriter();
            // 50,50 answers the prompt for the table's insertion point.
            int exitCode = Run(new StringReader("50,50\n"), output, null, command, "QSAVE");

            Assert.Equal(0, exitCode);
            Assert.Equal(new[] { "BeginPanel", "DefineSourcePanel", "SelectObjectPanel", "SelectPropertyPanel", "RefineDataPanel", "ChooseOutputPanel", "TableStylePanel", "FinishPanel" }, m_pages);
            Assert.Contains("<Object>PUMP</Object>", File.ReadAllText(Path.Combine(m_folder, "pumps.dxe")));
            // The two tags differ, so each row keeps a count of 1.
            Assert.Equal(new[] { "Count,Name,TAG", "1,PUMP,P-101", "1,PUMP,P-102" }, File.ReadAllLines(Path.Combine(m_folder, "pumps.csv")));
            // placed at the point given, title row merged over the three columns, header row, two data rows
            string table = File.ReadAllLines(Drawing).Single(l => l.StartsWith("Table "));
            // Four rows: the merged title, the header and the two data rows; merge=0,0,0,2 covers
            // row 0 from column 0 to column 2.
            Assert.Contains("position=50,50,0 rows=4 columns=3", table);
            Assert.Contains("cell=Count cell=Name cell=TAG cell=1 cell=PUMP cell=P-101", table);
            Assert.Contains("merge=0,0,0,2", table);
        }

        /// <summary>Answer lines, each worked out when it is read (the table's handle exists once the wizard placed it).</summary>
        private sealed class LaterAnswers : TextReader
        {
            /// <summary>
            /// Each queued function runs only when its line is read, and ReadLine returns null once
            /// the queue is empty, as at the end of input.
            /// </summary>
            private readonly Queue<Func<string>> m_lines;

            public LaterAnswers(params Func<string>[] lines) { m_lines = new Queue<Func<string>>(lines); }

            public override string ReadLine() => m_lines.Count == 0 ? null : m_lines.Dequeue()();
        }

        [Fact]
        public void EditingAWizardTableRunsTheWizardAgainOnItsSettings()
        {
            // Runs while the edit command prompts, after the first run has placed the table; the
            // handle of the one Table in the current space is typed as the answer.
            Func<string> tableHandle = () =>
            {
                Database database = HostApplicationServices.WorkingDatabase;
                using (Transaction tr = database.TransactionManager.StartTransaction())
                    return ((BlockTableRecord)tr.GetObject(database.CurrentSpaceId, OpenMode.ForRead)).Cast<ObjectId>()
                        .Single(id => tr.GetObject(id, OpenMode.ForRead) is Table).Handle.ToString();
            };
            var output = new StringWriter();
            // make the table; then on its cell (2,0) edit the extraction, checking Position X as well
            int exitCode = Run(new LaterAnswers(() => "50,50", tableHandle, () => "2,0", () => ""), output, "Position X",
                "DATAEXTRACTION", "EDITDATAEXTRACTION", "QSAVE");

            Assert.Equal(0, exitCode);
            Assert.Contains("Edit Data Extraction: done", output.ToString());
            // The first run's eight pages are skipped; the edit run starts at DefineSourcePanel
            // and shows no TableStylePanel.
            Assert.Equal(new[] { "DefineSourcePanel", "SelectObjectPanel", "SelectPropertyPanel", "RefineDataPanel", "ChooseOutputPanel", "FinishPanel" }, m_pages.Skip(8));
            Assert.Contains("<Property>Position X</Property>", File.ReadAllText(Path.Combine(m_folder, "pumps.dxe")));
            Assert.Contains("Position X", File.ReadAllLines(Path.Combine(m_folder, "pumps.csv"))[0]);
            Assert.Single(File.ReadAllLines(Drawing), l => l.StartsWith("Table "));   // the edit inserts no second table
        }

        /// <summary>A workbook in the test folder whose first sheet holds the rows (cells separated by commas).</summary>
        private string Workbook(string name, params string[] rows)
        {
            // Line r of rows goes to sheet row r + 1 and its cell c to column c + 1, since
            // ClosedXML counts rows and columns from 1.
            string file = Path.Combine(m_folder, name);
            using (var workbook = new XLWorkbook())
            {
                IXLWorksheet sheet = workbook.AddWorksheet("Sheet1");
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Split(',').Length; c++)
                        sheet.Cell(r + 1, c + 1).Value = rows[r].Split(',')[c];
                workbook.SaveAs(file);
            }
            return file;
        }

        /// <summary>Clicks Link External Data on the refine page and fills its dialog in: the workbook (none: null), the table's key column and the sheet's.</summary>
        private static void Link(Control page, string workbook, string tableKey, string sheetKey)
        {
            // Filled on idle ticks that come while the click below is still running, which is why
            // the handler is attached only around that click.
            EventHandler fill = (sender, e) =>
            {
                ExternalLinkDialog dialog = Application.OpenForms.OfType<ExternalLinkDialog>().SingleOrDefault();
                // After OK is clicked the dialog can stay open for a few more ticks; checking for
                // DialogResult OK keeps it from being filled and accepted twice.
                if (dialog == null || dialog.DialogResult == DialogResult.OK)
                    return;
                // A null workbook leaves the path empty, which the refine steps use to unlink.
                All(dialog).OfType<TextBox>().First().Text = workbook ?? string.Empty;
                ComboBox[] keys = All(dialog).OfType<ComboBox>().ToArray();
                // The first combo box found takes the table's key column, and the second takes the
                // sheet's.
                keys[0].SelectedItem = tableKey;
                keys[1].SelectedItem = sheetKey;
                ((Button)dialog.AcceptButton).PerformClick();
            };
            Application.Idle += fill;
            try
            {
                All(page).OfType<Button>().Single(b => b.Name == "linkButton").PerformClick();
            }
            finally
            {
                Application.Idle -= fill;
            }
        }

        /// <summary>The refine page's grid as shown: the visible column headers, then each row's cells.</summary>
        private static string Shown(Control page)
        {
            DataGridView grid = All(page).OfType<DataGridView>().Single();
            // Only visible columns are used, in the order shown on screen rather than the order of
            // the Columns collection.
            List<DataGridViewColumn> columns = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            // Headers and each row's cells are joined by commas, and the header line and row lines
            // by "|"; a null cell shows as empty.
            return string.Join("|", new[] { string.Join(",", columns.Select(c => c.HeaderText)) }
                .Concat(grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(",", columns.Select(c => Convert.ToString(r.Cells[c.Index].Value))))));
        }

        [Fact]
        public void ASpreadsheetLinkedOnTheRefinePageFillsTheMatchingRows()
        {
            string pumps = Workbook("pumps.xlsx", "Tag,Service,Motor", "P-101,Cooling,M-1", "P-103,Fire,M-3");
            string weights = Workbook("weights.xlsx", "Weight,Tag", "120,P-102");
            var shown = new List<string>();
            m_refine = page =>
            {
                Link(page, pumps, "TAG", "Tag");
                shown.Add(Shown(page));
                // The weights sheet has its key in the second column and no row for P-101, so that
                // cell is left empty.
                Link(page, weights, "TAG", "Tag");   // replaces the first link
                shown.Add(Shown(page));
                Link(page, null, null, null);        // no spreadsheet: unlinked
                shown.Add(Shown(page));
                // The pumps link is made again last, so its columns are what the output file
                // holds.
                Link(page, pumps, "TAG", "Tag");
            };

            Assert.Equal(0, Run(new StringReader("50,50\n"), new StringWriter(), null, "DATAEXTRACTION"));
            Assert.Equal(new[]
            {
                "Count,Name,TAG,Service,Motor|1,PUMP,P-101,Cooling,M-1|1,PUMP,P-102,,",
                "Count,Name,TAG,Weight|1,PUMP,P-101,|1,PUMP,P-102,120",
                "Count,Name,TAG|1,PUMP,P-101|1,PUMP,P-102",
            }, shown);
            // P-102 has no row in the pumps sheet, which leaves Service and Motor empty, and
            // P-103, which matches no pump, adds no row.
            Assert.Equal(new[] { "Count,Name,TAG,Service,Motor", "1,PUMP,P-101,Cooling,M-1", "1,PUMP,P-102,," }, File.ReadAllLines(Path.Combine(m_folder, "pumps.csv")));
        }
    }
}
