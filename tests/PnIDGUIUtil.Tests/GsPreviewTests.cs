/*
 * Opens a one-line P&ID drawing in a fresh plant project, shows that line in the preview control
 * and checks the view the control sets up.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDGUIUtil;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PnIDGUIUtil.Tests
{
    public class GsPreviewTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "preview-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Every open document and the project are closed before the temporary folder is removed.
        /// </summary>
        public void Dispose()
        {
            foreach (Document doc in Application.DocumentManager.Cast<Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>The preview of a line away from the origin is fitted to the line alone: centred on it, 5 % wider.</summary>
        [Fact]
        public void PreviewFitsAnEntityAwayFromTheOrigin()
        {
            string drawing = PnIdDrawing.Make(m_folder, "AcPpLineSegment handle=20 vertex=10,10,0 vertex=20,10,0\n");
            Document doc = Application.DocumentManager.Open(drawing);

            using (var preview = new GSPreviewCtrlA())
            {
                preview.Init(doc, doc.Database);
                preview.ShowPreview(doc.Database.GetObjectId(false, new Handle(0x20), 0), false, false, false);

                // The line runs from (10,10) to (20,10), so its midpoint is (15,10,0) and its
                // length of 10 gives a field width of 10 × 1.05 = 10.5, compared to six decimal
                // places.
                Assert.Equal(new Point3d(15, 10, 0), preview.m_View.Target);
                Assert.Equal(10.5, preview.m_View.FieldWidth, 6);
            }
        }
    }
}
