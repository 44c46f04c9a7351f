/*
 * Runs the extraction commands in a host that loads a text drawing and the wizard's assembly,
 * types the given answers at its prompts and captures what it prints. The drawing has three PUMP
 * block references, two of them tagged P-101. The last test works on TableLook directly, linking a
 * sheet to the extracted rows and then unlinking it.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DataExtractionWizard;
using Xunit;

namespace DataExtractionWizard.Tests
{
    public class DataExtractionTests
    {
        /// <summary>
        /// The two P-101 references agree on block name, tag and layer, so an extraction that
        /// combines identical rows makes one row with a count of 2; the Line is not a PUMP
        /// reference and gives no row.
        /// </summary>
        private const string Drawing =
            "LayerTableRecord name=Equipment color=3\n" +
            "BlockTableRecord handle=100 name=PUMP\n" +
            "AttributeDefinition owner=100 tag=TAG text=P-1 position=0,3,0\n" +
            "BlockReference handle=200 block=PUMP position=10,0,0 layer=Equipment\n" +
            "AttributeReference owner=200 tag=TAG text=P-101 position=10,3,0\n" +
            "BlockReference handle=201 block=PUMP position=20,0,0 layer=Equipment\n" +
            "AttributeReference owner=201 tag=TAG text=P-102 position=20,3,0\n" +
            "BlockReference handle=202 block=PUMP position=30,0,0 layer=Equipment\n" +
            "AttributeReference owner=202 tag=TAG text=P-101 position=30,3,0\n" +
            "Line start=0,0,0 end=40,0,0\n";

        private readonly string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public DataExtractionTests()
        {
            Directory.CreateDirectory(m_folder);
            File.WriteAllText(Path.Combine(m_folder, "plant.txt"), Drawing);
        }

        /// <summary>
        /// The host opens the drawing, loads the assembly, and runs the command and then QSAVE,
        /// reading each prompt's answer from a line of answers; its exit code is handed back
        /// through exitCode.
        /// </summary>
        private string Run(string answers, string command, out int exitCode)
        {
            var output = new StringWriter();
            exitCode = HostRunner.Program.Run(new[]
            {
                Path.Combine(m_folder, "plant.txt"), typeof(DXCommandLine).Assembly.Location, command, "QSAVE",
            }, new StringReader(answers), output);
            return output.ToString();
        }

        /// <summary>
        /// Writes a settings file with the listed drawings spliced in; the output pumps.csv is
        /// named without a folder, and the tests look for it beside the settings file.
        /// </summary>
        private string WriteSettings(string drawings)
        {
            string settings = Path.Combine(m_folder, "pumps.dxe");
            File.WriteAllText(settings,
                "<DataExtraction currentDrawing=\"true\">" + drawings +
                "<Object>PUMP</Object><Property>Attribute:TAG</Property><Property>Layer</Property>" +
                "<DisplayName key=\"Attribute:TAG\">Tag</DisplayName><Output file=\"pumps.csv\" /></DataExtraction>");
            return settings;
        }

        [Theory]
        [InlineData("-DATAEXTRACTION")]
        [InlineData("-EATTEXT")]
        public void CommandLineExtractionWritesCombinedRowsFromTheSettingsFile(string command)
        {
            // The only answer is the path of the settings file.
            string output = Run(WriteSettings(string.Empty) + "\n", command, out int exitCode);

            Assert.Equal(0, exitCode);
            // The header Tag comes from the DisplayName set for Attribute:TAG.
            Assert.Contains("Extracted 2 row(s)", output);
            Assert.Equal(new[] { "Count,Name,Tag,Layer", "2,PUMP,P-101,Equipment", "1,PUMP,P-102,Equipment" },
                File.ReadAllLines(Path.Combine(m_folder, "pumps.csv")));
        }

        [Fact]
        public void MissingOrInvalidSettingsFileIsAskedForAgain()
        {
            // The first answer names no file and the second names the drawing, which exists but is
            // not a settings file; then the answers run out and nothing is written.
            string output = Run("nothere.dxe\n" + Path.Combine(m_folder, "plant.txt") + "\n", "-DATAEXTRACTION", out _);

            Assert.Contains("The file does not exist.", output);
            Assert.Contains("The file is not a valid data extraction file.", output);
            Assert.False(File.Exists(Path.Combine(m_folder, "pumps.csv")));
        }

        [Fact]
        public void ExtractionStopsWhenAListedDrawingIsMissing()
        {
            string output = Run(WriteSettings("<Drawing>gone.txt</Drawing>") + "\n", "-DATAEXTRACTION", out _);

            Assert.Contains("Some drawings listed in the data extraction file were not found.", output);
            Assert.False(File.Exists(Path.Combine(m_folder, "pumps.csv")));
        }

        [Fact]
        public void LinkedColumnsTakeFreeNamesAndUnlinkingDropsTheirSort()
        {
            var raw = new DataTable();
            raw.Columns.Add(TableLook.CountColumn, typeof(int)).Caption = "Count";
            raw.Columns.Add(TableLook.NameColumn).Caption = "Name";
            raw.Columns.Add("TAG");
            raw.Rows.Add(1, "PUMP", "P-101");
            var sheet = new DataTable();
            sheet.Columns.Add("Tag");
            sheet.Columns.Add("Name");   // as the report's Name column is shown
            sheet.Rows.Add("P-101", "Pump A");
            var look = new TableLook(raw);

            // The sheet's Name column collides with the report's Name and is added as Name1; the
            // sheet's key column Tag is not added, because TAG already holds the key.
            look.MergeTableRemovePrevious(new MergeSetting(sheet, "TAG", "Tag"));
            Assert.Equal(new[] { "Count", "Name", "TAG", "Name1" }, look.CreateAcDbTable().Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            look.UpdateSortString("Name1", true);
            // Removing the link drops Name1, and with it the sort that named Name1.
            look.RemovePreviousLink();

            Assert.Equal(string.Empty, look.SortSpecification);
            Assert.Equal(new[] { "Count", "Name", "TAG" }, look.CreateAcDbTable().Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        }
    }
}
