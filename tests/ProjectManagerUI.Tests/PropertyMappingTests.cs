/*
 * Builds a plant project in a temp folder with a P&ID part and a piping part, reopens it, adds a
 * P&ID class with no columns of its own, and checks the property mapping page's grid as it is
 * shown first for PipeLines and then for that class. Each test owns its folder and the project it
 * opens, and Dispose closes the current project before deleting the folder with everything in it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.Interop;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnIdProjectParts;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.ProjectManager;
using PnIdProject.Tests;
using Xunit;

namespace ProjectManagerUI.Tests
{
    /// <summary>The P&amp;ID to 3D property mapping page of the project settings, on a project with P&amp;ID and piping parts.</summary>
    public class PropertyMappingTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, named with a Guid in "N" form (32 hex digits, no
        /// dashes), so runs never share files.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "propmapping-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The opened project lives under m_folder, so it is closed before the folder is
            // deleted recursively.
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The property grid shown for PipeLines (Service, Size), then for a P&amp;ID class with no properties of its own,
        /// lists no properties: none of the first class's rows stay.
        /// </summary>
        [Fact]
        public void ClassWithoutPropertiesShownAfterAnotherListsNoRows()
        {
            // Both parts applications are initialized before any part is made or the project is
            // opened.
            new PnIdProjectPartsApplication().Initialize();
            new P3dProjectPartsApplication().Initialize();
            string plantFolder = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(plantFolder, "Plant", string.Empty);
            PnIdTemplate.AddPart(plant, plantFolder, Path.Combine(m_folder, "Template"));
            string template = Path.Combine(Directory.CreateDirectory(Path.Combine(m_folder, "PipingTemplate")).FullName, "Piping.xml");
            // The piping template is a minimal Project.xml holding only a Units attribute; it is
            // passed to InitializeNewContent below.
            File.WriteAllText(template, "<Project Units=\"Metric\" />");
            PipingProject pipingTemplate = new PipingProject();
            pipingTemplate.InitializeNewContent(template);
            plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D", ProjectFolder = Path.Combine(plantFolder, "Piping"), DrawingFolder = Path.Combine(plantFolder, "Piping", "Models"),
                Template = pipingTemplate
            });
            // The project is closed and opened again through PlantApplication, so
            // ProjectPart("PnId") below resolves on the current project.
            plant.Close();
            PlantApplication.OpenProject(Path.Combine(plantFolder, PlantProject.ProjectFileName));
            PnPDatabase pid = PlantApplication.ProjectPart("PnId").DataLinksManager.GetPnPDatabase();
            // "Annotations" derives from PnPBase and adds no columns; AcceptSchemaChanges commits
            // it before the page reads it.
            pid.Tables.Add(new PnPTable("Annotations", pid.Tables[PnPDatabase.PnPBase], false));
            pid.AcceptSchemaChanges();

            using (PropertyMappingDataGridView page = new PropertyMappingDataGridView())
            {
                // The mapping is assigned before any InitializeGridView call.
                page.Pnp3dMapping = PnPInteropMapping.GetInteropMapping();
                // Single throws unless the page has exactly one DataGridView child.
                DataGridView grid = page.Controls.OfType<DataGridView>().Single();
                page.InitializeGridView("PipeLines", string.Empty, null);
                // These two rows are the baseline that the next call must clear.
                Assert.Equal(2, grid.RowCount);

                page.InitializeGridView("Annotations", string.Empty, null);

                Assert.Equal(0, grid.RowCount);
            }
        }
    }
}
