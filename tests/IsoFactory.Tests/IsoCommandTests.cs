using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso.Runtime;
using Xunit;

// The host runner plays one host session at a time (one document manager): its tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IsoFactory.Tests
{
    /// <summary>
    /// 089's other commands through the host runner on the two-pipeline PCF: the relation graph,
    /// the unsolved view, the settings file and the exported bill of materials.
    /// </summary>
    public class IsoCommandTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "IsoCommandTests-" + Guid.NewGuid().ToString("N"));

        public IsoCommandTests() => Directory.CreateDirectory(m_folder);

        public void Dispose() => Directory.Delete(m_folder, true);

        private string Out => Path.Combine(m_folder, "out");

        private string Run(string command, string answers)
        {
            var output = new StringWriter();
            int exitCode = HostRunner.Program.Run(new[]
            {
                Path.Combine(m_folder, "iso.txt"), typeof(PnPIsoTestCommands).Assembly.Location, command,
            }, new StringReader(answers), output);
            Assert.True(exitCode == 0, output.ToString());
            return output.ToString();
        }

        private string RunOnPcf(string command) =>
            Run(command, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TwoLines.pcf") + "\n" + Out + "\n");

        [Fact]
        public void PlantPCF2DOT_WritesEachPipelinesConnectionGraph()
        {
            RunOnPcf("PlantPCF2DOT");

            string dot = File.ReadAllText(Path.Combine(Out, "L-100.dot"));
            Assert.StartsWith("digraph G {", dot);
            Assert.Contains("ThreePortFitting (TEE | TEBW)", dot);
            // The tee's branch end leads through its weld to the branch pipe.
            Assert.Contains("(S3|S1)", dot);
            Assert.True(File.Exists(Path.Combine(Out, "L-200.dot")));
        }

        [Fact]
        public void PlantPCFView_DrawsTheUnsolvedModelAtItsPcfCoordinates()
        {
            RunOnPcf("PlantPCFView");

            var read = new Database(false, true);
            read.ReadDwgFile(Path.Combine(Out, "L-100.dwg"), FileOpenMode.OpenForReadAndAllShare, true, null);
            using (Transaction tr = read.TransactionManager.StartTransaction())
            {
                var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(read.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                var entities = model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).ToList();
                var tee = entities.OfType<BlockReference>().Single(b => b.Name == "TEBW");
                Assert.Equal(1150, tee.Position.X, 6);
                Assert.Contains(entities.OfType<Polyline>(), p => p.Length > 899.999 && p.Length < 900.001);
                // The pipe running along Z, drawn in a plane through it.
                Assert.Contains(entities.OfType<Polyline>(), p => p.Length > 849.999 && p.Length < 850.001);
            }
        }

        [Fact]
        public void PlantIsoWriteConfig_WritesTheDefaultSettings()
        {
            string path = Path.Combine(m_folder, "IsoConfig.xml");
            Run("PlantIsoWriteConfig", path + "\n");

            var root = XDocument.Load(path).Root;
            Assert.Equal("IsoConfigDefinition", root.Name.LocalName);
            Assert.Equal("IsoLog.txt", (string)root.Element("Files").Attribute("LogFile"));
        }

        [Fact]
        public void PlantIsoExportTable_ExportsEachPipelinesBillOfMaterials()
        {
            string output = RunOnPcf("PlantIsoExportTable");

            string csv = Path.Combine(Out, "L-200.csv");
            Assert.Contains(csv, output);
            var lines = File.ReadAllLines(csv);
            Assert.Equal("PT NO,DESCRIPTION,ITEM CODE,QTY", lines[1]);
            // Rows numbered from 1, the first one too; the two flanges on one row.
            Assert.Equal("1,PIPE SMLS 80,P80,1", lines[2]);
            Assert.Equal("2,FLANGE WN 80,FL80,2", lines[3]);
        }
    }
}
