using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace PnP3dOrthoDrawingsUI.Tests
{
    /// <summary>A plant project under a folder with an ortho part, opened as the current project.</summary>
    internal static class OrthoPlantProject
    {
        /// <returns>The ortho part's folder.</returns>
        public static string Open(string root)
        {
            new P3dProjectPartsApplication().Initialize();
            string templateXml = Path.Combine(root, "Template", "Ortho.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(templateXml));
            File.WriteAllText(templateXml, "<Project />");
            OrthoProject template = new OrthoProject();
            template.InitializeNewContent(templateXml);
            string plantFolder = Path.Combine(root, "Plant"), partFolder = Path.Combine(plantFolder, "Ortho");
            Directory.CreateDirectory(partFolder);
            File.WriteAllText(Path.Combine(partFolder, "Ortho.xml"), "<Project />");
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", Path.Combine(partFolder, "Ortho.dcf"));
            PlantProject plant = PlantProject.CreateProject(plantFolder, "Plant", "");
            plant.CreateProjectPart("Ortho", PnPProjectPartFactoryRegistry.GetFactory("Ortho"), new CreateProjectSettings
            {
                Name = "Orthos", ProjectFolder = partFolder, DrawingFolder = Path.Combine(partFolder, "Orthos"), Template = template, DatabaseLink = link,
            });
            plant.Close();
            PlantApplication.OpenProject(Path.Combine(plantFolder, PlantProject.ProjectFileName));
            return partFolder;
        }
    }
}
