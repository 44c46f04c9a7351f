/*
 * Runs the iso commands end to end. Most tests write or pick a PCF and call HostRunner.Program.Run
 * with a drawing path, the test-commands assembly and a command name. They feed the PCF path and
 * then an output folder on standard input, and read back the XML or DWG files written to that
 * folder. Each test instance gets its own temporary folder, created in the constructor and deleted
 * with all its contents in Dispose. One test drives DefaultController directly: Input and Output
 * are set before Init, then ProcessInput and Terminate run. The last test checks PipeLengthInfo on
 * its own.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Iso;
using Autodesk.ProcessPower.Iso.IO;
using Autodesk.ProcessPower.Iso.Runtime;
using Xunit;

namespace IsoFactory.Tests
{
    /// <summary>
    /// 089's PlantPCF2XML through the host runner: a PCF read, passed through the generators and
    /// solvers (097) and written as the iso model's XML.
    /// </summary>
    public class IsoPipelineTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so the GUID gives each test a folder no other
        /// test shares, even when runs overlap.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "IsoPipelineTests-" + Guid.NewGuid().ToString("N"));

        public IsoPipelineTests() => Directory.CreateDirectory(m_folder);

        /// <summary>
        /// Deletes recursively, so the PCFs, output folders and drawings a test leaves behind go
        /// with the folder.
        /// </summary>
        public void Dispose() => Directory.Delete(m_folder, true);

        /// <summary>
        /// Five components chained end to end, each one's first END-POINT equal to the previous
        /// one's last. A 2000 mm pipe runs along X, an elbow turns it to Y, a pipe rises to 1500, a
        /// concentric reducer takes the bore from 100 to 80, and an 800 mm pipe ends at 2500.
        /// </summary>
        private const string Pcf =
            "UNITS-BORE MM\nUNITS-CO-ORDS MM\nPIPELINE-REFERENCE L-200\n" +
            "PIPE\n    END-POINT 0 0 0 100\n    END-POINT 2000 0 0 100\n    ITEM-CODE P100\n" +
            "ELBOW\n    END-POINT 2000 0 0 100\n    END-POINT 2150 150 0 100\n    CENTRE-POINT 2150 0 0\n    ITEM-CODE E100\n" +
            "PIPE\n    END-POINT 2150 150 0 100\n    END-POINT 2150 1500 0 100\n    ITEM-CODE P100\n" +
            "REDUCER-CONCENTRIC\n    END-POINT 2150 1500 0 100\n    END-POINT 2150 1700 0 80\n    ITEM-CODE R100\n" +
            "PIPE\n    END-POINT 2150 1700 0 80\n    END-POINT 2150 2500 0 80\n    ITEM-CODE P80\n";

        [Fact]
        public void PlantPCF2XML_WritesEachComponentWithItsDrawnCopy()
        {
            string pcf = Path.Combine(m_folder, "line.pcf");
            File.WriteAllText(pcf, Pcf);
            string outFolder = Path.Combine(m_folder, "out");
            Directory.CreateDirectory(outFolder);

            var output = new StringWriter();
            // The arguments are the drawing, the plug-in assembly and the command. The reader's
            // two lines answer the command's prompts in order: first the PCF path, then the output
            // folder.
            int exitCode = HostRunner.Program.Run(new[]
            {
                Path.Combine(m_folder, "iso.txt"), typeof(PnPIsoTestCommands).Assembly.Location, "PlantPCF2XML",
            }, new StringReader(pcf + "\n" + outFolder + "\n"), output);

            Assert.Equal(0, exitCode);
            // The XML file is named after the PCF's PIPELINE-REFERENCE, L-200.
            string xml = Path.Combine(outFolder, "L-200.xml");
            // The runner's transcript is the failure message, so a missing file shows what the
            // command printed.
            Assert.True(File.Exists(xml), output.ToString());
            // The model's concrete type is read from its xsi:type attribute, which lives in the
            // XML Schema instance namespace.
            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            var components = XDocument.Load(xml).Descendants("IsoComponent").ToList();
            // Five, one per PCF component; Assert.All then requires each of them to carry a
            // Representation.
            Assert.Equal(5, components.Count);
            Assert.All(components, c => Assert.NotNull(c.Element("Representation")));
            Assert.Contains(components, c => (string)c.Element("Model").Attribute(xsi + "type") == "Reducer");
        }
    
        [Fact]
        public void PlantPCF2XML_PutsTheItemAndWeldNumbersOnTheComponents()
        {
            // HW-410: a weld neck flange, three pipes and two elbows, butt welded.
            string pcf = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HW-410.pcf");
            string outFolder = Path.Combine(m_folder, "out");
            Directory.CreateDirectory(outFolder);

            int exitCode = HostRunner.Program.Run(new[]
            {
                Path.Combine(m_folder, "iso.txt"), typeof(PnPIsoTestCommands).Assembly.Location, "PlantPCF2XML",
            }, new StringReader(pcf + "\n" + outFolder + "\n"), new StringWriter());

            Assert.Equal(0, exitCode);
            // One Model element per IsoComponent, kept in document order so the next asserts can
            // compare sequences.
            var models = XDocument.Load(Path.Combine(outFolder, "HW-410.xml")).Descendants("IsoComponent").Select(c => c.Element("Model")).ToList();
            // Looks an attribute up by its Name. SingleOrDefault gives null when the attribute is
            // absent and throws if it appears twice, so a duplicated PartNumber or WeldNumber
            // fails the test.
            string Value(XElement model, string name) => model.Element("Attributes").Elements("Attribute").Where(a => (string)a.Attribute("Name") == name).Select(a => a.Value).SingleOrDefault();
            // The bill of materials' row numbers (its index, PartNumber): the flange 1, the pipes 2, the elbows 3.
            Assert.Equal(new[] { "1", "2", "3", "2", "3", "2" }, models.Where(m => (string)m.Attribute("ClassName") != "WELD").Select(m => Value(m, "PartNumber")));
            // The Welds list's numbers on the five welds the run adds.
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, models.Where(m => (string)m.Attribute("ClassName") == "WELD").Select(m => Value(m, "WeldNumber")).OrderBy(n => n));
        }

        [Fact]
        public void PlantPCF2XML_KeepsTheComponentsOfALineTooLongForOneSheet()
        {
            // 201 pipes: more than a sheet's 200 components, so the split stage solves the model itself.
            string pcf = Path.Combine(m_folder, "long.pcf");
            // Builds 201 pipes of 100 mm along X, each starting where the previous one ends. Pipe
            // i runs from i*100 to i*100+100, so pipe 0 covers 0-100 and pipe 200 covers
            // 20000-20100.
            File.WriteAllText(pcf, "UNITS-BORE MM\nUNITS-CO-ORDS MM\nPIPELINE-REFERENCE L-300\n" + string.Concat(Enumerable.Range(0, 201).Select(i =>
                $"PIPE\n    END-POINT {i * 100} 0 0 100\n    END-POINT {i * 100 + 100} 0 0 100\n    ITEM-CODE P100\n")));
            string outFolder = Path.Combine(m_folder, "out");
            Directory.CreateDirectory(outFolder);

            int exitCode = HostRunner.Program.Run(new[]
            {
                Path.Combine(m_folder, "iso.txt"), typeof(PnPIsoTestCommands).Assembly.Location, "PlantPCF2XML",
            }, new StringReader(pcf + "\n" + outFolder + "\n"), new StringWriter());

            Assert.Equal(0, exitCode);
            // Counts pipes over every XML in the folder, so a line written as several files still
            // counts once per pipe. A total of 201 means none was dropped or repeated.
            var pipes = Directory.GetFiles(outFolder, "*.xml").SelectMany(x => XDocument.Load(x).Descendants("IsoComponent"))
                .Where(c => (string)c.Element("Model").Attribute("ClassName") == "PIPE");
            Assert.Equal(201, pipes.Count());
        }

        [Fact]
        public void PlantPCF2DWG_DrawsEachPipelineWithDimensionsAndItsBillOfMaterials()
        {
            string outFolder = Path.Combine(m_folder, "out");
            Directory.CreateDirectory(outFolder);
            string pcf = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TwoLines.pcf");

            var output = new StringWriter();
            int exitCode = HostRunner.Program.Run(new[]
            {
                Path.Combine(m_folder, "iso.txt"), typeof(PnPIsoTestCommands).Assembly.Location, "PlantPCF2DWG",
            }, new StringReader(pcf + "\n" + outFolder + "\n"), output);

            Assert.Equal(0, exitCode);
            // TwoLines.pcf holds two pipelines, and each gets its own drawing named after its
            // reference: L-100.dwg and L-200.dwg.
            string dwg = Path.Combine(outFolder, "L-100.dwg");
            Assert.True(File.Exists(dwg), output.ToString());
            Assert.True(File.Exists(Path.Combine(outFolder, "L-200.dwg")), output.ToString());
            // An empty database, with no default drawing and no document, into which the written
            // file is read.
            var read = new Database(false, true);
            read.ReadDwgFile(dwg, FileOpenMode.OpenForReadAndAllShare, true, null);
            using (Transaction tr = read.TransactionManager.StartTransaction())
            {
                // Opens the model space record through the block table; the drawn components are
                // its entities.
                var model = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(read.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                var entities = model.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).ToList();
                // Flange, tee and elbow by their PCF SKEY symbols; the four pipes drawn, the one along Z too.
                Assert.Equal(new[] { "ELBW", "FLWN", "TEBW" }, entities.OfType<BlockReference>().Where(b => !(b is Table)).Select(b => b.Name).OrderBy(n => n));
                // One polyline per pipe, four in all, including the pipe along Z, which still gets
                // a drawn polyline.
                Assert.Equal(4, entities.OfType<Polyline>().Count());
                // The string dimensions of the legs (to the elbow's centre, the branch from the tee's) read the PCF's lengths, not the drawn ones.
                Assert.Equal(new[] { "1000", "2150", "800" }, entities.OfType<RotatedDimension>().Select(d => d.DimensionText).OrderBy(t => t));
                // Seen along the view direction (1,1,1), the drawn components lie in the configured drawing area (origin 0,300, 800 x 500).
                var toView = Autodesk.AutoCAD.Geometry.Matrix3d.WorldToPlane(new Autodesk.AutoCAD.Geometry.Vector3d(1, 1, 1));
                // Table derives from BlockReference, so the bill-of-materials table is filtered
                // out here as it is for the symbol names. The points taken are the symbol
                // insertion points plus every polyline vertex, each moved into the view plane.
                var drawn = entities.OfType<BlockReference>().Where(b => !(b is Table)).Select(b => b.Position)
                    .Concat(entities.OfType<Polyline>().SelectMany(p => Enumerable.Range(0, p.NumberOfVertices).Select(p.GetPoint3dAt))).Select(p => p.TransformBy(toView));
                // The drawing area starts at (0,300) and measures 800 x 500, so X must fall in
                // 0-800 and Y in 300-800 (300 + 500).
                Assert.All(drawn, p => Assert.True(p.X >= 0 && p.X <= 800 && p.Y >= 300 && p.Y <= 800, p.ToString()));
                // The bill of materials: one row per item code, its description from MATERIALS and its count.
                var table = entities.OfType<Table>().Single();
                // Copies every cell's text into a string array per row, header rows included.
                var rows = Enumerable.Range(0, table.Rows.Count).Select(r => Enumerable.Range(0, table.Columns.Count).Select(c => table.Cells[r, c].TextString).ToArray()).ToList();
                // Column 2 holds the item code, so Single finds the one row for P100. Skip(1)
                // drops the first column, leaving description, item code and count.
                Assert.Equal(new[] { "PIPE SMLS 100", "P100", "4" }, rows.Single(r => r[2] == "P100").Skip(1));
                Assert.Equal(new[] { "TEE EQUAL 100", "T100", "1" }, rows.Single(r => r[2] == "T100").Skip(1));
            }
        }

        [Fact]
        public void TableTypeNamingAnUnconfiguredSchemeLogsAnErrorAndTheDrawingIsStillWritten()
        {
            string outFolder = Path.Combine(m_folder, "out");
            // Builds the pipeline by hand instead of through the runner. The working directory is
            // the test output folder, so the bare config file name below is found there.
            var controller = new DefaultController { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory };
            controller.Config.ConfigFilePath = "IsoConfigMetric.xml";
            controller.Input = new PCFReader(controller) { FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TwoLines.pcf") };
            controller.Output = new DWGWriter(controller) { OutputPath = outFolder };
            controller.Init();
            // Single throws unless the config has exactly one table type. Its scheme is renamed
            // between Init and ProcessInput, so the run that follows uses the new name.
            controller.Config.Settings.Table.TableTypes.Single().SchemeName = "NO SUCH SCHEME";

            controller.ProcessInput();
            controller.Terminate();

            // The unknown scheme sets ErrorsEncountered, yet processing goes on: the next assert
            // finds the drawing still written.
            Assert.True(controller.ErrorsEncountered);
            Assert.True(File.Exists(Path.Combine(outFolder, "L-100.dwg")));
        }

        [Fact]
        public void PipeLengthLimitsWithoutNeighbourOverridesAreTheConfiguredOnes()
        {
            // Only the configured limits are set; no neighbour values are given, so the
            // Max/MinPipeLength properties must report 500 and 50 unchanged.
            var info = new Autodesk.ProcessPower.Iso.Solver.PipeLengthInfo { MaxLength = 500, MinLength = 50 };

            Assert.Equal(500, info.MaxPipeLength);
            Assert.Equal(50, info.MinPipeLength);
        }
    }
}
