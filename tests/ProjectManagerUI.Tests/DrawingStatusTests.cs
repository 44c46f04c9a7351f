/*
 * Checks that PLANTDWGSTATUS, run through the host runner, reports a P&ID drawing as in sync, and
 * then as out of sync once the drawing's row in the project cache database gets a new save stamp.
 * The project the first run opens stays current. The test therefore edits that same project
 * between the two runs. Dispose closes it and deletes the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using PnIDGUIUtil.Tests;
using Xunit;

namespace ProjectManagerUI.Tests
{
    public class DrawingStatusTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID in its 32-digit form for each test instance keeps each test's files apart
        /// from every other run's.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "dwgstatus-" + Guid.NewGuid().ToString("N"));

        private static readonly string PlugIn = Path.Combine(Path.GetDirectoryName(typeof(DrawingStatusTests).Assembly.Location), "Autodesk.ProcessPower.ProjectManagerUI.dll");

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        private static string Run(string drawing, string command)
        {
            var output = new StringWriter();
            int exit = HostRunner.Program.Run(new[] { drawing, PlugIn, command }, new StringReader(string.Empty), output);
            Assert.Equal(0, exit);
            // Carriage returns are stripped so that the assertions' newline-separated text matches
            // on any platform.
            return output.ToString().Replace("\r", "");
        }

        /// <summary>
        /// The current project's P&amp;ID drawing is in sync until its row in the project database gets another save
        /// stamp than the drawing carries (the row changed after the drawing's save).
        /// </summary>
        [Fact]
        public void PlantDwgStatusReportsADrawingChangedAfterItsSaveAsOutOfSync()
        {
            string drawing = PnIdDrawing.Make(m_folder, "AcPpLineSegment handle=20 vertex=0,0,0 vertex=10,0,0 color=7\n", ("20", "Water"));
            string before = Run(drawing, "PLANTDWGSTATUS");

            var part = PlantApplication.ProjectPart("PnId");
            PnPProjectDrawing dwg = part.GetProjectItemsByType("DWG").OfType<PnPProjectDrawing>().Single();
            PnPRow row = part.CacheDatabase.GetRow(dwg.Id);
            // Any new GUID differs from the stamp the drawing carries. AcceptChanges and Save then
            // store it, so the second run reads the changed row.
            row[DataLinksManager.SaveTimestampColumn] = Guid.NewGuid();
            part.CacheDatabase.AcceptChanges();
            part.Save();
            string after = Run(drawing, "PLANTDWGSTATUS");

            Assert.Contains("<D1.dwg> - In sync", before);
            Assert.Contains("<D1.dwg> - Out of sync", after);
        }
    }
}
