using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.ProcessPower.DataObjects.Synchronization;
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
            string message = null;
            CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Plant Three", m_vault.Folder, m => message = m, MakeTemplate(), "m_checkBoxVaultPrj");

            Assert.Null(message);
            PlantProject project = PlantApplication.CurrentProject;
            DocumentServer server = Assert.IsType<Autodesk.ProcessPower.VaultService.VaultDocumentServer>(project.DocumentService);
            Assert.Contains(PlantProject.ProjectFileName, server.GetDocItems(server.GetProjectFolder()).Select(i => i.Name));
            DocFolder partFolder = Assert.Single(server.GetDocFolders(server.GetProjectFolder()), f => f.Name == "PnId");
            Project part = project.ProjectPart("PnId");
            Assert.Contains(Path.GetFileName(part.ProjectXmlFile), server.GetDocItems(partFolder).Select(i => i.Name));
            PnPProjectDrawing drawing = AddDrawing(part);

            server.AddProjectItem(drawing, "added", false, null, null, out Autodesk.ProcessPower.DataObjects.Synchronization.PnPSyncConflicts _);

            Assert.True(server.IsUnderDocumentControl(drawing));
        }

        /// <summary>
        /// A vault project copying the settings of the vault project an earlier wizard run shared (Coker in $/Units: its
        /// folder $/Units/Coker typed, the vault template box ticked): the project is fetched from the vault and the new
        /// one made from it, with its P&amp;ID and ortho parts; a folder no project holds is refused first, and nothing is made.
        /// </summary>
        [Fact]
        public void NewVaultProjectCopiesTheVaultProjectNamedAsItsTemplate()
        {
            string message = null, templateFolder = Path.Combine(m_vault.Folder, "Template plant");
            PlantProject local = PlantProject.CreateProject(templateFolder, "Template plant", string.Empty);
            m_vault.AddOrthoPart(local, templateFolder, "Orthos");
            m_vault.AddPnIdPart(local, templateFolder, "P&ID");
            local.Close();
            CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Coker", m_vault.Folder, m => message = m, local.FileName, "m_checkBoxVaultPrj", "$/Units");
            Assert.Null(message);
            CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Plant Seven", m_vault.Folder, m => message = m, "$/Units/Nowhere", "m_checkBoxVaultPrj", "$/Units", true);
            Assert.Contains("Err invalid vault template project", message);
            Assert.False(Directory.Exists(Path.Combine(m_vault.Folder, "Plant Seven")));

            message = null;
            try
            {
                CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Plant Seven", m_vault.Folder, m => message = m, "$/Units/Coker", "m_checkBoxVaultPrj", "$/Units", true);
            }
            finally
            {
                if (Directory.Exists(Path.Combine(Path.GetTempPath(), "Coker")))
                    Directory.Delete(Path.Combine(Path.GetTempPath(), "Coker"), true);
            }

            Assert.Null(message);
            PlantProject project = PlantApplication.CurrentProject;
            Assert.Equal("Plant Seven", project.Name);
            Assert.NotNull(project.ProjectPart("Ortho"));
            Assert.NotNull(project.ProjectPart("PnId"));
            Assert.IsType<Autodesk.ProcessPower.VaultService.VaultDocumentServer>(project.DocumentService);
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

        /// <summary>
        /// Two runs on the vault PLANT_VAULT_SERVER names (its user, password and rights in Shared.user): the first shares a
        /// project the wizard made, and its drawing; the second, starting signed out, opens it from the vault as the
        /// project list does (the vault's projects listed, the one picked fetched into a folder of its own and opened)
        /// and checks the drawing out and in from the project manager.
        /// </summary>
        [Fact]
        public void AProjectSharedInOneRunIsOpenedFromTheVaultInTheNextAndItsDrawingCheckedOutAndIn()
        {
            string server = Directory.CreateDirectory(Path.Combine(m_vault.Folder, "Server")).FullName;
            File.WriteAllText(Path.Combine(server, "Shared.user"), "designer secret 1 2 3 4 6 8 9 10 11 12 13 19 73 74 75 78 201 204 205 206 207 208 209 213");
            Environment.SetEnvironmentVariable("PLANT_VAULT_SERVER", server);
            Environment.SetEnvironmentVariable("PLANT_VAULT_SIGNIN", "Server=localhost;Vault=Shared;UserId=designer;Password=secret");
            string template = MakeTemplate();
            Commands commands = new Commands();
            commands.Initialize();
            try
            {
                Commands.VaultLogIn = null;
                CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Plant Six", m_vault.Folder, m => Assert.True(false, m), template, "m_checkBoxVaultPrj");
                PlantProject shared = PlantApplication.CurrentProject;
                shared.DocumentService.AddProjectItem(AddDrawing(shared.ProjectPart("PnId")), "added", false, null, null, out PnPSyncConflicts conflicts);
                PlantApplication.CloseCurrentProject();
                Commands.VaultLogIn = null;

                Commands.PlantVaultLogIn();
                DocumentServer lister = PnPDocumentServerFactoryRegistry.GetFactory("Vault").CreateInstance();
                lister.SignIn(Commands.VaultLogIn, "MasterDbConnect=false");
                DocProject picked = Assert.Single(lister.GetDocProjects());
                string file = (string)typeof(PrjMgrMainTab).GetMethod("FetchProjectFromVault", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { Commands.VaultLogIn, picked, Path.Combine(m_vault.Folder, "Second copy") });
                PlantProject copy = PlantApplication.OpenProject(file);
                PnPProjectDrawing drawing = copy.ProjectPart("PnId").GetPnPDrawingFiles().Single();
                PrjMgrBaseUsrCtrl projectManager = Commands.GetProjectManager();
                Assert.Null(AsTheUserWould(() => typeof(PrjMgrBaseUsrCtrl).GetMethod("checkOutFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(projectManager, new object[] { drawing, false })));
                Assert.True(copy.DocumentService.CheckedOutByMe(drawing));
                File.AppendAllText(drawing.AbsoluteFileName, "Line handle=2B start=0,0,0 end=5,0,0\n");
                Assert.Null(AsTheUserWould(() => typeof(PrjMgrBaseUsrCtrl).GetMethod("checkInFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(projectManager, new object[] { drawing })));

                Assert.False(copy.DocumentService.CheckedOutByMe(drawing));
                Assert.Equal("line added", copy.DocumentService.GetLatestDocumentVersion(copy.DocumentService.GetDocFile(drawing)).Comments);
            }
            finally
            {
                commands.Terminate();
                Commands.VaultLogIn = null;
                Environment.SetEnvironmentVariable("PLANT_VAULT_SERVER", null);
            }
        }

        /// <summary>
        /// Runs the project manager's action as the user would: its check-in dialog given the notes "line added" and OK;
        /// any other window (a message) is read and closed, and its fields come back (null when none showed).
        /// </summary>
        private static string AsTheUserWould(Action action)
        {
            string shown = null;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    Form top = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal);
                    if (top is frmVaultCheckin dialog)
                    {
                        dialog.Controls.OfType<TextBox>().Single().Text = "line added";
                        dialog.AcceptButton.PerformClick();
                    }
                    else if (top != null)
                    {
                        shown = string.Join("|", top.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Select(f => f.Name + "=" + f.GetValue(top)));
                        top.Close();
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        /// <summary>A template project with a P&amp;ID part; its Project.xml.</summary>
        private string MakeTemplate()
        {
            string templateFolder = Path.Combine(m_vault.Folder, "Template plant");
            PlantProject template = PlantProject.CreateProject(templateFolder, "Template plant", string.Empty);
            m_vault.AddPnIdPart(template, templateFolder, "Plant P&ID");
            template.Close();
            return Path.Combine(templateFolder, PlantProject.ProjectFileName);
        }

        /// <summary>A drawing PID-001.dwg of the part, holding one line, enlisted in it.</summary>
        private static PnPProjectDrawing AddDrawing(Project part)
        {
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
            return part.GetDwgFile(drawingId);
        }
    }
}
