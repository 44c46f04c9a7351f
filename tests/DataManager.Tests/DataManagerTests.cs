using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataGrid;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;
using PnIdPart = Autodesk.ProcessPower.ProjectManager.PnIdProject;

namespace DataManager.Tests
{
    public class DataManagerTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "dm-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            try { Directory.Delete(m_folder, true); } catch (IOException) { }
        }

        /// <summary>A P&amp;ID project whose drawing D1.dwg holds a pump (a line entity, handle 2A) linked to its row P-101.</summary>
        private string MakeProject()
        {
            new PnIdProjectPartsApplication().Initialize();
            PnIdPart template = DataManagerTemplate.Make(Path.Combine(m_folder, "Template"));
            string projectFolder = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant", "P&ID plant");
            Directory.CreateDirectory(Path.Combine(projectFolder, "PnId", "Drawings"));
            File.Copy(template.ProjectXmlFile, Path.Combine(projectFolder, "PnId", "ProcessPower.xml"));
            plant.CreateProjectPart("PnId", PnPProjectPartFactoryRegistry.GetFactory("PnId"), new CreateProjectSettings
            {
                Name = "Plant P&ID", Description = "P&ID part", ProjectFolder = Path.Combine(projectFolder, "PnId"),
                DrawingFolder = Path.Combine(projectFolder, "PnId", "Drawings"), Template = template, Owner = plant
            });
            template.Close();
            string drawing = Path.Combine(projectFolder, "PnId", "Drawings", "D1.dwg");
            File.WriteAllText(drawing, "Line handle=2A start=0,0,0 end=10,0,0\n");
            Project part = plant.ProjectPart("PnId");
            var db = new Database(false, true);
            db.ReadDwgFile(drawing, FileOpenMode.OpenForReadAndAllShare, true, null);
            DataLinksManager dlm = part.DataLinksManager;
            dlm.EnlistDrawing(db);
            PnPDatabase cache = dlm.GetPnPDatabase();
            PnPRow pump = cache.Tables["Pump"].NewRow();
            pump["Tag"] = "P-101";
            cache.Tables["Pump"].Rows.Add(pump);
            PnPRow link = cache.Tables[DataLinksManager.LinksTable].NewRow();
            link[DataLinksManager.DrawingIdColumn] = dlm.GetDrawingId(db);
            link[DataLinksManager.RowIdColumn] = pump.RowId;
            link[DataLinksManager.HandleColumn] = "2A";
            cache.Tables[DataLinksManager.LinksTable].Rows.Add(link);
            cache.AcceptChanges();
            plant.Close();
            PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName));
            return drawing;
        }

        [Fact]
        public void ProjectViewExportWritesTheProjectRowsToCsv()
        {
            MakeProject();
            Project part = PlantApplication.ProjectPart("PnId");
            string csv = Path.Combine(m_folder, "pumps.csv");
            var excel = new ExcelManager(part, "ProjectView", csv, part.DataLinksManager.GetPnPDatabase().Tables["Pump"], "Pump");
            excel.ExportDataSets(new System.Collections.Generic.List<ExportDataSet> { new ExportObjectDataSet("Pump", "Pump", part.DataLinksManager, true, null) }, false, null);
            string text = File.ReadAllText(csv);
            Assert.Contains("P-101", text);
        }
    }
}
