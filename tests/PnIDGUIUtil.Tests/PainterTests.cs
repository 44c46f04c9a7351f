using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Autodesk.ProcessPower.PnIDOverrule;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using PnIdPart = Autodesk.ProcessPower.ProjectManager.PnIdProject;

namespace PnIDGUIUtil.Tests
{
    public class PainterTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "painter-" + Guid.NewGuid().ToString("N"));
        private readonly PnIdDrawingOverruleApp m_overrule = new PnIdDrawingOverruleApp();

        public void Dispose()
        {
            Application.SetSystemVariable("PIDPAINTERMODE", (short)0);
            XRayUtils.DeXRayEntities();
            m_overrule.Terminate();
            foreach (Document doc in Application.DocumentManager.Cast<Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        private static ColorSetting NotMatched(short colorIndex) =>
            new ColorSetting { PropertyValue = PnIdPart.ValueNotMatchPropertyValue, PropertyColor = Color.FromColorIndex(ColorMethod.ByAci, colorIndex) };

        private static string Draw(Document doc) =>
            string.Join("\n", DisplayList.Draw(doc.Database, doc.Database.CurrentSpaceId)) + "\n";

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
            part.CreatePainterStyle(PnIdPart.OffSpecPipingStyleName, "Service", "PipeLines", "Off spec");
            part.AddColorSettings(PnIdPart.OffSpecPipingStyleName, new List<ColorSetting> { NotMatched(5) });
            part.SetCurrentPainterStyle(PnIdPart.OffSpecPipingStyleName);
            part.CacheDatabase.AcceptChanges();
            part.Save();
            Document doc = Application.DocumentManager.Open(drawing);
            Application.SetSystemVariable("PIDPAINTERMODE", (short)1);
            XRayUtils.XRayEntities();

            PlantApplication.OpenProject(Path.Combine(m_folder, "Plant", PlantProject.ProjectFileName));
            string before = Draw(doc);
            part = (PnIdPart)PlantApplication.ProjectPart("PnId");
            part.ModifyColorSetting(PnIdPart.OffSpecPipingStyleName, NotMatched(1));
            part.NotifyPipeSpecsModified(PipeSpecsOperation.ActiveSpec);
            string after = Draw(doc);

            Assert.Contains("20 LineSegment line (0,0,0)-(10,0,0) color=5\n", before);
            Assert.Contains("20 LineSegment line (0,0,0)-(10,0,0) color=1\n", after);
        }
    }
}
