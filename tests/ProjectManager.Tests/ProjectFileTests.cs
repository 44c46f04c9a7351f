/*
 * Checks the on-disk Project.xml layout against several readers. A project written by PlantProject
 * is parsed by a converter method found through reflection. A hand-written project file opens with
 * only the parts that have a registered factory. A part created from a template keeps the
 * template's classes and project variables but none of its drawings or their rows. The constructor
 * registers the P&ID part factory before each test, and Dispose closes m_plant when a test set it,
 * then deletes the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIdProjectParts;
using PnIdProject.Tests;
using Xunit;
using ConverterPart = PnPSQLServerConverter.ProjectPart;

namespace ProjectManager.Tests
{
    // Project.xml in the first commit's layout (/Project/ProjectParts/ProjectPart name + relativeFileName, the part's
    // settings naming its cache as ProjectFiles/DataCacheFile), as 013 and 014 read it.
    public class ProjectFileTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pf-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set only by tests that leave a project open; the first test closes its own project, so
        /// this stays null there.
        /// </summary>
        private PlantProject m_plant;

        public ProjectFileTests()
        {
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
        }

        public void Dispose()
        {
            // This check is needed because the reflection test never assigns m_plant.
            if (m_plant != null)
                m_plant.Close();
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void ProjectMadeHereIsReadBy013()
        {
            PlantProject created = PlantProject.CreateProject(m_folder, "Plant1", "test plant");
            PnIdTemplate.AddPart(created, m_folder, Path.Combine(m_folder, "Template"), "Part1");
            created.Close();

            string name = null;
            List<ConverterPart> parts = new List<ConverterPart>();
            // Reflection writes out and ref results back into this array, so args[1] holds the
            // parsed project name after Invoke while the local name stays null.
            object[] args = { Path.Combine(m_folder, PlantProject.ProjectFileName), name, parts };
            // The assembly-qualified name makes Type.GetType load the converter assembly;
            // ParseProject is static, so Invoke gets a null target.
            bool parsed = (bool)Type.GetType("PnPSQLServerConverter.ConvertUtils, PnPSQLServerConverter").GetMethod("ParseProject").Invoke(null, args);

            Assert.True(parsed);
            Assert.Equal("Plant1", args[1]);
            ConverterPart part = Assert.Single(parts);
            Assert.Equal("PnId", part.Name);
            // The relative paths stored in the project file come back resolved under the plant
            // folder, as PnId\ProcessPower.xml and its .dcf.
            Assert.Equal(Path.Combine(m_folder, "PnId", "ProcessPower.xml"), part.ProjectPartFilePath);
            Assert.Equal(Path.Combine(m_folder, "PnId", "ProcessPower.dcf"), part.DataCacheFilePath);
        }

        // The file as the product writes it (Windows paths), with a part whose name has no factory here.
        [Fact]
        public void ProjectFileInTheFirstCommitLayoutOpensItsRegisteredParts()
        {
            string partFolder = Path.Combine(m_folder, "PnId");
            Directory.CreateDirectory(partFolder);
            // The relative path uses a backslash, as written on Windows. The Unknown part has no
            // registered factory.
            File.WriteAllText(Path.Combine(m_folder, PlantProject.ProjectFileName),
                "<Project><ProjectName>Demo</ProjectName><ProjectParts>" +
                "<ProjectPart name=\"PnId\" fileName=\"ProcessPower.xml\" relativeFileName=\"PnId\\ProcessPower.xml\" uncFileName=\"\" />" +
                "<ProjectPart name=\"Unknown\" fileName=\"Unknown.xml\" relativeFileName=\"Unknown.xml\" uncFileName=\"\" /></ProjectParts></Project>");
            File.WriteAllText(Path.Combine(partFolder, "ProcessPower.xml"),
                "<Project><ProjectFiles><DataCacheFile fileName=\"ProcessPower.dcf\" relativeFileName=\"ProcessPower.dcf\" uncFileName=\"\" /></ProjectFiles></Project>");
            // This creates an empty SQLite cache at the path the part's settings name, so the
            // loaded part can open its cache database.
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", Path.Combine(partFolder, "ProcessPower.dcf"));
            PnPDatabase.Create(link).Close();

            m_plant = PlantProject.LoadProject(Path.Combine(m_folder, PlantProject.ProjectFileName), true);

            Assert.Equal("Demo", m_plant.Name);
            // Single proves the Unknown part is dropped on load rather than kept or failing the
            // load.
            Project part = Assert.IsType<Autodesk.ProcessPower.ProjectManager.PnIdProject>(Assert.Single(m_plant.ProjectParts));
            Assert.Same(part, m_plant.ProjectPart("PnId"));
            Assert.Equal(Path.Combine(partFolder, "ProcessPower.dcf"), part.DataCacheFile);
            // With no drawing folder in the part settings, the drawing directory is the part
            // folder itself.
            Assert.Equal(partFolder, part.ProjectDwgDirectory);
            Assert.True(part.CacheDatabase.IsOpen);
        }

        // A project made from a template project whose P&ID part holds drawing TF-1 with pump P-101 on it, as the
        // create-project wizard makes it (each part through its factory from the template's part): the template's
        // classes and project variables come along, its drawings (whose files stay with the template) and what they
        // hold do not.
        [Fact]
        public void ProjectMadeFromATemplateTakesNoneOfItsDrawings()
        {
            string templateFolder = Path.Combine(m_folder, "Tank Farm B");
            PlantProject made = PlantProject.CreateProject(templateFolder, "Tank Farm B", "template");
            Project templatePart = PnIdTemplate.AddPart(made, templateFolder, Path.Combine(m_folder, "Template"));
            PnPDatabase db = templatePart.CacheDatabase;
            // The Equipment class derives from the PnPBase table and gets a Tag column of up to 64
            // characters.
            PnPTable equipment = new PnPTable("Equipment", db.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            db.Tables.Add(equipment);
            // The schema is accepted before any Equipment row is added.
            db.AcceptSchemaChanges();
            Directory.CreateDirectory(templatePart.ProjectDwgDirectory);
            // Handle 2A in the drawing text is the DwgHandle the data-link row below points at.
            File.WriteAllText(Path.Combine(templatePart.ProjectDwgDirectory, "TF-1.dwg"), "Line handle=2A start=0,0,0 end=10,0,0\n");
            bool existing, added;
            templatePart.AddPnPDrawingFile(Path.Combine(templatePart.ProjectDwgDirectory, "TF-1.dwg"), string.Empty, "TF-1", out existing, out added);
            // AddRow returns the new row's id, which becomes the RowId of the link from drawing
            // TF-1 to pump P-101.
            int pump = AuditTests.AddRow(db, "Equipment", "Tag", "P-101");
            AuditTests.AddRow(db, "PnPDataLinks", "DwgId", templatePart.GetPnPDrawingFiles()[0].Id, "RowId", pump, "DwgHandle", "2A");
            AuditTests.AddRow(db, "PnPProjectVariables", "Name", "Client", "Value", "ACME");
            // The template is closed here and loaded again below, so the new part is made from
            // what was saved to disk.
            made.Close();

            PlantProject template = PlantProject.LoadProject(Path.Combine(templateFolder, PlantProject.ProjectFileName), true);
            m_plant = PlantProject.CreateProject(Path.Combine(m_folder, "New"), "New", string.Empty);
            // The factory comes from the registry filled by the constructor's Initialize.
            Project part = m_plant.CreateProjectPart("PnId", PnPProjectPartFactoryRegistry.GetFactory("PnId"), new CreateProjectSettings
            {
                Name = "New",
                ProjectFolder = Directory.CreateDirectory(Path.Combine(m_folder, "New", "PnId")).FullName,
                DrawingFolder = Path.Combine(m_folder, "New", "PnId"),
                Template = template.ProjectPart("PnId")
            });
            template.Close();

            Assert.Empty(part.GetPnPDrawingFiles());
            Assert.Empty(part.CacheDatabase.Tables["Equipment"].Select());
            Assert.Empty(part.CacheDatabase.Tables["PnPDataLinks"].Select());
            string client = null;
            // The value comes back through the ref argument, and the return value reports whether
            // the variable was found.
            Assert.True(part.GetProjectVariable("Client", ref client));
            Assert.Equal("ACME", client);
        }
    }
}
