using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace ProjectManagerUI.Tests
{
    public class MinorMigrationTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "minormigration-" + Guid.NewGuid().ToString("N"));

        private static readonly string PlugIn = Path.Combine(Path.GetDirectoryName(typeof(MinorMigrationTests).Assembly.Location), "Autodesk.ProcessPower.ProjectManagerUI.dll");

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            Directory.Delete(m_folder, true);
        }

        private static T Template<T>(string file, string xml) where T : Project, new()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, xml);
            T template = new T();
            template.InitializeNewContent(file);
            return template;
        }

        /// <summary>
        /// A project of the older minor layout (no minor version in Project.xml, its piping part's specs files in its
        /// spec sheets folder, not yet project items) is brought to this release's by PlantAdminProjectUpdater and
        /// opened again; a second PlantAdminProjectUpdater says it is up to date.
        /// </summary>
        [Fact]
        public void PlantAdminProjectUpdaterListsTheSpecsAsProjectItems()
        {
            new P3dProjectPartsApplication().Initialize();
            string plantFolder = Path.Combine(m_folder, "Plant"), orthoFolder = Path.Combine(plantFolder, "Ortho");
            PlantProject plant = PlantProject.CreateProject(plantFolder, "Plant", string.Empty);
            PipingProject piping = (PipingProject)plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D", ProjectFolder = Path.Combine(plantFolder, "Piping"), DrawingFolder = Path.Combine(plantFolder, "Piping", "Models"),
                Template = Template<PipingProject>(Path.Combine(m_folder, "Template", "Piping.xml"), "<Project Units=\"Imperial\" />")
            });
            Directory.CreateDirectory(piping.SpecSheetsDirectory);
            File.WriteAllText(Path.Combine(piping.SpecSheetsDirectory, "CS300.pspx"), string.Empty);
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(orthoFolder).FullName, "Ortho.xml"), "<Project />");
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", Path.Combine(orthoFolder, "Ortho.dcf"));
            plant.CreateProjectPart("Ortho", new OrthoPartFactory(), new CreateProjectSettings
            {
                Name = "Orthos", ProjectFolder = orthoFolder, DrawingFolder = orthoFolder, DatabaseLink = link,
                Template = Template<OrthoProject>(Path.Combine(m_folder, "Template", "Ortho.xml"), "<Project />")
            });
            plant.Close();
            string drawing = OpenOlderLayout(plantFolder, out string projectFile);

            Assert.Empty(Update(drawing));

            Project reopened = PlantApplication.ProjectPart("Piping");
            Assert.Equal(PnPProjectUtils.PRJ_MINOR_VERSION_10_1, reopened.VersionMinor);
            Assert.Equal(new[] { "CS300.pspx" }, reopened.GetProjectItemsByType("SPEC").Select(i => i.Name).ToArray());
            Assert.Equal(projectFile, PlantApplication.CurrentProject.FileName);
            Assert.Equal(PnPProjectUtils.PRJ_MINOR_VERSION_CURRENT, PlantProject.GetProjectVersion(projectFile).Item2);

            Assert.Equal(new[] { "Msg project is up to date" }, Update(drawing));
        }

        /// <summary>
        /// A project without a piping part (a P&amp;ID project of the older minor layout) has no data to migrate: the
        /// first PlantAdminProjectUpdater names this release's minor version in Project.xml, a second says it is up to date.
        /// </summary>
        [Fact]
        public void PlantAdminProjectUpdaterBringsAProjectWithoutPipingUpToDateOnce()
        {
            new Autodesk.ProcessPower.PnIdProjectParts.PnIdProjectPartsApplication().Initialize();
            string plantFolder = Path.Combine(m_folder, "Plant");
            PlantProject plant = PlantProject.CreateProject(plantFolder, "Plant", string.Empty);
            PnIdProject.Tests.PnIdTemplate.AddPart(plant, plantFolder, Path.Combine(m_folder, "Template"));
            plant.Close();
            string drawing = OpenOlderLayout(plantFolder, out string projectFile);

            Assert.Empty(Update(drawing));

            Assert.Equal(PnPProjectUtils.PRJ_MINOR_VERSION_CURRENT, PlantProject.GetProjectVersion(projectFile).Item2);
            Assert.Equal(new[] { "Msg project is up to date" }, Update(drawing));
        }

        /// <summary>
        /// Takes the minor version out of the closed project's Project.xml (the older minor layout) and opens it as the
        /// current project; the drawing the host runner opens.
        /// </summary>
        private string OpenOlderLayout(string plantFolder, out string projectFile)
        {
            projectFile = Path.Combine(plantFolder, PlantProject.ProjectFileName);
            XDocument older = XDocument.Load(projectFile);
            older.Root.Element("ProjectVersionMinor").Remove();
            older.Save(projectFile);
            PlantApplication.OpenProject(projectFile);
            string drawing = Path.Combine(m_folder, "D0.dwg");
            File.WriteAllText(drawing, string.Empty);
            return drawing;
        }

        /// <summary>PlantAdminProjectUpdater on the current project through the host runner; the texts of the message boxes it shows (each closed).</summary>
        private static List<string> Update(string drawing)
        {
            List<string> shown = new List<string>();
            using (Timer closer = new Timer { Interval = 100 })
            {
                closer.Tick += (sender, e) => CreateProjectWizardTests.CloseMessageBoxes(shown);
                closer.Start();
                // The host's message loop runs between two commands (under Mono a combo box list the first one filled
                // would end the next message box at once).
                Application.DoEvents();
                Assert.Equal(0, HostRunner.Program.Run(new[] { drawing, PlugIn, "PlantAdminProjectUpdater" }, new StringReader(string.Empty), new StringWriter()));
            }
            return shown;
        }
    }
}
