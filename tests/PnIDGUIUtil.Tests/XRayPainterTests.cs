using System;
using System.IO;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnIDOverrule;
using Xunit;

namespace PnIDGUIUtil.Tests
{
    /// <summary>Plays the painter toggle of the P&amp;ID UI: painter mode on, the active drawing X-rayed.</summary>
    public class PainterCommands
    {
        [CommandMethod("TESTPIDPAINTER")]
        public static void PainterOn()
        {
            XRayUtils.SetPainterMode(1);
            XRayUtils.XRayEntities();
        }
    }

    public class XRayPainterTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "xray-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // Painter mode off again: its idle and data link handlers go with it.
            XRayUtils.DeXRayEntities();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void PainterPaintsLinesByServiceThroughTheOverrule()
        {
            string drawing = PnIdDrawing.Make(m_folder,
                "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0 color=7\n" +
                "AcPpLineSegment handle=21 vertex=0,5,0 vertex=10,5,0 color=7\n" +
                "AcPpLineSegment handle=22 vertex=0,9,0 vertex=10,9,0 color=7\n",
                ("20", "Water"), ("21", "Steam"), ("22", "Air"));
            var output = new StringWriter();

            int exit = HostRunner.Program.Run(new[] { drawing, typeof(PnIdDrawingOverrule).Assembly.Location, typeof(XRayUtils).Assembly.Location,
                typeof(PainterCommands).Assembly.Location, "TESTPIDPAINTER", "REGEN" }, new StringReader(string.Empty), output);

            string text = output.ToString().Replace("\r", "");
            Assert.Equal(0, exit);
            // The style's colours: Water 5, Steam 1 (colour indexes).
            Assert.Contains("20 LineSegment line (0,0,0)-(10,0,0) color=5\n", text);
            Assert.Contains("21 LineSegment line (0,5,0)-(10,5,0) color=1\n", text);
            // Air has no colour setting (and the style no "not matched" one): drawn in its own colour.
            Assert.Contains("22 LineSegment line (0,9,0)-(10,9,0) color=7\n", text);
            Assert.True(XRayUtils.IsPainterModeOn());
        }
    }
}
