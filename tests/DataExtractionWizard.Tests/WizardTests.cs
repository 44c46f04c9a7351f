using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DataExtractionWizard;
using Xunit;

namespace DataExtractionWizard.Tests
{
    /// <summary>Runs the wizard command under Xvfb and clicks through its pages as a user would.</summary>
    public class WizardTests
    {
        private static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        private static void Check(DataGridView grid, string column, string value)
        {
            int index = grid.Columns.Cast<DataGridViewColumn>().Single(c => c.DataPropertyName == column).Index;
            foreach (DataGridViewRow row in grid.Rows)
                if (Convert.ToString(row.Cells[index].Value) == value)
                    row.Cells[0].Value = true;
            grid.EndEdit();
        }

        [Theory]
        [InlineData("DATAEXTRACTION")]
        [InlineData("EATTEXT")]
        public void WizardExtractsTheCheckedPropertiesAndInsertsTheTable(string command)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string drawing = Path.Combine(folder, "plant.txt");
            File.WriteAllText(drawing,
                "BlockTableRecord handle=100 name=PUMP\n" +
                "BlockReference handle=200 block=PUMP position=10,0,0\n" +
                "AttributeReference owner=200 tag=TAG text=P-101 position=10,3,0\n" +
                "BlockReference handle=201 block=PUMP position=20,0,0\n" +
                "AttributeReference owner=201 tag=TAG text=P-102 position=20,3,0\n");
            var pages = new List<string>();

            EventHandler step = (sender, e) =>
            {
                WizardBase wizard = Application.OpenForms.OfType<WizardBase>().FirstOrDefault();
                if (wizard == null || wizard.PageArea.Controls.Count == 0)
                    return;
                Control page = wizard.PageArea.Controls[0];
                if (pages.LastOrDefault() == page.GetType().Name)
                    return;
                pages.Add(page.GetType().Name);
                if (page is BeginPanel)
                    All(page).OfType<TextBox>().Single(t => t.Name == "DxFileName").Text = Path.Combine(folder, "pumps.dxe");
                if (page is SelectObjectPanel)
                    Check(All(page).OfType<DataGridView>().Single(), "Object", "PUMP");
                if (page is SelectPropertyPanel)
                    Check(All(page).OfType<DataGridView>().Single(), "Property", "TAG");
                if (page is ChooseOutputPanel)
                {
                    All(page).OfType<CheckBox>().First(c => c.Text.StartsWith("Output")).Checked = true;
                    All(page).OfType<TextBox>().Single(t => t.Name == "OutputFileName").Text = Path.Combine(folder, "pumps.csv");
                }
                wizard.NavigateNext.Enabled = true;
                wizard.NavigateNext.PerformClick();
            };

            Application.Idle += step;
            var output = new StringWriter();
            int exitCode;
            try
            {
                exitCode = HostRunner.Program.Run(new[] { drawing, typeof(DXCommandLine).Assembly.Location, command, "QSAVE" },
                    new StringReader("50,50\n"), output);
            }
            finally
            {
                Application.Idle -= step;
            }

            Assert.Equal(0, exitCode);
            Assert.Equal(new[] { "BeginPanel", "DefineSourcePanel", "SelectObjectPanel", "SelectPropertyPanel", "RefineDataPanel", "ChooseOutputPanel", "TableStylePanel", "FinishPanel" }, pages);
            Assert.Contains("<Object>PUMP</Object>", File.ReadAllText(Path.Combine(folder, "pumps.dxe")));
            Assert.Equal(new[] { "Count,Name,TAG", "1,PUMP,P-101", "1,PUMP,P-102" }, File.ReadAllLines(Path.Combine(folder, "pumps.csv")));
            Assert.Contains("Table ", File.ReadAllText(drawing));
        }
    }
}
