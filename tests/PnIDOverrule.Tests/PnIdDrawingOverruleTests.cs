/*
 * Checks that the drawing overrule paints P&ID line segments in the colours of the project's
 * current painter style, and gives them back their own colours when painting stops. Each test
 * builds a drawing and its project with PnIdDrawing.Make, changes colour settings on the PnId part
 * and opens the drawing. It then renders the current space to text with DisplayList.Draw, once
 * with X-ray on (painted) and once with it off (own colours), and looks for whole lines in the
 * result. xUnit makes a new instance for each test, so the overrule and the temp folder belong to
 * one test. Dispose undoes painter mode, X-ray and the overrule, then closes the documents and the
 * project before deleting the folder that holds their files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnIDOverrule;
using Autodesk.ProcessPower.ProjectManager;
using PnIDGUIUtil.Tests;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using PnIdPart = Autodesk.ProcessPower.ProjectManager.PnIdProject;

namespace PnIDOverrule.Tests
{
    public class PnIdDrawingOverruleTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no hyphens) gives every test instance its own
        /// folder, so no two tests share a drawing or project; Dispose deletes it recursively.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "overrule-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Only constructed here; each test calls Initialize itself before it makes its drawing,
        /// and Dispose calls Terminate.
        /// </summary>
        private readonly PnIdDrawingOverruleApp m_overrule = new PnIdDrawingOverruleApp();

        public void Dispose()
        {
            // The second test sets PIDPAINTERMODE to 1 through the process-wide Application, so it
            // is put back to 0 here; otherwise a later test would start with painting on.
            Application.SetSystemVariable("PIDPAINTERMODE", (short)0);
            XRayUtils.DeXRayEntities();
            m_overrule.Terminate();
            // ToList copies the open documents first, so the loop does not enumerate the same
            // collection it is closing documents out of; CloseAndDiscard drops any unsaved
            // changes.
            foreach (Document doc in Application.DocumentManager.Cast<Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            // Runs last because the project and drawings being closed above live under this
            // folder.
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Joins the display list's lines with "\n" and adds a final "\n", so every line ends in
        /// "\n", the last one included. Asserts search for "…color=5\n", which then matches only a
        /// whole line: it cannot also match "color=5 alpha=128".
        /// </summary>
        private static string Draw(Document doc) =>
            string.Join("\n", DisplayList.Draw(doc.Database, doc.Database.CurrentSpaceId)) + "\n";

        /// <summary>
        /// Builds a colour setting for lines whose property matches no value of the style, keyed by
        /// PnIdPart.ValueNotMatchPropertyValue, with an ACI colour; the off-spec style in the
        /// second test uses it.
        /// </summary>
        private static ColorSetting NotMatched(short colorIndex) =>
            new ColorSetting { PropertyValue = PnIdPart.ValueNotMatchPropertyValue, PropertyColor = Color.FromColorIndex(ColorMethod.ByAci, colorIndex) };

        // 006's painter gives each line its style colour through the overrule (the style's "Color by Service": Water 5 at 50 %
        // transparency, Steam 1); turned off, it takes the colours back and the lines are drawn in their own again.
        [Fact]
        public void PaintedLinesAreDrawnInTheirPaintColourAndInTheirOwnOnceThePainterIsOff()
        {
            m_overrule.Initialize();   // as the host loads 040
            // Each text line is one line-segment entity with its handle, two vertices and its own
            // ACI colour; each pair then gives a handle its Service value: handle 20 is Water and
            // handle 21 is Steam.
            string drawing = PnIdDrawing.Make(m_folder,
                "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0 color=7\n" +
                "AcPpLineSegment handle=21 vertex=0,5,0 vertex=10,5,0 color=3\n",
                ("20", "Water"), ("21", "Steam"));
            var part = (PnIdPart)PlantApplication.ProjectPart("PnId");
            // Only Water is changed, to ACI 5 with transparency 50. In the painted output this
            // shows as alpha=128, which is about half of 255.
            part.ModifyColorSetting("Color by Service", new ColorSetting { PropertyValue = "Water", PropertyColor = Color.FromColorIndex(ColorMethod.ByAci, 5), TransparenceyValue = 50 });
            Document doc = Application.DocumentManager.Open(drawing);

            // Both renders come from the same open document, and only X-ray differs between them,
            // so any difference in colour comes from the overrule.
            XRayUtils.XRayEntities();
            string painted = Draw(doc);
            XRayUtils.DeXRayEntities();
            string own = Draw(doc);

            Assert.Contains("20 LineSegment line (0,0,0)-(10,0,0) color=5 alpha=128\n", painted);
            Assert.Contains("21 LineSegment line (0,5,0)-(10,5,0) color=1\n", painted);
            Assert.Contains("20 LineSegment line (0,0,0)-(10,0,0) color=7\n", own);
            Assert.Contains("21 LineSegment line (0,5,0)-(10,5,0) color=3\n", own);
        }

        /// <summary>
        /// With the painter on, the project is closed and opened again; a change to its specs still repaints the
        /// drawing by the current off-spec style (the colour of its lines of no spec changed from 5 to 1).
        /// </summary>
        [Fact]
        public void ReopenedProjectIsRepaintedWhenItsSpecsChange()
        {
            m_overrule.Initialize();
            string drawing = PnIdDrawing.Make(m_folder, "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0 color=7\n", ("20", "Water"));
            var part = (PnIdPart)PlantApplication.ProjectPart("PnId");
            // Creates the off-spec style, coloured by Service on the PipeLines table, gives it one
            // not-matched setting (ACI 5) and makes it current.
            part.CreatePainterStyle(PnIdPart.OffSpecPipingStyleName, "Service", "PipeLines", "Off spec");
            part.AddColorSettings(PnIdPart.OffSpecPipingStyleName, new List<ColorSetting> { NotMatched(5) });
            part.SetCurrentPainterStyle(PnIdPart.OffSpecPipingStyleName);
            // The changes are accepted and then saved, because the reopen below reads the project
            // back from its file; an unsaved style would not be there.
            part.CacheDatabase.AcceptChanges();
            part.Save();
            Document doc = Application.DocumentManager.Open(drawing);
            // Painter mode is switched on while the drawing is open; Dispose sets it back to 0.
            Application.SetSystemVariable("PIDPAINTERMODE", (short)1);
            XRayUtils.XRayEntities();

            // The project is reopened from its file while the drawing stays open; the part is then
            // looked up again instead of reusing the reference taken before the reopen.
            PlantApplication.OpenProject(Path.Combine(m_folder, "Plant", PlantProject.ProjectFileName));
            string before = Draw(doc);
            part = (PnIdPart)PlantApplication.ProjectPart("PnId");
            part.ModifyColorSetting(PnIdPart.OffSpecPipingStyleName, NotMatched(1));
            // Only after this notification is the drawing expected to show the new colour, 1
            // instead of 5; ModifyColorSetting alone is not what the after render is checked
            // against.
            part.NotifyPipeSpecsModified(PipeSpecsOperation.ActiveSpec);
            string after = Draw(doc);

            Assert.Contains("20 LineSegment line (0,0,0)-(10,0,0) color=5\n", before);
            Assert.Contains("20 LineSegment line (0,0,0)-(10,0,0) color=1\n", after);
        }
    }
}
