/*
 * Tests the piping project part in two ways. The first builds a plant with a piping part made from
 * a template, closes it, reopens it through PlantApplication and checks the part's type, content,
 * cache file and drawings table. The second compares and merges support files on disk between two
 * piping parts. Each test instance gets its own temporary folder, which Dispose removes after
 * closing the current project.
 */
using System;
using System.IO;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace ProjectManager.Tests
{
    public class PipingPartTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder; the "N"
        /// format gives the GUID as 32 hex digits without hyphens.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pp-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The current project opened by the first test is closed before the folder that holds
            // its files is removed.
            PlantApplication.CloseCurrentProject();
            // This is a recursive delete of the template, plant, source and target subfolders;
            // each test creates subfolders, so the folder exists here.
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void PipingPartIsCreatedFromItsTemplateAndOpensAsTheCurrentProject()
        {
            string templateFolder = Path.Combine(m_folder, "Template");
            Directory.CreateDirectory(templateFolder);
            // The Units attribute is the one value of the template that is later checked on the
            // opened part's document element.
            File.WriteAllText(Path.Combine(templateFolder, "Piping.xml"), "<Project Units=\"Imperial\" />");
            PipingProject template = new PipingProject();
            template.InitializeNewContent(Path.Combine(templateFolder, "Piping.xml"));
            string projectFolder = Path.Combine(m_folder, "Plant");
            // The plant goes under projectFolder, and the part and drawing folders below are
            // nested inside it.
            PlantProject plant = PlantProject.CreateProject(projectFolder, "Plant2", "two parts");
            plant.CreateProjectPart("Piping", new PipingPartFactory(), new CreateProjectSettings
            {
                Name = "P3D",
                Description = "piping part",
                ProjectFolder = Path.Combine(projectFolder, "Piping"),
                DrawingFolder = Path.Combine(projectFolder, "Piping", "Models"),
                Template = template
            });
            // The plant is closed so that OpenProject below reads the project file written here.
            plant.Close();
            new P3dProjectPartsApplication().Initialize();   // as the host loads the part's assembly
            int opened = 0;
            // This counts each raise of the static opened event; exactly one is expected for the
            // single OpenProject call.
            PlantApplication.CurrentProjectOpenedEventHandler onOpened = () => opened++;
            PlantApplication.CurrentProjectOpenedEvent += onOpened;
            try
            {
                PlantApplication.OpenProject(Path.Combine(projectFolder, PlantProject.ProjectFileName));
            }
            finally
            {
                // Unsubscribing in finally keeps the handler off the static event even when
                // opening throws.
                PlantApplication.CurrentProjectOpenedEvent -= onOpened;
            }

            // IsType fails on null as well as on another type, so this also proves the part was
            // found.
            PipingProject piping = Assert.IsType<PipingProject>(PlantApplication.ProjectPart("Piping"));
            Assert.Equal(1, opened);
            Assert.Equal("Plant2", PlantApplication.CurrentProject.Name);
            Assert.Equal("P3D", piping.ProjectName);
            Assert.Equal("Imperial", piping.DocumentElement.GetAttribute("Units"));
            Assert.Equal(Path.Combine(projectFolder, "Piping", PipingProject.DataCacheFileName), piping.DataCacheFile);
            Assert.True(piping.CacheDatabase.Tables.Contains(Project.DRAWINGSTABLE));
            // Only the Piping part was created, so asking for a P&ID part gives null.
            Assert.Null(PlantApplication.ProjectPart("PnId"));
        }

        [Fact]
        public void CompareListsTheChangedTemplateAndTheAddedBlockAndMergeTakesThem()
        {
            PipingProject source = new PipingProject { ProjectDirectory = Path.Combine(m_folder, "Source") };
            PipingProject target = new PipingProject { ProjectDirectory = Path.Combine(m_folder, "Target") };
            Directory.CreateDirectory(source.ProjectDirectory);
            Directory.CreateDirectory(target.ProjectDirectory);
            File.WriteAllText(Path.Combine(source.ProjectDirectory, "Piping.dwt"), "template 2");
            File.WriteAllText(Path.Combine(target.ProjectDirectory, "Piping.dwt"), "template 1");
            File.WriteAllText(Path.Combine(source.ProjectDirectory, "Valve.dwg"), "block");

            ProjectDiffs diffs = new ProjectDiffs();
            // The target compares itself against the source and fills diffs.
            target.Compare(source, diffs);

            // Support files form one conflict group with child conflicts keyed by file name.
            // Piping.dwt exists on both sides with different text, so it is Modified. Valve.dwg
            // exists only in the source, so it is an Added block.
            Conflict templates = Assert.Single(diffs.SupportFileConflicts.Values);
            Assert.Equal(ConflictType.Modified, templates.ChildConflicts["Piping.dwt"].Type);
            Assert.Equal(ConflictType.Added, diffs.BlockConflicts["Valve.dwg"].Type);

            target.Merge(source, diffs, false);

            Assert.Equal("template 2", File.ReadAllText(Path.Combine(target.ProjectDirectory, "Piping.dwt")));
            Assert.Equal("block", File.ReadAllText(Path.Combine(target.ProjectDirectory, "Valve.dwg")));
            // Merging both files marks the support-file group as fixed.
            Assert.True(templates.Fixed);
        }
    }
}
