using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using VaultService.Tests;
using Xunit;

namespace ProjectManagerUI.Tests
{
    public class CheckInLinksTests : IDisposable
    {
        private readonly VaultSetup m_vault = new VaultSetup();

        public void Dispose()
        {
            m_vault.Dispose();
        }

        /// <summary>
        /// The project manager's check-in of an ortho drawing that references a model drawing (an xref, as 022 attaches
        /// the models to a view), its check-in dialog answered OK, sends the link to the vault; in another copy opened from
        /// the vault in the project manager, without the model drawing's file, the palette's Check Out of the ortho
        /// drawing checks it out and fetches the model drawing along.
        /// </summary>
        [Fact]
        public void CheckedInOrthoDrawingCarriesItsModelDrawingsLink()
        {
            m_vault.MakePlant(true).Close();
            PlantProject plant = PlantApplication.OpenProject(m_vault.ProjectXml);
            var server = m_vault.SignIn();
            server.EnableProject(plant, string.Empty, "$/Projects", null, null, CancellationToken.None);
            plant.DocumentService = server;
            PnPProjectDrawing model = m_vault.AddDrawing(plant, Path.Combine("Plant 3D Models", "Pipe1.dwg"), "L-1");
            server.AddProjectItem(model, "added", false, null, null, out PnPSyncConflicts conflicts);
            Project orthoPart = plant.ProjectPart("Ortho");
            string file = Path.Combine(orthoPart.ProjectDwgDirectory, "Ortho1.dwg");
            File.WriteAllText(file, string.Empty);
            var db = new Database(false, true);
            db.ReadDwgFile(file, FileShare.Read, true, null);
            orthoPart.DataLinksManager.EnlistDrawing(db);
            int drawingId = orthoPart.DataLinksManager.GetDrawingId(db);
            orthoPart.CacheDatabase.GetRow(drawingId)[Project.DWGRELATIVEPATHCOLUMN] = "Ortho1.dwg";
            orthoPart.CacheDatabase.AcceptChanges();
            db.FingerprintGuid = orthoPart.DataLinksManager.GetDrawingGuid(drawingId);
            db.SaveAs(file, DwgVersion.Current);
            PnPProjectDrawing ortho = orthoPart.GetDwgFile(drawingId);
            server.AddProjectItem(ortho, "added", false, null, null, out conflicts);
            server.CheckOut(ortho, "view", true, null, out conflicts);
            // the view's model drawing attached to the drawing checked out
            db = new Database(false, true);
            db.ReadDwgFile(file, FileShare.ReadWrite, true, null);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.AttachXref(model.AbsoluteFileName, "Pipe1");
                tr.Commit();
            }
            db.SaveAs(file, DwgVersion.Current);

            List<string> shown = new List<string>();
            using (System.Windows.Forms.Timer ok = new System.Windows.Forms.Timer { Interval = 100 })
            {
                ok.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                        box.Close();
                    }
                    Application.OpenForms.OfType<frmVaultCheckin>().FirstOrDefault()?.AcceptButton.PerformClick();
                };
                ok.Start();
                // the palette's Check In on the drawing's node
                typeof(PrjMgrBaseUsrCtrl).GetMethod("checkInFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Commands.GetProjectManager(), new object[] { ortho });
            }

            Assert.Empty(shown);
            Assert.False(server.CheckedOutByMe(ortho));

            // A second user, signed in to the vault, opens in the project manager a copy fetched from it into the folder
            // the open dialog proposes (a working folder and the project's vault path), the model drawing's file missing.
            Commands commands = new Commands();
            commands.Initialize();
            try
            {
                Commands.PlantVaultLogIn();
                string copyXml = (string)typeof(PrjMgrMainTab).GetMethod("FetchProjectFromVault", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { Commands.VaultLogIn, server.GetDocProject(plant), Path.Combine(m_vault.Folder, "Copy", "Projects", "Plant1") });
                Commands.OpenProjectFileNoPrompt(copyXml);
                PlantProject copy = PlantApplication.CurrentProject;
                PnPProjectFile copyOrtho = copy.ProjectPart("Ortho").GetPnPDrawingFiles().Single();
                string copyModel = copy.ProjectPart("Piping").GetPnPDrawingFiles().Single().AbsoluteFileName;
                Assert.False(File.Exists(copyModel));
                using (System.Windows.Forms.Timer user = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    user.Tick += (s, e) => CreateProjectWizardTests.CloseMessageBoxes(shown);
                    user.Start();
                    CloudProjectManagerTests.Click("checkOutToolStripMenuItem_Click", CloudProjectManagerTests.Select(copyOrtho));
                }

                Assert.True(copy.DocumentService.CheckedOutByMe(copyOrtho), string.Join("|", shown));
                Assert.True(File.Exists(copyModel));
            }
            finally
            {
                commands.Terminate();
                Commands.VaultLogIn = null;
            }
        }
    }
}
