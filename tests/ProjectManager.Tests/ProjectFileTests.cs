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
        private PlantProject m_plant;

        public ProjectFileTests()
        {
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
        }

        public void Dispose()
        {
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
            object[] args = { Path.Combine(m_folder, PlantProject.ProjectFileName), name, parts };
            bool parsed = (bool)Type.GetType("PnPSQLServerConverter.ConvertUtils, PnPSQLServerConverter").GetMethod("ParseProject").Invoke(null, args);

            Assert.True(parsed);
            Assert.Equal("Plant1", args[1]);
            ConverterPart part = Assert.Single(parts);
            Assert.Equal("PnId", part.Name);
            Assert.Equal(Path.Combine(m_folder, "PnId", "ProcessPower.xml"), part.ProjectPartFilePath);
            Assert.Equal(Path.Combine(m_folder, "PnId", "ProcessPower.dcf"), part.DataCacheFilePath);
        }

        // The file as the product writes it (Windows paths), with a part whose name has no factory here.
        [Fact]
        public void ProjectFileInTheFirstCommitLayoutOpensItsRegisteredParts()
        {
            string partFolder = Path.Combine(m_folder, "PnId");
            Directory.CreateDirectory(partFolder);
            File.WriteAllText(Path.Combine(m_folder, PlantProject.ProjectFileName),
                "<Project><ProjectName>Demo</ProjectName><ProjectParts>" +
                "<ProjectPart name=\"PnId\" fileName=\"ProcessPower.xml\" relativeFileName=\"PnId\\ProcessPower.xml\" uncFileName=\"\" />" +
                "<ProjectPart name=\"Unknown\" fileName=\"Unknown.xml\" relativeFileName=\"Unknown.xml\" uncFileName=\"\" /></ProjectParts></Project>");
            File.WriteAllText(Path.Combine(partFolder, "ProcessPower.xml"),
                "<Project><ProjectFiles><DataCacheFile fileName=\"ProcessPower.dcf\" relativeFileName=\"ProcessPower.dcf\" uncFileName=\"\" /></ProjectFiles></Project>");
            PnPDatabaseLink link = new PnPDatabaseLink();
            link.DatabaseEngine = PnPDatabase.SQLiteEngineClass;
            link.Add("Data Source", Path.Combine(partFolder, "ProcessPower.dcf"));
            PnPDatabase.Create(link).Close();

            m_plant = PlantProject.LoadProject(Path.Combine(m_folder, PlantProject.ProjectFileName), true);

            Assert.Equal("Demo", m_plant.Name);
            Project part = Assert.IsType<Autodesk.ProcessPower.ProjectManager.PnIdProject>(Assert.Single(m_plant.ProjectParts));
            Assert.Same(part, m_plant.ProjectPart("PnId"));
            Assert.Equal(Path.Combine(partFolder, "ProcessPower.dcf"), part.DataCacheFile);
            Assert.Equal(partFolder, part.ProjectDwgDirectory);
            Assert.True(part.CacheDatabase.IsOpen);
        }
    }
}
