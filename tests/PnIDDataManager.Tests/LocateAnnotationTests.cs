using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIdDataManager;
using Autodesk.ProcessPower.PnIDDataManager;
using Autodesk.ProcessPower.PnIDObjects;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using PnIDGUIUtil.Tests;
using Xunit;

namespace PnIDDataManager.Tests
{
    /// <summary>
    /// Plays the Data Manager palette's side of an annotation drag (053's frame, which does not build under Mono): the
    /// cell "Service" of the asset's row dropped on the drawing, with the data 056's drag handler makes for it.
    /// </summary>
    public class DropCommands
    {
        [CommandMethod("TESTDROPCELL")]
        public static void DropCell()
        {
            ObjectId id = Application.DocumentManager.MdiActiveDocument.Editor.GetEntity("Select object").ObjectId;
            var data = new DragDropData(id, "#(TargetObject.Service)", "Water");
            new DataGridDropTarget().OnDrop(new DragEventArgs(new DataObject(data), 0, 40, -30, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        /// <summary>What LocateAnnotation does once the palette's data manager is there: the jig, then the annotation.</summary>
        [CommandMethod("TESTPLACEDROPPED")]
        public static void PlaceDropped()
        {
            if (Application.DocumentManager.MdiActiveDocument.Editor.Drag(new AnnotationJig()).Status != PromptStatus.OK)
                return;
            DragDropData data = DataManager.s_dragDropData;
            new PnIDAnnotation().CreateSimple(data.Point, 0.0, data.FormattedString, data.AssetObjectId);
        }
    }

    public class LocateAnnotationTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pidmgr-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            DataManager.s_dragDropData = null;
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>An asset (30) linked to a PipeLines row of Service Water.</summary>
        private string MakeDrawing() => PnIdDrawing.Make(m_folder, "AcPpAsset handle=30 position=5,0,0 type=InlineAsset\n", ("30", "Water"));

        private int Run(string drawing, string answers, StringWriter output, params string[] commands)
        {
            var args = new System.Collections.Generic.List<string> { drawing, typeof(PnIDDataManagerApplication).Assembly.Location, typeof(DropCommands).Assembly.Location };
            args.AddRange(commands);
            return HostRunner.Program.Run(args.ToArray(), new StringReader(answers), output);
        }

        [Fact]
        public void DroppedCellIsPlacedAsTheAssetsAnnotationAtTheAnsweredPoint()
        {
            string drawing = MakeDrawing();
            var output = new StringWriter();

            int exit = Run(drawing, "30\n12,4\n", output, "TESTDROPCELL", "TESTPLACEDROPPED", "QSAVE", "LaunchAssignTag");

            Assert.Equal(0, exit);
            // The drop queues LocateAnnotation, which acts only while the palette's data manager is there.
            Assert.Contains("Command: _.LocateAnnotation", output.ToString());
            Assert.Contains("Select annotation location:", output.ToString());
            string saved = File.ReadAllText(drawing);
            Assert.Matches(@"AcPpPnIDAnnotation handle=(\w+) owner=\w+ .*target=#30 position=12,4,0 format=#\(TargetObject\.Service\) x=1001:PnPAnnotationValues x=1000:Water", saved);
            Assert.Matches(@"AcPpAsset handle=30 .*annotation=#\w+", saved);
        }

        [Fact]
        public void CancelledLocationPlacesNoAnnotation()
        {
            string drawing = MakeDrawing();

            Assert.Equal(0, Run(drawing, "30\n", new StringWriter(), "TESTDROPCELL", "TESTPLACEDROPPED", "QSAVE"));

            Assert.DoesNotContain("AcPpPnIDAnnotation", File.ReadAllText(drawing));
        }
    }
}
