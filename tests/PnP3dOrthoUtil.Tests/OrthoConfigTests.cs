using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Ortho;
using Autodesk.ProcessPower.Ortho.Config;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace PnP3dOrthoUtil.Tests
{
    /// <summary>Stands in for the ortho drawing commands (022) that read, migrate and save the ortho settings file.</summary>
    public class OrthoCommands
    {
        internal static string ConfigFile;

        [CommandMethod("TESTORTHOMIGRATE")]
        public static void Migrate()
        {
            var definition = Util.Deserialize<OrthoConfigDefinition>(ConfigFile);
            if (definition.MigrateConfig())
                Util.Serialize(ConfigFile, definition, true);
            var editor = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                foreach (ObjectId id in layers)
                {
                    var layer = (LayerTableRecord)tr.GetObject(id, OpenMode.ForRead);
                    string linetype = layer.LinetypeObjectId.IsNull ? "-" : ((LinetypeTableRecord)tr.GetObject(layer.LinetypeObjectId, OpenMode.ForRead)).Name;
                    editor.WriteMessage("\nLAYER " + layer.Name + " " + layer.Color.ColorIndex + " " + linetype);
                }
                tr.Commit();
            }
        }

        [CommandMethod("TESTORTHOTHEME")]
        public static void Theme()
        {
            var context = new OrthoThemeContext(Util.Deserialize<OrthoConfigDefinition>(ConfigFile));
            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage(
                "\nSTYLES " + string.Join(",", context.DimensionStyles.Cast<string>()) + "|" + string.Join(",", context.TextStyles.Cast<string>()) +
                "|" + string.Join(",", context.MLeaderStyles.Cast<string>()) + "|" + string.Join(",", context.LayerNames.Cast<string>()) +
                "\nTHEME " + context.DimensionStyle + " " + context.layerMappingDic["Insulation"] + " " + context.SmallBorePipingSize);
        }
    }

    public class OrthoConfigTests
    {
        private const string Config =
            "<?xml version=\"1.0\"?>\n<OrthoConfigDefinition Name=\"Default\">\n  <!-- kept comment -->\n  <Themes>\n    <Theme Name=\"Standard\">\n" +
            "      <Symbols><LayerSchemes>\n        <LayerScheme Name=\"Small Bore Piping\" LayerName=\"SMALLBORE\" Size=\"2\" />\n" +
            "      </LayerSchemes></Symbols>\n      <ThemeContext><DimensionStyle>Ortho</DimensionStyle></ThemeContext>\n    </Theme>\n  </Themes>\n</OrthoConfigDefinition>\n";

        private static string RunHost(params string[] commands)
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            OrthoCommands.ConfigFile = Path.Combine(folder, "OrthoConfig.xml");
            File.WriteAllText(OrthoCommands.ConfigFile, Config);
            File.WriteAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "acad.lin"), "*DASHED2,Dashed (.5x) _ _ _\nA,.25,-.125\n");
            string drawing = Path.Combine(folder, "d.txt");
            File.WriteAllText(drawing, "Line start=0,0,0 end=10,0,0\n");   // a plain drawing: the host gives it the Standard multileader style
            var output = new StringWriter();
            int exitCode = HostRunner.Program.Run(new[] { drawing, typeof(Util).Assembly.Location, typeof(OrthoCommands).Assembly.Location }.Concat(commands).ToArray(), new StringReader(""), output);
            Assert.Equal(0, exitCode);
            return output.ToString().Replace("\r", "");
        }

        [Fact]
        public void MigrateAddsTheNewLayerSchemesAndTheirLayersOnceAndKeepsComments()
        {
            string output = RunHost("TESTORTHOMIGRATE", "TESTORTHOMIGRATE");

            Assert.Contains("LAYER INSULATION 112 DASHED2", output);
            Assert.Contains("LAYER FASTENERS 1 -", output);
            Assert.Contains("LAYER SINGLELINE 5 -", output);
            var definition = Util.Deserialize<OrthoConfigDefinition>(OrthoCommands.ConfigFile);
            Assert.Equal(new[] { "Small Bore Piping", "Insulation", "Fasteners", "Single Line Piping" }, definition.DefaultTheme.Symbols.LayerSchemes.Select(s => s.Name));
            Assert.Contains("<!-- kept comment -->", File.ReadAllText(OrthoCommands.ConfigFile));
        }

        [Fact]
        public void ThemeContextReadsTheDrawingStylesAndTheDefaultThemeMapping()
        {
            string output = RunHost("TESTORTHOMIGRATE", "TESTORTHOTHEME");

            Assert.Contains("STYLES Standard|Standard|Standard|0,INSULATION,FASTENERS,SINGLELINE", output);
            Assert.Contains("THEME Ortho INSULATION 2", output);
        }

        [Fact]
        public void SizesShowInTheProjectUnits()
        {
            Assert.Equal("1'-2 1/2\"", Util.ConvertSizeFromDoubleToUserUnits(14.5, ProjectUnitsType.Metric));
            Assert.Equal("14.50", Util.ConvertSizeFromDoubleToUserUnits(14.5, ProjectUnitsType.Imperial));
            Assert.Equal(string.Empty, Util.ConvertSizeFromDoubleToUserUnits(double.NaN, ProjectUnitsType.Imperial));
        }
    }
}
