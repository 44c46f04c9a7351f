using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnIDOverrule;
using Xunit;

namespace PnIDOverrule.Tests
{
    /// <summary>Stands in for the XRay painter (006): paints or unpaints the entity whose handle is answered.</summary>
    public class PaintCommands
    {
        private static ObjectId AskEntity()
        {
            var editor = Application.DocumentManager.MdiActiveDocument.Editor;
            return editor.GetEntity("Select entity").ObjectId;
        }

        [CommandMethod("TESTPAINT")]
        public static void Paint() =>
            PnIdDrawingOverrule.AddColor(AskEntity(), new PaintColorInfo { PaintColor = Color.FromRgb(255, 0, 0), Transparency = 50 });

        [CommandMethod("TESTUNPAINT")]
        public static void Unpaint() => PnIdDrawingOverrule.RemoveColor(AskEntity());
    }

    public class PnIdDrawingOverruleTests
    {
        private static string RunHost(string answers, params string[] commands)
        {
            string drawing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".txt");
            File.WriteAllText(drawing,
                "Line handle=2A start=0,0,0 end=10,0,0 color=3\n" +
                "Line handle=2B start=0,5,0 end=10,5,0 color=1\n");
            var args = new[] { drawing, typeof(PnIdDrawingOverrule).Assembly.Location, typeof(PaintCommands).Assembly.Location };
            var output = new StringWriter();
            int exitCode = HostRunner.Program.Run(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(args, commands)), new StringReader(answers), output);
            Assert.Equal(0, exitCode);
            return output.ToString();
        }

        [Fact]
        public void PaintedEntityIsDrawnInItsPaintColourOthersInTheirOwn()
        {
            string output = RunHost("2B\n", "TESTPAINT", "REGEN");

            Assert.Contains("2B Line line (0,5,0)-(10,5,0) color=255,0,0 alpha=128", output);
            Assert.Contains("2A Line line (0,0,0)-(10,0,0) color=3\n", output.Replace("\r", ""));
            Assert.False(Overrule.Overruling);
        }

        [Fact]
        public void RemovedEntityIsDrawnInItsOwnColourAgain()
        {
            string output = RunHost("2B\n2B\n", "TESTPAINT", "TESTUNPAINT", "REGEN");

            Assert.Contains("2B Line line (0,5,0)-(10,5,0) color=1\n", output.Replace("\r", ""));
        }
    }
}
