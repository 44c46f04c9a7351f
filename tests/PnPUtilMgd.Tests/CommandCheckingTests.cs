/*
 * These tests check how the plant utilities judge the active drawing against the current project
 * and which commands they then allow. OpenProjectWithDrawing creates a project with a PnId part
 * and D1.dwg on disk, closes it, reopens it as the current project, opens D1.dwg and enlists it
 * with the part's data links manager. OpenLooseDrawing opens a drawing kept outside that project.
 * The last test also signs two copies of the project in to the cloud server shared by the "cloud"
 * test collection, to see how a duplicated drawing guid is resolved. Dispose closes every
 * document, the current project and the second copy before deleting files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.CloudService;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPUtilMgd;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIdProjectParts;
using CloudService.Tests;
using PnIdProject.Tests;
using Xunit;

namespace PnPUtilMgd.Tests
{
    // The cloud tests' stand-in on 127.0.0.1 (CloudStandIn) serves the cloud project's copies.
    [Collection("cloud")]
    public class CommandCheckingTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "pnputil-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> m_tempFiles = new List<string>();
        /// <summary>
        /// Its data management API is filled with the hub, host project and top folder the cloud
        /// test needs.
        /// </summary>
        private readonly CloudServer.CloudServer m_cloud;
        /// <summary>
        /// Set only by the cloud test; Dispose closes it when present.
        /// </summary>
        private PlantProject m_secondCopy;

        public CommandCheckingTests(CloudStandIn standIn)
        {
            m_cloud = standIn.Server;
        }

        public void Dispose()
        {
            // Documents are closed without saving, so changes made by a test never reach the files
            // before they are deleted.
            foreach (Document doc in Application.DocumentManager.Cast<Document>().ToList())
                doc.CloseAndDiscard();
            PlantApplication.CloseCurrentProject();
            m_secondCopy?.Close();
            foreach (string file in m_tempFiles)
                File.Delete(file);
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        // A plant project with a PnId part holding D1.dwg, opened as the current project, D1.dwg open.
        private Project OpenProjectWithDrawing(string folder)
        {
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
            PlantProject created = PlantProject.CreateProject(folder, "Plant1", "test plant");
            string drawings = PnIdTemplate.AddPart(created, folder, Path.Combine(folder, "Template"), "Part1").ProjectDwgDirectory;
            Directory.CreateDirectory(drawings);
            File.WriteAllText(Path.Combine(drawings, "D1.dwg"), "Line handle=2A start=0,0,0 end=10,0,0\n");
            // The created project is closed and then opened through PlantApplication from
            // Project.xml, which makes it the current project.
            created.Close();

            PlantApplication.OpenProject(Path.Combine(folder, PlantProject.ProjectFileName));
            Project part = PlantApplication.ProjectPart("PnId");
            Document doc = Application.DocumentManager.Open(Path.Combine(drawings, "D1.dwg"));
            part.DataLinksManager.EnlistDrawing(doc.Database);
            return part;
        }

        private Document OpenLooseDrawing(string fileName)
        {
            File.WriteAllText(fileName, "Line handle=2A start=0,0,0 end=10,0,0\n");
            return Application.DocumentManager.Open(fileName);
        }

        [Fact]
        public void CommandCheckAllowsCommandsInProjectDrawingAndBlocksPipingCommandsInOrthoDrawing()
        {
            OpenProjectWithDrawing(m_folder);
            string part, other;
            // 0 is the result for a drawing the command may run in; part receives the name of the
            // part holding it.
            Assert.Equal(0, CheckDwgInProject.DoesCurrentDwgBelongtoCurrentProject(out part, out other));
            Assert.Equal("PnId", part);
            // An ordinary drawing command is allowed in the project's own drawing.
            Assert.True(CommandChecking.CommandCheckWarning("SLINE"));

            // A temporary ortho drawing is outside the project on purpose: part "Ortho", piping and
            // P&ID-blocked commands are refused, others allowed.
            string ortho = Path.Combine(Path.GetTempPath(), "ortho-" + Guid.NewGuid().ToString("N") + ".dwg");
            m_tempFiles.Add(ortho);
            OpenLooseDrawing(ortho);
            Assert.Equal(0, CheckDwgInProject.DoesCurrentDwgBelongtoCurrentProject(out part, out other));
            Assert.Equal("Ortho", part);
            Assert.False(CommandChecking.CommandCheckWarning("plantpipeadd"));
            Assert.True(CommandChecking.CommandCheckWarning("LINE"));
        }

        [Fact]
        public void PipingCommandInPnIdDrawingIsBlockedWithTheWarningDialog()
        {
            OpenProjectWithDrawing(m_folder);
            string seen = null;
            // The warning is modal, so a Windows Forms timer on this thread polls the open forms
            // while the check waits. Each form's title and control texts are recorded joined by
            // bars, then its Cancel button is pressed.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                {
                    seen = form.Text + "|" + string.Join("|", form.Controls.Cast<System.Windows.Forms.Control>().Select(c => c.Text));
                    form.CancelButton.PerformClick();   // Cancel: no workspace switch
                }
            };
            timer.Start();
            try
            {
                Assert.False(CommandChecking.CommandCheckWarning("PLANTPIPEADD"));
            }
            finally
            {
                // Disposed even when the assert fails, so the timer cannot fire during later
                // tests.
                timer.Dispose();
            }

            // The form title comes first, then the controls' texts; only the start of the message
            // is compared.
            Assert.StartsWith("Command Not Supported|This command is not available in this drawing.\nThis feature is unavailable until", seen);
        }

        [Fact]
        public void DrawingStandingsAgainstCurrentProject()
        {
            OpenProjectWithDrawing(Path.Combine(m_folder, "Current"));
            string part, other;

            // A template outside the project stops the command without asking.
            Directory.CreateDirectory(Path.Combine(m_folder, "Loose"));
            OpenLooseDrawing(Path.Combine(m_folder, "Loose", "T.dwt"));
            // The utility reports TemplateDrawingNotinProject, which the command check turns into
            // -1.
            Assert.Equal(DwgProject.TemplateDrawingNotinProject, PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(out part, out other));
            Assert.Equal(-1, CheckDwgInProject.DoesCurrentDwgBelongtoCurrentProject(out part, out other));

            // A drawing under another plant project's folder names that project's Project.xml.
            string otherFolder = Path.Combine(m_folder, "Other");
            Directory.CreateDirectory(Path.Combine(otherFolder, "Drawings"));
            // A bare Project.xml beside the Drawings folder is enough for the drawing to count as
            // another project's.
            File.WriteAllText(Path.Combine(otherFolder, PlantProject.ProjectFileName), "<Project />");
            OpenLooseDrawing(Path.Combine(otherFolder, "Drawings", "X.dwg"));
            Assert.Equal(DwgProject.DrawingBelongsToOtherProject, PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(out part, out other));
            // other receives the full path of that project's Project.xml.
            Assert.Equal(Path.Combine(otherFolder, PlantProject.ProjectFileName), other);

            // A plain drawing elsewhere is not in the project; an unsaved one is not saved.
            OpenLooseDrawing(Path.Combine(m_folder, "Loose", "A.dwg"));
            Assert.Equal(DwgProject.FileNotInProject, PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(out part, out other));
            // A new document from a template has no saved file, so it is reported as not saved
            // rather than as outside the project.
            Application.DocumentManager.Add("acad.dwt");
            Assert.Equal(DwgProject.FileNotSaved, PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject(out part, out other));
        }

        // A drawing file of the part with its row (a copied drawing keeps its guid).
        private static PnPProjectFile AddDrawing(Project part, string name, string guid)
        {
            // The file goes into the part's drawing folder; the row added next is what lists it
            // among the part's ProjectFiles.
            File.WriteAllText(Path.Combine(part.ProjectDwgDirectory, name), "Line handle=2A start=0,0,0 end=10,0,0\n");
            PnPTable drawings = part.CacheDatabase.Tables[Project.DRAWINGSTABLE];
            PnPRow row = drawings.NewRow();
            row[Project.DWGNAMECOLUMN] = name;
            // Passing an existing guid makes the new drawing carry the same identity as the one it
            // copies.
            row[Project.DWGGUIDPROP] = guid;
            row[Project.DWGRELATIVEPATHCOLUMN] = name;
            drawings.Rows.Add(row);
            // The row is committed so ProjectFiles includes it; Single throws unless exactly one
            // file has the name.
            part.CacheDatabase.AcceptChanges();
            return part.ProjectFiles.Single(f => f.Name == name);
        }

        [Fact]
        public void DuplicateGuidFilesForCloudProjectGetNewGuidsAndNameClashesThrow()
        {
            Project part = OpenProjectWithDrawing(Path.Combine(m_folder, "first"));
            PnPProjectFile d1 = part.GetPnPDrawingFiles().Single();
            // Kept to prove below that the guid changes.
            string oldGuid = d1.Guid;

            // A second copy shares the project with Else.dwg, a copy of D1 (D1's guid), in a hub project the cloud
            // server's sign-in lists (the stand-in's user); this copy's D1 is not on the service yet.
            string hub = "b." + Guid.NewGuid(), host = "b." + Guid.NewGuid();
            m_cloud.DataManagement.AddHub(hub, "Plant hub", "designer");
            m_cloud.DataManagement.AddProject(hub, host, "Host project", "ACC", "global");
            m_cloud.DataManagement.AddTopFolder(host, "urn:adsk.wipprod:fs.folder:co." + Guid.NewGuid(), "Project Files", false, false, "items:autodesk.bim360:File", "folders:autodesk.bim360:Folder");
            // Initialized before GetFactory, which looks the document server factory up by its
            // registered name.
            new CloudServiceApplication().Initialize();
            PnPDocumentServerFactory factory = PnPDocumentServerFactoryRegistry.GetFactory("P360");
            DocumentServer second = factory.CreateInstance();
            DocLogIn login = second.LogIn();
            second.SignIn(login);
            string folder = Path.Combine(m_folder, "second");
            m_secondCopy = PlantProject.CreateProject(folder, "Plant1", "test plant");
            Project secondPart = PnIdTemplate.AddPart(m_secondCopy, folder, Path.Combine(folder, "Template"), "Part1");
            Directory.CreateDirectory(secondPart.ProjectDwgDirectory);
            AddDrawing(secondPart, "Else.dwg", oldGuid);
            // The second copy is enabled under the host project that the hub lists for this login;
            // Single throws if the hub lists none or several.
            second.EnableProject(m_secondCopy, null, null, login.SelectA360ProjectsFromHub(new CloudDocA360Hub(hub, "Plant hub")).Single(), null, CancellationToken.None);
            m_secondCopy.DocumentService = second;   // remembered beside Project.xml, as this copy's server reads it back
            // This copy gets its own server loaded from the file the second copy wrote, then signs
            // in. Both copies then work against the same cloud project.
            DocumentServer server = factory.Load(Path.Combine(folder, PlantProject.DocumentServerFileName));
            server.SignIn(server.LogIn());
            part.OwnerPlantProject.DocumentService = server;

            // This copy's check at check-in: D1 is closed and gets a new guid.
            var files = new List<PnPProjectFile> { d1 };
            // D1 shares its guid with Else.dwg on the service, so it receives a new guid. Its name
            // stays, and the part's drawing row is given the same new guid.
            CheckDwgInProject.UpdateDuplicateGuidFilesForCloudProject(files);
            Assert.NotEqual(oldGuid, files[0].Guid);
            Assert.Equal("D1.dwg", files[0].Name);
            Assert.Equal(files[0].Guid, part.GetPnPDrawingFiles().Single().Guid);
            Assert.Null(Application.DocumentManager.MdiActiveDocument);

            // The second copy adds a drawing of its own named D1.dwg: a naming conflict.
            second.AddProjectItem(AddDrawing(secondPart, "D1.dwg", Guid.NewGuid().ToString()), "added", false, null, null, out PnPSyncConflicts conflicts);
            // Once the other copy holds a different D1.dwg on the service, a new guid cannot
            // settle the clash. The check throws ConflictInProject with the drawing name as its
            // only argument.
            var error = Assert.Throws<DocumentServiceException>(() => CheckDwgInProject.UpdateDuplicateGuidFilesForCloudProject(new List<PnPProjectFile> { files[0] }));
            Assert.Equal(ErrorCode.ConflictInProject, error.Error);
            Assert.Equal(Tuple.Create("DRAWING_NAME", "D1.dwg"), error.Arguments.Single());
        }
    }
}
