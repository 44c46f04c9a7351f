using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIDDataManager;
using Autodesk.ProcessPower.PnIdDataManager;
using PnIDGUIUtil.Tests;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using PnPDataManager = Autodesk.ProcessPower.PnPDataManager.PnPDataManager;

namespace PnIDDataManager.Tests
{
    /// <summary>
    /// LocateAnnotation, as the Data Manager's palette starts it: a cell of an asset's row dragged onto the drawing and
    /// dropped on 056's drop target, which queues the command; its jig asks where the annotation goes. The palette (053's
    /// frame) needs WPF, which Mono lacks, so the test leaves what the open palette leaves (its data manager, without
    /// its window, and its palette set) and hands the drop target the cell's drag data.
    /// </summary>
    public class LocateAnnotationTests : IDisposable
    {
        private const BindingFlags Statics = BindingFlags.NonPublic | BindingFlags.Static;
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pidmgr-" + Guid.NewGuid().ToString("N"));
        private EventHandler m_drop;

        public void Dispose()
        {
            Application.Idle -= m_drop;
            typeof(PnPDataManager).GetField("m_DataManager", Statics).SetValue(null, null);
            typeof(AcPpDataGrid).GetField("ps", Statics).SetValue(null, null);
            foreach (var doc in Application.DocumentManager.Cast<Autodesk.AutoCAD.ApplicationServices.Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// A P&amp;ID drawing with asset 30 linked to a row of Service Water; the palette open; the user drags the row's
        /// Service cell onto the drawing when the host is idle, then answers the jig. The drawing as saved.
        /// </summary>
        private string DragServiceCellOntoTheDrawing(string answers)
        {
            string drawing = PnIdDrawing.Make(m_folder, "AcPpAsset handle=30 position=5,0,0 type=InlineAsset\n", ("30", "Water"));
            Type internalDm = typeof(PnPDataManager).Assembly.GetType("Autodesk.ProcessPower.PnPDataManager.InternalPnPDataManager");
            typeof(PnPDataManager).GetField("m_DataManager", Statics).SetValue(null,
                Activator.CreateInstance(internalDm, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { null }, null));
            typeof(AcPpDataGrid).GetField("ps", Statics).SetValue(null, new Autodesk.AutoCAD.Windows.PaletteSet("Data Manager", Guid.NewGuid()));
            m_drop = (sender, e) =>
            {
                Application.Idle -= m_drop;
                Database db = Application.DocumentManager.MdiActiveDocument.Database;
                var data = new DragDropData(db.GetObjectId(false, new Handle(0x30), 0), "#(TargetObject.Service)", "Water");
                var target = (Autodesk.AutoCAD.Windows.DropTarget)Activator.CreateInstance(
                    typeof(DragDropData).Assembly.GetType("Autodesk.ProcessPower.PnIdDataManager.DataGridDropTarget"), true);
                target.OnDrop(new DragEventArgs(new DataObject(data), 0, 40, -20, DragDropEffects.Copy, DragDropEffects.Copy));
            };
            Application.Idle += m_drop;

            int exit = HostRunner.Program.Run(new[] { drawing, typeof(PnIDDataManagerApplication).Assembly.Location, "REGEN", "QSAVE" },
                new StringReader(answers), new StringWriter());

            Assert.Equal(0, exit);
            return File.ReadAllText(drawing);
        }

        [Fact]
        public void DroppedCellBecomesAnAnnotationOfItsAssetShowingTheRowsValue()
        {
            string saved = DragServiceCellOntoTheDrawing("12,4\n");

            Assert.Matches(@"AcPpPnIDAnnotation handle=\w+ owner=\w+ .*target=#30 .*position=12,4,0 .*format=#\(TargetObject.Service\) x=1001:PnPAnnotationValues x=1000:Water\r?\n", saved);
        }

        [Fact]
        public void CancelledJigPlacesNoAnnotation()
        {
            Assert.DoesNotContain("AcPpPnIDAnnotation", DragServiceCellOntoTheDrawing(string.Empty));
        }
    }
}
