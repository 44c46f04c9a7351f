/*
 * Tests a shared persist manager that carries external-reference definitions between a piping
 * part's definition file and its database, and keeps per-user use-status files under the roaming
 * folder. Each test makes a fresh plant in its own temp folder, writes a definition file holding
 * one extension reference and one plain reference, and points the roaming root into that folder.
 * OpenPiping has to run before the manager's calls, because it opens the project whose part the
 * manager reads and writes. Dispose closes the current project before the folder is deleted.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using XDbReferenceUI;
using Xunit;

namespace XDbReferenceManagerArx.Tests
{
    // 009's manager, the one the project's callers use (061's own copy in this namespace is the older one).
    using XDbReferencePersistManager = XDbReferenceUI.XDbReferencePersistManager;

    public class XDbReferencePersistManagerTests : IDisposable
    {
        /// <summary>
        /// The GUID suffix gives each test instance a folder of its own for the project, its
        /// definition file and the roaming root.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "xdb-" + Guid.NewGuid().ToString("N"));
        private readonly string m_projectXml;

        public XDbReferencePersistManagerTests()
        {
            m_projectXml = XDbReferenceUI.Tests.PipingPlant.Create(m_folder);
            // Vendor is an extension and Catalog is not; both reference PnPDrawings, and their
            // order here is the order the first test expects back after the write.
            File.WriteAllText(Path.Combine(m_folder, "Piping", "Piping.edf"),
                "<XDbReferences><XDbReference Name=\"Vendor\" IsExtension=\"true\"><Referencing TableName=\"PnPDrawings\" /></XDbReference>" +
                "<XDbReference Name=\"Catalog\" IsExtension=\"false\"><Referencing TableName=\"PnPDrawings\" /></XDbReference></XDbReferences>");
            // Use-status files are written below this root, under Support\PnPProjects\<project
            // name>, as the tests' paths show.
            HostApplicationServices.Current.RoamableRootFolder = Path.Combine(m_folder, "Roaming");
        }

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Each call reopens the project and reloads the definition files from disk, so a second
        /// call shows what an earlier update wrote.
        /// </summary>
        private static PnPDatabase OpenPiping(string projectXml)
        {
            PlantApplication.OpenProject(projectXml);
            Assert.True(XDbReferencePersistManager.PersistManager.LoadXDbRefConfigFiles());
            return PlantApplication.ProjectPart("Piping").DataLinksManager.GetPnPDatabase();
        }

        [Fact]
        public void DefinitionFileIsLoadedIntoThePartDatabaseAndWrittenBack()
        {
            PnPDatabase db = OpenPiping(m_projectXml);
            Assert.True(db.XDbReferenceManager.References["Vendor"].IsExtension);

            // Pumps exists only in memory until UpdateXDbRefConfigFiles writes it; the reopen
            // below checks that it was appended after Vendor and Catalog.
            db.XDbReferenceManager.References.Add(new PnPXDbReference { Name = "Pumps", Referencing = { TableName = "PnPDataLinks" } });
            Assert.True(XDbReferencePersistManager.PersistManager.UpdateXDbRefConfigFiles());

            db = OpenPiping(m_projectXml);
            Assert.Equal(new[] { "Vendor", "Catalog", "Pumps" }, System.Linq.Enumerable.Select(db.XDbReferenceManager.References, r => r.Name));
        }

        [Fact]
        public void FilesThatCannotBeWrittenAreReportedAsNotSaved()
        {
            XDbReferencePersistManager manager = XDbReferencePersistManager.PersistManager;
            OpenPiping(m_projectXml);
            manager.AddUsedRef(PlantApplication.ProjectPart("Piping"), "Vendor");
            // This first write creates the use-status file, which the FileStream below needs
            // because it opens with FileMode.Open.
            Assert.True(manager.UpdateXDbUseStatusFiles());
            string useStatusFile = Path.Combine(m_folder, "Roaming", @"Support\PnPProjects", "Plant1", "XDbMappingUseStatusPiping.xml");

            // both files are held open by another program
            using (new FileStream(Path.Combine(m_folder, "Piping", "Piping.edf"), FileMode.Open, FileAccess.Read, FileShare.None))
            using (new FileStream(useStatusFile, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // FileShare.None blocks both files, and each update reports the failed write by
                // returning false rather than by throwing.
                Assert.False(manager.UpdateXDbRefConfigFiles());
                Assert.False(manager.UpdateXDbUseStatusFiles());
            }
        }

        [Fact]
        public void UsedExtensionsAreRememberedPerUserAndAttachedAgainNextSession()
        {
            string useStatusFile = Path.Combine(m_folder, "Roaming", @"Support\PnPProjects", "Plant1", "XDbMappingUseStatusPiping.xml");
            XDbReferencePersistManager manager = XDbReferencePersistManager.PersistManager;
            OpenPiping(m_projectXml);
            manager.AddUsedRef(PlantApplication.ProjectPart("Piping"), "Vendor");   // the "Use" box of the class editor
            Assert.True(manager.UpdateXDbUseStatusFiles());
            Assert.Contains("<UsedReferenceName>Vendor</UsedReferenceName>", File.ReadAllText(useStatusFile));

            // Reopening reloads the part database; only after LoadXDbUseStatusFiles and
            // InitPnPTablesExtension is Vendor attached to PnPDrawings again.
            PnPDatabase db = OpenPiping(m_projectXml);
            Assert.True(manager.LoadXDbUseStatusFiles());
            manager.InitPnPTablesExtension();
            Assert.Equal(new[] { "Vendor" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Cast<string>(db.Tables["PnPDrawings"].RuntimeExtensions)));
            Assert.True(manager.HasUsedRef(PlantApplication.ProjectPart("Piping"), "Vendor"));

            // a part with no used reference left drops its file
            manager.RemoveUsedRef(PlantApplication.ProjectPart("Piping"), "Vendor");
            // With its only used reference removed, the update deletes the part's use-status file
            // instead of writing an empty one.
            Assert.True(manager.UpdateXDbUseStatusFiles());
            Assert.False(File.Exists(useStatusFile));
        }
    }
}
