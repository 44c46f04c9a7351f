/*
 * These tests run AutoCAD commands through HostRunner.Program.Run on one drawing, loading the
 * UIUtils assembly and this test assembly, whose OrthoViewCommands registers TESTORTHOFRONTVIEW
 * and TESTORTHOBOMSTYLE. Static fields carry data across the run: ModelFile is set before the
 * command and BomTextHeight is read after it. One test writes the ortho configuration to a file
 * named on standard input. One builds a metric plant project and reads the BOM table style's text
 * height. One writes a box model, makes a front view in an empty ortho drawing, saves it and reads
 * the view's lines back.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Drawings2d;
using Autodesk.ProcessPower.Ortho;
using Autodesk.ProcessPower.Ortho.Config;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dOrthoDrawingsUI;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace PnP3dOrthoDrawingsUI.Tests
{
    /// <summary>
    /// Stands in for the interactive part of PLANTORTHOCREATE (ortho drawing dialog, cube editor, viewport jig): makes
    /// the view the way PlantOrthoView.CreateOrthoView does once those are answered, through 022's UIUtils.
    /// </summary>
    public class OrthoViewCommands
    {
        /// <summary>
        /// This field is static because the host calls the command method with no instance, so the
        /// test has to set it before running TESTORTHOFRONTVIEW.
        /// </summary>
        internal static string ModelFile;

        [CommandMethod("TESTORTHOFRONTVIEW")]
        public static void FrontView()
        {
            // The view is centred on the box's centre (5,2,1). Its corners (-5,-3,-4) and (15,7,6)
            // pad the 10x4x2 box by 5 on every side, so the line at x=50..60, y=50 falls outside.
            OrthoPlantProject.MakeView(ModelFile, "Front", UIUtils.s_FrontView, 10, new Point3d(5, 2, 1), 20, 10, new Point3d(-5, -3, -4), new Point3d(15, 7, 6));
        }

        internal static double BomTextHeight;

        [CommandMethod("TESTORTHOBOMSTYLE")]
        public static void BomStyle()
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId styleId = PlantOrthoBOM.CreateBOMTableStyle("Ortho BOM");
            using (Transaction tr = db.TransactionManager.StartTransaction())
                BomTextHeight = ((TableStyle)tr.GetObject(styleId, OpenMode.ForRead)).TextHeight(RowType.DataRow);
        }
    }

    public class OrthoDrawingsJobTests : IDisposable
    {
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "ortho022-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Not every test opens a project (the config-writing test does not), and not every
            // test creates m_root, hence both checks.
            if (PlantApplication.CurrentProject != null)
                PlantApplication.CloseCurrentProject();
            if (Directory.Exists(m_root))
                Directory.Delete(m_root, true);
        }

        private string RunHost(string drawing, string input, params string[] commands)
        {
            var output = new StringWriter();
            // The argument order is the drawing, then the two assemblies to load, then the
            // commands to run in turn.
            string[] args = new[] { drawing, typeof(UIUtils).Assembly.Location, typeof(OrthoViewCommands).Assembly.Location }.Concat(commands).ToArray();
            int exitCode = HostRunner.Program.Run(args, new StringReader(input), output);
            // The transcript is passed as the failure message, so a non-zero exit shows what the
            // host printed.
            Assert.True(exitCode == 0, output.ToString());
            return output.ToString().Replace("\r", "");
        }

        [Fact]
        public void PlantOrthoWriteConfig_WritesTheOrthoConfigurationAndItsMetricCopy()
        {
            Directory.CreateDirectory(m_root);
            string file = Path.Combine(m_root, "OrthoConfig.xml");

            // The standard input line is the file path plus a newline, which answers the command's
            // prompt for where to write the configuration.
            string output = RunHost(Path.Combine(m_root, "d.txt"), file + "\n", "PlantOrthoWriteConfig");

            Assert.Contains("Command: PlantOrthoWriteConfig", output);
            OrthoConfigDefinition written = Util.Deserialize<OrthoConfigDefinition>(file);
            Assert.Contains(written.DefaultTheme.Symbols.LayerSchemes, s => s.Name == "Centerlines" && s.LayerName == "CENTER");
            // The metric copy is written beside the named file under the fixed name
            // OrthoConfigMetric.xml.
            Assert.True(File.Exists(Path.Combine(m_root, "OrthoConfigMetric.xml")));
        }

        [Fact]
        public void BomTableStyleOfAMetricProject_HasMillimetreText()
        {
            // a plant project whose piping part is metric, open as the current project
            string templateXml = Path.Combine(m_root, "Template", "Piping.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(templateXml));
            // The Units attribute on this template is what makes the piping part created from it
            // metric.
            File.WriteAllText(templateXml, "<Project Units=\"Metric\" />");
            PipingProject template = new PipingProject();
            template.InitializeNewContent(templateXml);
            string plantFolder = Path.Combine(m_root, "Plant");
            PlantProject plant = PlantProject.CreateProject(plantFolder, "Plant", "");
            plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D", ProjectFolder = Path.Combine(plantFolder, "Piping"), DrawingFolder = Path.Combine(plantFolder, "Piping", "Models"), Template = template,
            });
            plant.Close();
            new P3dProjectPartsApplication().Initialize();
            PlantApplication.OpenProject(Path.Combine(plantFolder, PlantProject.ProjectFileName));

            RunHost(Path.Combine(m_root, "d.txt"), "", "TESTORTHOBOMSTYLE");

            // The metric project's data-row text height comes out as exactly 3.
            Assert.Equal(3, OrthoViewCommands.BomTextHeight);
        }

        [Fact]
        public void FrontViewOfAModelBox_IsItsOutlineInTheOrthoDrawing()
        {
            // a plant project with an ortho part, open as the current project
            string partFolder = OrthoPlantProject.Open(m_root);
            // the 3D model: a 10x4x2 box solid at the origin and a line far outside the view
            OrthoViewCommands.ModelFile = Path.Combine(m_root, "Model.txt");
            // Bits of i choose each coordinate: bit 1 picks x 0 or 10, bit 2 picks y 0 or 4, and
            // bit 4 picks z 0 or 2. For example, i=5 (binary 101) gives vertex=10,0,2.
            string vertices = string.Concat(Enumerable.Range(0, 8).Select(i => string.Format(" vertex={0},{1},{2}", (i & 1) == 0 ? 0 : 10, (i & 2) == 0 ? 0 : 4, (i & 4) == 0 ? 0 : 2)));
            // The faces index those eight vertices. For example, face=0,2,3,1 uses only vertices
            // with bit 4 clear, which is the z=0 bottom.
            File.WriteAllText(OrthoViewCommands.ModelFile, "Solid3d handle=2A" + vertices + " face=0,2,3,1 face=4,5,7,6 face=0,1,5,4 face=2,6,7,3 face=0,4,6,2 face=1,3,7,5\n" +
                "Line handle=2B start=50,50,0 end=60,50,0\n");
            string orthoDrawing = Path.Combine(partFolder, "Orthos", "Ortho1.dwg");
            Directory.CreateDirectory(Path.GetDirectoryName(orthoDrawing));
            File.WriteAllText(orthoDrawing, "");   // an empty ortho drawing file

            // QSAVE runs after the view command, so the file on disk holds the new view when it is
            // read back below.
            RunHost(orthoDrawing, "", "TESTORTHOFRONTVIEW", "QSAVE");

            // read back: the view's lines in the saved ortho drawing
            var db = new Database(false, true);
            db.ReadDwgFile(orthoDrawing, FileOpenMode.OpenForReadAndAllShare, true, null);
            IDwgSheet sheet = Dwg2dDbx.GetSheet(db);
            Assert.Equal(1u, sheet.NumViews);
            IDwgView view = sheet.GetView("Front");
            string[] lines;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Coordinates are formatted with at most two decimals and sorted ordinally, so the
                // comparison is independent of representation order and of tiny rounding.
                lines = view.DwgRepresentations.Cast<ObjectId>().Select(id => (Line)tr.GetObject(id, OpenMode.ForRead))
                    .Select(l => string.Format("({0:0.##},{1:0.##})-({2:0.##},{3:0.##})", l.StartPoint.X, l.StartPoint.Y, l.EndPoint.X, l.EndPoint.Y))
                    .OrderBy(s => s, StringComparer.Ordinal).ToArray();
                Assert.Equal(0x2A, view.GetModelEntity(view.DwgRepresentations[0]).DbHandle);
            }
            // the box seen from the front (x right, z up) about the view centre (5,2,1): a 10x2 rectangle; the far line is clipped away
            Assert.Equal(new[] { "(-5,-1)-(-5,1)", "(-5,-1)-(5,-1)", "(-5,1)-(5,1)", "(5,-1)-(5,1)" }, lines);
        }
    }
}
