using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using VaultService.Tests;
using Xunit;

namespace ProjectManagerUI.Tests
{
    /// <summary>The create-project wizard making a project on the vault, shown as the project manager shows it.</summary>
    public class VaultProjectWizardTests : IDisposable
    {
        private readonly VaultSetup m_vault = new VaultSetup();

        public void Dispose()
        {
            m_vault.Dispose();
        }

        /// <summary>
        /// A new project on the vault: checking Vault signs in through the vault's sign-in dialog (the user the vault
        /// holds), the project made from the template (its part in its own folder, its database a SQLite file) is
        /// shared into the vault's folder and opened with the vault as its server, and a drawing added to it goes in.
        /// </summary>
        [Fact]
        public void NewVaultProjectIsSharedAndItsDrawingGoesIn()
        {
            string templateFolder = Path.Combine(m_vault.Folder, "Template plant");
            PlantProject template = PlantProject.CreateProject(templateFolder, "Template plant", string.Empty);
            PnIdProject.Tests.PnIdTemplate.AddPart(template, templateFolder, Path.Combine(m_vault.Folder, "PnId template"));
            template.Close();

            string message = null;
            CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Plant Three", m_vault.Folder, m => message = m, Path.Combine(templateFolder, PlantProject.ProjectFileName), "m_checkBoxVaultPrj");

            Assert.Null(message);
            PlantProject project = PlantApplication.CurrentProject;
            DocumentServer server = Assert.IsType<Autodesk.ProcessPower.VaultService.VaultDocumentServer>(project.DocumentService);
            Assert.Contains(PlantProject.ProjectFileName, server.GetDocItems(server.GetProjectFolder()).Select(i => i.Name));
            DocFolder partFolder = Assert.Single(server.GetDocFolders(server.GetProjectFolder()), f => f.Name == "PnId");
            Project part = project.ProjectPart("PnId");
            Assert.Contains(Path.GetFileName(part.ProjectXmlFile), server.GetDocItems(partFolder).Select(i => i.Name));
            string file = Path.Combine(part.ProjectDwgDirectory, "PID-001.dwg");
            File.WriteAllText(file, "Line handle=2A start=0,0,0 end=10,0,0\n");
            var db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
            db.ReadDwgFile(file, FileShare.Read, true, null);
            part.DataLinksManager.EnlistDrawing(db);
            int drawingId = part.DataLinksManager.GetDrawingId(db);
            part.CacheDatabase.GetRow(drawingId)[Project.DWGRELATIVEPATHCOLUMN] = "PID-001.dwg";
            part.CacheDatabase.AcceptChanges();
            // The drawing carries the guid the part knows it by.
            File.WriteAllText(file, "# fingerprint " + part.DataLinksManager.GetDrawingGuid(drawingId) + "\n" + File.ReadAllText(file));
            PnPProjectDrawing drawing = part.GetDwgFile(drawingId);

            server.AddProjectItem(drawing, "added", false, null, null, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts _);

            Assert.True(server.IsUnderDocumentControl(drawing));
        }

        /// <summary>
        /// In a session not signed in to the vault, Vault checked with a wrong password kept by the vault's sign-in dialog
        /// is refused: the box stays unchecked and the new project is a local one.
        /// </summary>
        [Fact]
        public void VaultCheckedWithAWrongPasswordMakesALocalProject()
        {
            Commands.VaultLogIn = null;
            Environment.SetEnvironmentVariable("PLANT_VAULT_SIGNIN", "Server=localhost;Vault=Vault;UserId=designer;Password=wrong");

            string message = null;
            CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Plant Five", m_vault.Folder, m => message = m, null, "m_checkBoxVaultPrj");

            Assert.Null(message);
            Assert.Equal("Plant Five", PlantApplication.CurrentProject.Name);
            Assert.Null(PlantApplication.CurrentProject.DocumentService);
        }
    }
}
