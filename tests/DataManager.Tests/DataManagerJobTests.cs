using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using PnIDGUIUtil.Tests;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DataManager.Tests
{
    /// <summary>
    /// The Data Manager's job through the logic its frame calls (the frame itself themes itself with WPF
    /// colours, not under Mono): a P&amp;ID table in the project view, an edit saved with the drawing, the view
    /// exported to CSV and the file compared back against the grid.
    /// </summary>
    public class DataManagerJobTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "datamgr-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            foreach (Document doc in Application.DocumentManager.Cast<Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        private Project OpenPart()
        {
            return PlantApplication.OpenProject(Path.Combine(m_folder, "Plant", PlantProject.ProjectFileName)).ProjectPart("PnId");
        }

        /// <summary>A P&amp;ID project whose Equipment rows P-101 and P-102 are listed; P-101 is linked to line 2A of D1.dwg.</summary>
        private string MakeProject()
        {
            string drawing = PnIdDrawing.Make(m_folder, "Line handle=2A start=0,0,0 end=10,0,0\n");
            PnPDatabase cache = PlantApplication.ProjectPart("PnId").CacheDatabase;
            PnPTable equipment = new PnPTable("Equipment", cache.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            cache.Tables.Add(equipment);
            int pump = PnIdDrawing.AddRow(cache, "Equipment", "Tag", "P-101");
            PnIdDrawing.AddRow(cache, "Equipment", "Tag", "P-102");
            PnIdDrawing.AddRow(cache, "PnPDataLinks", "DwgId", cache.Tables["PnPDrawings"].Select().Single().RowId, "RowId", pump, "DwgHandle", "2A");
            cache.AcceptChanges();
            return drawing;
        }

        [Fact]
        public void ProjectViewIsEditedSavedWithTheDrawingExportedAndImportedBack()
        {
            string drawing = MakeProject();
            Project part = PlantApplication.ProjectPart("PnId");
            var data = new ExportObjectDataSet("Equipment", "Equipment", part.DataLinksManager, true, null);

            PnPDataView view = data.DataView;
            PnPRowView pump = view.Cast<PnPRowView>().Single(r => (string)r["Tag"] == "P-101");
            Assert.Equal(2, view.Count);
            pump["Tag"] = "P-201";
            // The grid leaves the edit to the drawing's save; the project closed drops what is still pending.
            Assert.Equal(0, HostRunner.Program.Run(new[] { drawing, "QSAVE" }, new StringReader(string.Empty), new StringWriter()));
            int pumpId = pump.RowId;
            PlantApplication.CloseCurrentProject();

            part = OpenPart();
            Assert.Equal("P-201", part.CacheDatabase.Tables["Equipment"].Select("PnPID=" + pumpId).Single()["Tag"]);

            data = new ExportObjectDataSet("Equipment", "Equipment", part.DataLinksManager, true, null);
            string csv = Path.Combine(m_folder, "Equipment.csv");
            var source = new PnPDataViewExportSource(data, "ProjectView", part, null, PnPDatabase.PnPID, "Equipment");
            new PnPExportManager(null, ExcelManager.CreateExportTarget(csv, "Equipment"), source).Export(false, null, true);
            Assert.True(source.HadValidData);
            Assert.Contains("P-201", File.ReadAllText(csv));

            // The file is edited outside, then compared with the grid the frame shows the view in.
            File.WriteAllText(csv, File.ReadAllText(csv).Replace("P-201", "P-301"));
            using (var grid = new DataGridView { BindingContext = new BindingContext() })
            {
                grid.DataSource = data.DataView;
                var diff = new PnPImportManager(PnPDatabase.PnPID, PnPInformationSchema.PNPBASE_TABLE.PNPGUID,
                    new PnPDataGridViewImportTarget(grid, "Equipment"), ExcelManager.CreateImportSource(csv, "Equipment")).FindDifferances();

                MapCellValue change = (MapCellValue)Assert.Single(diff.HashTable.Values.Cast<object>());
                Assert.Equal("P-201", change.cellOldValue);
                Assert.Equal("P-301", change.cellNewValue);
                Assert.Equal(new MapCellKey { id = pumpId, colName = "Tag" }, Assert.Single(diff.HashTable.Keys.Cast<object>()));
            }
        }
    }
}
