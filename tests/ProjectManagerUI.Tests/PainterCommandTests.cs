using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnIDOverrule;
using PnIDGUIUtil.Tests;
using Xunit;

namespace ProjectManagerUI.Tests
{
    public class PainterCommandTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pidpainter-" + Guid.NewGuid().ToString("N"));

        private static readonly string PlugIn = Path.Combine(Path.GetDirectoryName(typeof(PainterCommandTests).Assembly.Location), "Autodesk.ProcessPower.ProjectManagerUI.dll");

        public PainterCommandTests()
        {
            // Plays the P&ID UI module: it registers PIDPAINTERMODE (off) and paints the drawing when it turns on.
            Application.SetSystemVariable("PIDPAINTERMODE", (short)0);
            Application.SystemVariableChanged += PainterModeChanged;
        }

        private static void PainterModeChanged(object sender, SystemVariableChangedEventArgs e)
        {
            if (e.Name == "PIDPAINTERMODE" && XRayUtils.IsPainterModeOn())
                XRayUtils.XRayEntities();
        }

        public void Dispose()
        {
            Application.SystemVariableChanged -= PainterModeChanged;
            XRayUtils.DeXRayEntities();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>PIDPAINTER "on" turns painter mode on: the drawing is painted by the current style (Color by Service: Water 5, Steam 1).</summary>
        [Fact]
        public void PidPainterOnPaintsTheDrawingByService()
        {
            string drawing = PnIdDrawing.Make(m_folder,
                "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0 color=7\n" +
                "AcPpLineSegment handle=21 vertex=0,5,0 vertex=10,5,0 color=7\n",
                ("20", "Water"), ("21", "Steam"));
            var output = new StringWriter();

            int exit = HostRunner.Program.Run(new[] { drawing, typeof(PnIdDrawingOverrule).Assembly.Location, typeof(XRayUtils).Assembly.Location,
                PlugIn, "PIDPAINTER", "REGEN" }, new StringReader("on\n"), output);

            string text = output.ToString().Replace("\r", "");
            Assert.Equal(0, exit);
            Assert.Contains("20 LineSegment line (0,0,0)-(10,0,0) color=5\n", text);
            Assert.Contains("21 LineSegment line (0,5,0)-(10,5,0) color=1\n", text);
        }
    }
}
