using System.IO;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ProjectManager;

namespace XDbReferenceUI.Tests
{
    /// <summary>A plant project "Plant1" in a folder with a piping part (folder Piping) made through 031's factory from a plain template.</summary>
    internal static class PipingPlant
    {
        /// <returns>The project's Project.xml.</returns>
        public static string Create(string folder)
        {
            new P3dProjectPartsApplication().Initialize();   // as the host loads the piping part's assembly
            string templateXml = Path.Combine(folder, "Template", "Piping.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(templateXml));
            File.WriteAllText(templateXml, "<Project />");
            PipingProject template = new PipingProject();
            template.InitializeNewContent(templateXml);
            PlantProject created = PlantProject.CreateProject(folder, "Plant1", "test plant");
            created.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "Part1", ProjectFolder = Path.Combine(folder, "Piping"), DrawingFolder = Path.Combine(folder, "Piping", "Models"), Template = template, Owner = created
            });
            created.Close();
            return Path.Combine(folder, PlantProject.ProjectFileName);
        }
    }
}
