using System;
using System.IO;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace ProjectManagerUI.Tests
{
    /// <summary>The isometric pages of the project settings, on the current project's piping part.</summary>
    public class IsoProjectSettingsTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "isosettings-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The general iso page whose reference dimension settings could not all be read (one category's stored text
        /// does not parse) writes nothing when the settings are saved: the categories it did read keep their values.
        /// </summary>
        [Fact]
        public void GeneralIsoSettingsThatFailedToLoadAreNotSavedOverTheStoredOnes()
        {
            new P3dProjectPartsApplication().Initialize();
            string plantFolder = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(plantFolder, "Plant", string.Empty);
            string template = Path.Combine(Directory.CreateDirectory(Path.Combine(m_folder, "Template")).FullName, "Piping.xml");
            File.WriteAllText(template, "<Project Units=\"Metric\" />");
            PipingProject pipingTemplate = new PipingProject();
            pipingTemplate.InitializeNewContent(template);
            plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D", ProjectFolder = Path.Combine(plantFolder, "Piping"), DrawingFolder = Path.Combine(plantFolder, "Piping", "Models"),
                Template = pipingTemplate
            });
            plant.Close();
            PlantApplication.OpenProject(Path.Combine(plantFolder, PlantProject.ProjectFileName));
            PipingProject piping = (PipingProject)PlantApplication.ProjectPart("Piping");
            ProjectProperty category0 = new ProjectProperty(PipingProject.RefDimSettingsCategory, "Category0");
            piping.SetProjectPropertyValue(category0, "RectangularBox|Centerline|EL");
            piping.SetProjectPropertyValue(new ProjectProperty(PipingProject.RefDimSettingsCategory, "Category1"), "unreadable");

            using (GeneralIsoSettingsUserControl page = new GeneralIsoSettingsUserControl())
                page.SaveGeneralIsoSettings();

            Assert.Equal("RectangularBox|Centerline|EL", piping.GetProjectPropertyValue(category0));
        }
    }
}
