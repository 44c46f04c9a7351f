/*
 * Runs PIDPAINTER on, REGEN, PIDPAINTER off and REGEN in a single host run. The drawing is a P&ID
 * drawing with three line segments whose services are Water, Steam and Air. The test checks the
 * colours each regeneration prints. Dispose closes the project the run made current and deletes
 * the temporary folder.
 */
using System;
using System.IO;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnIDOverrule;
using Autodesk.ProcessPower.PnIDUi;
using PnIDGUIUtil.Tests;
using Xunit;

namespace ProjectManagerUI.Tests
{
    public class PainterCommandTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pidpainter-" + Guid.NewGuid().ToString("N"));

        private static readonly string PlugIn = Path.Combine(Path.GetDirectoryName(typeof(PainterCommandTests).Assembly.Location), "Autodesk.ProcessPower.ProjectManagerUI.dll");

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// PIDPAINTER "on" (the P&amp;ID UI module loaded with the P&amp;ID plug-ins) paints the drawing by the current style
        /// (Color by Service: Water 5, Steam 1; Air has no colour and keeps its own); "off" takes the painting away.
        /// </summary>
        [Fact]
        public void PidPainterOnPaintsTheDrawingByServiceAndOffUnpaintsIt()
        {
            string drawing = PnIdDrawing.Make(m_folder,
                "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0 color=7\n" +
                "AcPpLineSegment handle=21 vertex=0,5,0 vertex=10,5,0 color=7\n" +
                "AcPpLineSegment handle=22 vertex=0,9,0 vertex=10,9,0 color=7\n",
                ("20", "Water"), ("21", "Steam"), ("22", "Air"));
            var output = new StringWriter();

            // The P&ID assemblies load before the plug-in. The input lines "on" and "off" answer
            // the two PIDPAINTER prompts in that order.
            int exit = HostRunner.Program.Run(new[] { drawing, typeof(PnIdDrawingOverrule).Assembly.Location, typeof(XRayUtils).Assembly.Location,
                typeof(PnIDUiApplication).Assembly.Location, PlugIn, "PIDPAINTER", "REGEN", "PIDPAINTER", "REGEN" }, new StringReader("on\noff\n"), output);

            string text = output.ToString().Replace("\r", "");
            Assert.Equal(0, exit);
            // Splitting at each REGEN prompt gives three pieces: [0] before the first REGEN, [1]
            // after painting and [2] after unpainting. A length of 3 proves there are exactly two
            // REGEN echoes.
            string[] regens = text.Split(new[] { "Command: REGEN\n" }, StringSplitOptions.None);
            Assert.Equal(3, regens.Length);
            Assert.Contains("20 LineSegment line (0,0,0)-(10,0,0) color=5\n", regens[1]);
            Assert.Contains("21 LineSegment line (0,5,0)-(10,5,0) color=1\n", regens[1]);
            Assert.Contains("22 LineSegment line (0,9,0)-(10,9,0) color=7\n", regens[1]);
            Assert.Contains("20 LineSegment line (0,0,0)-(10,0,0) color=7\n", regens[2]);
            Assert.Contains("21 LineSegment line (0,5,0)-(10,5,0) color=7\n", regens[2]);
        }
    }
}
