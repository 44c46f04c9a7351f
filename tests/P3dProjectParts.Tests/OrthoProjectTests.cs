/*
 * Exercises OrthoProject together with the project manager and a vault service. It creates an
 * Ortho part through the registered factory and loads it again, compares and merges style and
 * template files between two parts' directories, and reads its sync-file tables and fingerprint
 * GUIDs. It also checks that enabling document management stores the styles folder. Style paths
 * come from OrthoProject's folder-name constants through StyleFile and OrthoTemplate, and every
 * file a test writes lives under m_root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Xunit;

namespace P3dProjectParts.Tests
{
    public class OrthoProjectTests : IDisposable
    {
        /// <summary>
        /// A fresh root per instance; tests that write nothing never create it, hence the existence
        /// check in Dispose.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), "p3dparts-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(m_root))
                Directory.Delete(m_root, true);
        }

        /// <summary>
        /// Creates missing parent folders before writing and returns the path, so a call can be
        /// used as a value.
        /// </summary>
        private static string Write(string file, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>
        /// A style's files sit in a folder named after the style, inside the styles folder.
        /// </summary>
        private static string StyleFile(string projectDirectory, string name) =>
            Path.Combine(projectDirectory, OrthoProject.OrthosFolderName, OrthoProject.OrthoSytlesFolderName, OrthoProject.DefaultStyleName, name);

        /// <summary>
        /// The template lies in the styles folder itself, beside the style folders.
        /// </summary>
        private static string OrthoTemplate(string projectDirectory) =>
            Path.Combine(projectDirectory, OrthoProject.OrthosFolderName, OrthoProject.OrthoSytlesFolderName, "orthoTemp.dwt");

        [Fact]
        public void OrthoPart_IsCreatedInAPlantProjectFromItsTemplateClosedAndOpenedAgain()
        {
            new P3dProjectPartsApplication().Initialize();   // as the host loads the assembly: registers the part factories
            string templateXml = Write(Path.Combine(m_root, "Template", "Ortho.xml"), "<Project />");
            OrthoProject template = new OrthoProject();
            template.InitializeNewContent(templateXml);
            string plantFolder = Path.Combine(m_root, "Plant");
            string partFolder = Path.Combine(plantFolder, "Ortho");
            Directory.CreateDirectory(partFolder);
            // A SQLite link to Ortho.dcf in the part folder backs the part's cache database.
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", Path.Combine(partFolder, "Ortho.dcf"));
            PlantProject plant = PlantProject.CreateProject(plantFolder, "Plant", "");
            // The factory is looked up by the name "Ortho", which depends on the Initialize call
            // above.
            Project created = plant.CreateProjectPart("Ortho", PnPProjectPartFactoryRegistry.GetFactory("Ortho"), new CreateProjectSettings
            {
                Name = "Orthos",
                Description = "ortho part",
                ProjectFolder = partFolder,
                DrawingFolder = Path.Combine(partFolder, "Orthos"),
                Template = template,
                DatabaseLink = link,
            });
            // The new part's cache database carries the view configuration table.
            Assert.True(created.CacheDatabase.Tables.Contains("PnPDwg2d_ViewConf"));
            plant.Close();

            // Reloading from the project file must rebuild the part as an OrthoProject with the
            // name and drawing folder given at creation.
            PlantProject opened = PlantProject.LoadProject(Path.Combine(plantFolder, PlantProject.ProjectFileName), true);
            try
            {
                OrthoProject ortho = Assert.IsType<OrthoProject>(opened.ProjectPart("Ortho"));
                Assert.Equal("Orthos", ortho.ProjectName);
                Assert.Equal(Path.Combine(partFolder, "Orthos"), ortho.ProjectDwgDirectory);
                Assert.True(ortho.CacheDatabase.Tables.Contains(Project.DRAWINGSTABLE));
            }
            finally
            {
                opened.Close();
            }
        }

        [Fact]
        public void CompareThenMerge_TakesTheSourcesChangedStyleAndTemplate()
        {
            // Compare and Merge here work only on files under each ProjectDirectory; no plant
            // project is set.
            OrthoProject source = new OrthoProject { ProjectDirectory = Path.Combine(m_root, "source") };
            OrthoProject target = new OrthoProject { ProjectDirectory = Path.Combine(m_root, "target") };
            // The default style's config differs in scale, 2 against 1, and the template exists
            // only in the source.
            Write(StyleFile(source.ProjectDirectory, OrthoProject.ORTHOCONFIGXML), "<Ortho scale='2'/>");
            Write(StyleFile(target.ProjectDirectory, OrthoProject.ORTHOCONFIGXML), "<Ortho scale='1'/>");
            Write(OrthoTemplate(source.ProjectDirectory), "template");

            ProjectDiffs diffs = new ProjectDiffs();
            target.Compare(source, diffs);

            // That yields one style conflict with one Modified child, plus one Added support-file
            // conflict.
            Conflict style = Assert.Single(diffs.StyleConflicts.Values);
            Assert.Equal(ConflictType.Modified, Assert.Single(style.ChildConflicts.Values).Type);
            Assert.Equal(ConflictType.Added, Assert.Single(diffs.SupportFileConflicts.Values).Type);

            // Merging copies the source files over, marks the style conflict fixed and logs a line
            // naming Ortho styles.
            target.Merge(source, diffs, false);

            Assert.Equal("<Ortho scale='2'/>", File.ReadAllText(StyleFile(target.ProjectDirectory, OrthoProject.ORTHOCONFIGXML)));
            Assert.Equal("template", File.ReadAllText(OrthoTemplate(target.ProjectDirectory)));
            Assert.True(style.Fixed);
            Assert.Contains(diffs.Log, line => line.Contains("Ortho styles"));
        }

        [Fact]
        public void StyleConfigFiles_AreEmptyForAPartWithoutAPlantProject()
        {
            // With no OwnerPlantProject set, both lookups return an empty string.
            OrthoProject ortho = new OrthoProject();
            Assert.Equal(string.Empty, ortho.GetOrthoStyleConfigFile(OrthoProject.DefaultStyleName));
            Assert.Equal(string.Empty, ortho.GetOrthoBOMConfigFile(OrthoProject.DefaultStyleName));
        }

        [Fact]
        public void SyncFile_HoldsTheViewConfigurationsBesideTheBaseTables()
        {
            OrthoProject ortho = new OrthoProject();
            Assert.Contains(Project.DRAWINGSTABLE, ortho.TablesForSyncFile);
            Assert.Contains("PnPDwg2d_ViewConf", ortho.TablesForSyncFile);
            Assert.Contains("PnPDwg2d_ViewConf", ortho.MetadataTables);

            string file = Write(Path.Combine(m_root, "a.dwg"), "drawing");
            bool same = false;
            PnPSyncConflicts conflicts = null;
            // The overload without a part name gives the same GUID as passing "Ortho", and another
            // part name gives a different one, so the part name enters the fingerprint.
            string orthoGuid = ortho.GetFingerprintGuid(file, "a", ref same, ref conflicts);
            Assert.Equal(ortho.GetFingerprintGuid(file, "a", "Ortho", ref same, ref conflicts), orthoGuid);
            Assert.NotEqual(ortho.GetFingerprintGuid(file, "a", "PnId", ref same, ref conflicts), orthoGuid);
        }

        [Fact]
        public void EnableDocumentManagement_StoresTheOrthoSymbolDrawings()
        {
            using (VaultService.Tests.VaultSetup vault = new VaultService.Tests.VaultSetup())
            {
                PlantProject plant = vault.MakePlant();
                var server = vault.SignIn();
                // Enables the plant under $/Projects and returns its vault folder, under which the
                // part's folders are looked up.
                DocFolder prjfolder = server.EnableProject(plant, string.Empty, "$/Projects", null, null, System.Threading.CancellationToken.None);
                string stylesFolder = Path.Combine(plant.ProjectFolderPath, OrthoProject.OrthosFolderName, OrthoProject.OrthoSytlesFolderName);
                // These files are written after the plant is enabled, so EnableDocumentManagement
                // is what stores them.
                Write(Path.Combine(stylesFolder, "OrthoSymbolStyles.dwg"), "symbols");
                Write(Path.Combine(stylesFolder, "orthoTemp.dwt"), "template");
                OrthoProject ortho = new OrthoProject
                {
                    OwnerPlantProject = plant,
                    PartName = "Ortho",
                    ProjectDirectory = Path.Combine(plant.ProjectFolderPath, "Ortho"),
                };

                ortho.EnableDocumentManagement(server, prjfolder);

                DocFolder orthos = server.GetDocFolders(prjfolder).Single(f => f.Name == OrthoProject.OrthosFolderName);
                DocFolder styles = server.GetDocFolders(orthos).Single(f => f.Name == OrthoProject.OrthoSytlesFolderName);
                // Ordinal order puts upper-case 'O' (79) before lower-case 'o' (111), which fixes
                // the expected order.
                Assert.Equal(new[] { "OrthoSymbolStyles.dwg", "orthoTemp.dwt" }, server.GetDocItems(styles).Select(i => i.Name).OrderBy(x => x, StringComparer.Ordinal).ToArray());
            }
        }
    }
}
