using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.ProcessPower.CloudService;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPCommonUIMgdCs;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using CloudService.Tests;
using Xunit;

namespace ProjectManagerUI.Tests
{
    /// <summary>
    /// A project shared on the cloud service (its stand-in on 127.0.0.1) by one copy and opened from the cloud by a
    /// second, which the project manager then shows as its current project.
    /// </summary>
    [Collection("cloud")]
    public class CloudProjectManagerTests : IDisposable
    {
        private static readonly string PlugIn = Path.Combine(Path.GetDirectoryName(typeof(CloudProjectManagerTests).Assembly.Location), "Autodesk.ProcessPower.ProjectManagerUI.dll");
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cloudcopies-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly CloudServer.CloudServer m_server;
        private readonly string m_name = "Plant " + Guid.NewGuid().ToString("N");

        public CloudProjectManagerTests(CloudStandIn standIn)
        {
            m_server = standIn.Server;
        }

        public void Dispose()
        {
            TrayItemManager.RemoveTrayItem(TrayItemManager.VaultOutOfSyncId);
            PlantApplication.CloseCurrentProject();
            foreach (PlantProject open in PlantProject.OpenProjects.ToList())
                open.Close();
            foreach (string file in Directory.GetFiles(m_folder, "*", SearchOption.AllDirectories))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The first copy: a P&amp;ID project with the drawings, shared through the registered cloud server (signed in as
        /// the sign-in stand-in's user) into a hub project of the user's.
        /// </summary>
        private DocumentServer ShareFirstCopy(out PlantProject plant, params string[] drawings)
        {
            new Autodesk.ProcessPower.PnIdProjectParts.PnIdProjectPartsApplication().Initialize();
            new CloudServiceApplication().Initialize();
            string hub = "b." + Guid.NewGuid(), host = "b." + Guid.NewGuid();
            m_server.DataManagement.AddHub(hub, "Plant hub", "designer");
            m_server.DataManagement.AddProject(hub, host, "Host of " + m_name, "ACC", "global");
            m_server.DataManagement.AddTopFolder(host, "urn:adsk.wipprod:fs.folder:co." + Guid.NewGuid(), "Project Files", false, false, "items:autodesk.bim360:File", "folders:autodesk.bim360:Folder");
            string folder = Path.Combine(m_folder, "first");
            plant = PlantProject.CreateProject(folder, m_name, string.Empty);
            Project part = PnIdProject.Tests.PnIdTemplate.AddPart(plant, folder, Path.Combine(m_folder, "PnId template"));
            Directory.CreateDirectory(part.ProjectDwgDirectory);
            foreach (string name in drawings)
            {
                string file = Path.Combine(part.ProjectDwgDirectory, name);
                File.WriteAllText(file, "Line handle=2A start=0,0,0 end=10,0,0\n");
                var db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
                db.ReadDwgFile(file, FileShare.Read, true, null);
                part.DataLinksManager.EnlistDrawing(db);
                PnPProjectDrawing drawing = part.GetDwgFile(part.DataLinksManager.GetDrawingId(db));
                drawing.RelativeFileName = name;
                part.UpdateProjectDrawing(drawing, true);
            }
            DocumentServer server = PnPDocumentServerFactoryRegistry.GetFactory("P360").CreateInstance();
            DocLogIn login = server.LogIn();
            server.SignIn(login);
            DocA360Project hostProject = login.SelectA360Hubs(null).SelectMany(h => login.SelectA360ProjectsFromHub(h)).Single(p => p.Name == "Host of " + m_name);
            server.EnableProject(plant, null, null, hostProject, null, System.Threading.CancellationToken.None);
            plant.DocumentService = server;
            return server;
        }

        /// <summary>The second copy: listed by the cloud server and fetched as "Open from A360" does, then opened in the project manager.</summary>
        private PlantProject OpenSecondCopy()
        {
            DocumentServer server = PnPDocumentServerFactoryRegistry.GetFactory("P360").CreateInstance();
            server.SignIn(server.LogIn());
            string folder = Path.Combine(m_folder, "second");
            server.DownloadProject(server.GetDocProjects().Single(p => p.Name == m_name), folder).Close();
            Commands.OpenProjectFileNoPrompt(Path.Combine(folder, PlantProject.ProjectFileName));
            return PlantApplication.CurrentProject;
        }

        /// <summary>Clicks the menu item of the palette's tab (the project manager's when none is given).</summary>
        internal static void Click(string menuItemHandler, PrjMgrBaseUsrCtrl tab = null)
        {
            typeof(PrjMgrBaseUsrCtrl).GetMethod(menuItemHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tab ?? Commands.GetProjectManager(), new object[] { null, EventArgs.Empty });
        }

        /// <summary>Selects the file's node in the tree of the palette's tab that shows the file; that tab.</summary>
        internal static PrjMgrBaseUsrCtrl Select(PnPProjectFile file)
        {
            Commands.GetProjectManager();
            PrjMgrBaseUsrCtrl tab = Utils.GetTabFrom(file);
            TreeView tree = (TreeView)typeof(PrjMgrBaseUsrCtrl).GetField("m_treeView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tab);
            MethodInfo fileOf = typeof(PrjMgrBaseUsrCtrl).GetMethod("TryGetProjectAndProjectFile", BindingFlags.Static | BindingFlags.NonPublic);
            bool IsFile(TreeNode node)
            {
                object[] args = { node, null, null };
                try
                {
                    return (bool)fileOf.Invoke(null, args) && ((PnPProjectFile)args[2]).Guid == file.Guid;
                }
                catch (TargetInvocationException)
                {
                    return false;   // a node of no part (the project's)
                }
            }
            TreeNode Find(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().Select(n => IsFile(n) ? n : Find(n.Nodes)).FirstOrDefault(n => n != null);
            tree.SelectedNode = Find(tree.Nodes);
            Assert.NotNull(tree.SelectedNode);
            return tab;
        }

        /// <summary>
        /// In the project manager of a copy opened from the cloud, Check Out of a drawing linked to another brings the
        /// other's missing local copy along; Check In (OK in its dialog) keeps the link on the service.
        /// </summary>
        [Fact]
        public void ADrawingCheckedOutAndInFromTheProjectManagerKeepsItsLinks()
        {
            DocumentServer first = ShareFirstCopy(out PlantProject plant, "PID-001.dwg", "PID-002.dwg");
            PnPProjectFile linking = plant.ProjectPart("PnId").ProjectFiles.Single(f => f.Name == "PID-001.dwg");
            PnPProjectFile linked = plant.ProjectPart("PnId").ProjectFiles.Single(f => f.Name == "PID-002.dwg");
            first.SetAssociations(linking, new[] { new ProjectFileAssociation("PnId", linking.Guid, null, null, "PnId", linked.Guid, null, null, "XREF") }, "linked");
            PlantProject copy = OpenSecondCopy();
            DocumentServer server = copy.DocumentService;
            PnPProjectFile drawing = copy.ProjectPart("PnId").ProjectFiles.Single(f => f.Name == "PID-001.dwg");
            string other = copy.ProjectPart("PnId").ProjectFiles.Single(f => f.Name == "PID-002.dwg").ResolvedFilePath;
            File.SetAttributes(other, FileAttributes.Normal);
            File.Delete(other);

            Assert.Empty(AsUser(() => Click("checkOutToolStripMenuItem_Click", Select(drawing))));
            Assert.True(server.CheckedOutByMe(drawing));
            Assert.True(File.Exists(other));
            Assert.Empty(AsUser(() => Click("CheckInToolStripMenuItem_Click", Select(drawing))));
            Assert.False(server.CheckedOutByMe(drawing));
            Assert.Equal(linked.Guid, Assert.Single(server.GetAssociations(drawing, null)).ItemGuid2);
        }

        /// <summary>
        /// With check-outs undone when a drawing is closed (PLANTP360AUTOCHECKIN 1), closing a checked-out drawing that is
        /// not the active one undoes its own check-out; the active drawing stays checked out.
        /// </summary>
        [Fact]
        public void ClosingADrawingThatIsNotActiveUndoesItsOwnCheckOut()
        {
            ShareFirstCopy(out PlantProject plant, "PID-401.dwg", "PID-402.dwg");
            PlantProject copy = OpenSecondCopy();
            DocumentServer server = copy.DocumentService;
            PnPProjectFile[] files = copy.ProjectPart("PnId").ProjectFiles.OrderBy(f => f.Name).ToArray();
            foreach (PnPProjectFile file in files)
            {
                server.CheckOut(file, "edit", true, null, out PnPSyncConflicts conflicts);
                // The drawing names its guid (the stand-in's drawing text), so the opened document is found as it.
                File.WriteAllText(file.ResolvedFilePath, "# fingerprint " + file.Guid + "\n" + File.ReadAllText(file.ResolvedFilePath));
            }
            Commands.GetProjectManager();
            var documents = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            var closed = documents.Open(files[0].ResolvedFilePath);
            var active = documents.Open(files[1].ResolvedFilePath);
            Commands.P360AutoCheckInMode = 1;
            try
            {
                AsUser(() =>
                {
                    closed.CloseAndDiscard();
                    // Idle time: a dialog's message loop for half a second.
                    using (Form idle = new Form())
                    using (Timer later = new Timer { Interval = 500 })
                    {
                        later.Tick += (s, e) => idle.Close();
                        later.Start();
                        idle.ShowDialog();
                    }
                });
            }
            finally
            {
                Commands.P360AutoCheckInMode = 0;
                active.CloseAndDiscard();
            }

            Assert.False(server.CheckedOutByMe(files[0]));
            Assert.True(server.CheckedOutByMe(files[1]));
        }

        /// <summary>The user's clicks, with OK in the check-in dialog; the message boxes shown (read and closed).</summary>
        private static List<string> AsUser(Action clicks)
        {
            List<string> shown = new List<string>();
            using (Timer user = new Timer { Interval = 100 })
            {
                user.Tick += (s, e) =>
                {
                    CreateProjectWizardTests.CloseMessageBoxes(shown);
                    Application.OpenForms.OfType<frmVaultCheckin>().FirstOrDefault()?.AcceptButton.PerformClick();
                };
                user.Start();
                clicks();
            }
            return shown;
        }

        /// <summary>The project node's Get Latest in the project manager; the message boxes it shows.</summary>
        private static List<string> GetLatest() => AsUser(() =>
        {
            var tree = (MultiSelectTreeView.MultiSelectTreeview)typeof(PrjMgrBaseUsrCtrl).GetField("m_treeView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Commands.GetProjectManager());
            tree.SelectNode(tree.Nodes[0], false);
            Click("getLatestFilesToolStripMenuItem_Click");
            tree.ClearSelectedNodes();
        });

        /// <summary>
        /// Get Latest leaves the locks as they are: while the first copy holds PID-302 the second takes its check-in of
        /// PID-301; the second copy's own check-out of PID-302 stays, so the first copy's is refused.
        /// </summary>
        [Fact]
        public void GetLatestLeavesTheDrawingsCheckedOutAsTheyAre()
        {
            DocumentServer first = ShareFirstCopy(out PlantProject plant, "PID-301.dwg", "PID-302.dwg");
            PlantProject copy = OpenSecondCopy();
            PnPProjectFile[] mine = plant.ProjectPart("PnId").ProjectFiles.OrderBy(f => f.Name).ToArray();
            PnPProjectFile[] theirs = copy.ProjectPart("PnId").ProjectFiles.OrderBy(f => f.Name).ToArray();
            CheckInAChange(first, mine[0]);
            first.CheckOut(mine[1], "held", true, null, out PnPSyncConflicts conflicts);

            Assert.Empty(GetLatest());
            Assert.Equal(File.ReadAllText(mine[0].ResolvedFilePath), File.ReadAllText(theirs[0].ResolvedFilePath));
            first.UndoCheckOut(mine[1], null, out conflicts, false);
            copy.DocumentService.CheckOut(theirs[1], "mine", true, null, out conflicts);
            Assert.Empty(GetLatest());
            Assert.ThrowsAny<Exception>(() => first.CheckOut(mine[1], "held", true, null, out conflicts));
            Assert.True(copy.DocumentService.CheckedOutByMe(theirs[1]));
        }

        /// <summary>
        /// A drawing checked out from the project manager, the project closed and opened again (its server read back from
        /// its settings): Check In gives it back to the service.
        /// </summary>
        [Fact]
        public void ADrawingCheckedOutInOneSessionIsCheckedInFromTheNext()
        {
            ShareFirstCopy(out PlantProject plant, "PID-001.dwg");
            plant.Close();
            Commands.OpenProjectFileNoPrompt(plant.FileName);
            Assert.Empty(AsUser(() => Click("checkOutToolStripMenuItem_Click", Select(PlantApplication.CurrentProject.ProjectPart("PnId").ProjectFiles.Single()))));
            PlantApplication.CloseCurrentProject();
            Commands.OpenProjectFileNoPrompt(plant.FileName);
            PnPProjectFile drawing = PlantApplication.CurrentProject.ProjectPart("PnId").ProjectFiles.Single();
            File.AppendAllText(drawing.ResolvedFilePath, "Line handle=2B start=0,0,0 end=5,0,0\n");

            Assert.Empty(AsUser(() => Click("CheckInToolStripMenuItem_Click", Select(drawing))));
            Assert.False(PlantApplication.CurrentProject.DocumentService.GetDocFile(drawing).CheckedOut);
        }

        /// <summary>Check Out of the drawing, a line added to it, Check In.</summary>
        private static void CheckInAChange(DocumentServer server, PnPProjectFile drawing)
        {
            server.CheckOut(drawing, "edit", true, null, out PnPSyncConflicts conflicts);
            File.AppendAllText(drawing.ResolvedFilePath, "Line handle=2B start=0,0,0 end=5,0,0\n");
            server.CheckIn(drawing, "line added", false, null, null, out conflicts);
        }

        /// <summary>
        /// The first copy, sharing PID-301 and the class Equipment (Tag); the check-in returned sets a property of the
        /// Equipment row linked to PID-301's line between a check-out and a check-in of the drawing.
        /// </summary>
        private Action<string, string> ShareWithEquipment(out Project part)
        {
            DocumentServer first = ShareFirstCopy(out PlantProject plant, "PID-301.dwg");
            Project shared = part = plant.ProjectPart("PnId");
            PnPProjectFile drawing = shared.ProjectFiles.Single();
            PnPTable equipment = new PnPTable("Equipment", shared.CacheDatabase.Tables[PnPDatabase.PnPBase], false);
            equipment.Columns.Add(new PnPColumn("Tag", typeof(string), 64));
            shared.CacheDatabase.Tables.Add(equipment);
            shared.CacheDatabase.AcceptChanges();
            var dwg = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
            dwg.ReadDwgFile(drawing.ResolvedFilePath, FileShare.Read, true, null);
            Assert.True(dwg.TryGetObjectId(new Autodesk.AutoCAD.DatabaseServices.Handle(0x2A), out var line));
            return (column, value) =>
            {
                first.CheckOut(drawing, "edit", true, null, out PnPSyncConflicts conflicts);
                shared.DataLinksManager.CreateLinkSetProperties(line, "Equipment", new StringCollection { column }, new StringCollection { value });
                first.CheckIn(drawing, value, false, null, null, out conflicts);
            };
        }

        /// <summary>
        /// The first copy changes the Equipment row linked to a line of PID-301 (P-301 to P-301A) and checks PID-301 in:
        /// the second copy's Get Latest brings P-301A into its database, and PlantOutOfSyncCheck then finds it in sync.
        /// </summary>
        [Fact]
        public void GetLatestBringsInARowAnotherCopyChangedOnTheDrawingItCheckedIn()
        {
            Action<string, string> checkIn = ShareWithEquipment(out _);
            checkIn("Tag", "P-301");
            PlantProject copy = OpenSecondCopy();
            checkIn("Tag", "P-301A");

            Assert.Empty(GetLatest());
            Assert.Equal("P-301A", copy.ProjectPart("PnId").CacheDatabase.Tables["Equipment"].Select().Single()["Tag"]);
            string theirs = copy.ProjectPart("PnId").ProjectFiles.Single().ResolvedFilePath;
            Assert.Equal(0, HostRunner.Program.Run(new[] { theirs, PlugIn, "PlantOutOfSyncCheck" }, new StringReader(string.Empty), new StringWriter()));
            Assert.Null(TrayItemManager.GetTrayItem(TrayItemManager.VaultOutOfSyncId));
        }

        /// <summary>
        /// The first copy adds a text property Vendor to class Equipment as project setup does, sets P-301's to Flowserve
        /// and checks PID-301 in: the second copy's Get Latest brings the property (with its display name) and the value,
        /// and keeps them when it is opened again.
        /// </summary>
        [Fact]
        public void GetLatestBringsInAPropertyAnotherCopyAddedToAClass()
        {
            Action<string, string> checkIn = ShareWithEquipment(out Project part);
            checkIn("Tag", "P-301");
            PlantProject copy = OpenSecondCopy();
            new StringAddingClass().DefineProperties(part.CacheDatabase.Tables["Equipment"], "Vendor", "Vendor Name", null, null, false);
            part.DataLinksManager.AcceptMetadataChanges();
            checkIn("Vendor", "Flowserve");

            Assert.Empty(GetLatest());
            copy.Close();
            Commands.OpenProjectFileNoPrompt(copy.FileName);
            PnPTable theirs = PlantApplication.CurrentProject.ProjectPart("PnId").CacheDatabase.Tables["Equipment"];
            Assert.Equal("Vendor Name", theirs.GetColumnAttribute("Vendor", PnPDatabase.DisplayNameAttribute));
            Assert.Equal("Flowserve", theirs.Select().Single()["Vendor"]);
        }

        /// <summary>
        /// The copy that shared the project, opened again (as the wizard's Finish opens it), checks a change of its drawing
        /// in: PlantOutOfSyncCheck finds it in sync.
        /// </summary>
        [Fact]
        public void PlantOutOfSyncCheckFindsTheSharingCopyInSyncAfterItsOwnCheckIn()
        {
            ShareFirstCopy(out PlantProject plant, "PID-001.dwg");
            plant.Close();
            Commands.OpenProjectFileNoPrompt(plant.FileName);
            PnPProjectFile drawing = PlantApplication.CurrentProject.ProjectPart("PnId").ProjectFiles.Single();
            CheckInAChange(PlantApplication.CurrentProject.DocumentService, drawing);

            Assert.Equal(0, HostRunner.Program.Run(new[] { drawing.ResolvedFilePath, PlugIn, "PlantOutOfSyncCheck" }, new StringReader(string.Empty), new StringWriter()));
            Assert.Null(TrayItemManager.GetTrayItem(TrayItemManager.VaultOutOfSyncId));
        }

        /// <summary>
        /// PlantOutOfSyncCheck (POSC) on a copy just opened from the cloud finds it in sync; once the first copy checked a
        /// change of the drawing in, it shows the out-of-sync tray item and bubble, the copy's own check-in after that one
        /// notwithstanding.
        /// </summary>
        [Fact]
        public void PlantOutOfSyncCheckShowsTheTrayAfterAnotherCopyCheckedIn()
        {
            DocumentServer first = ShareFirstCopy(out PlantProject plant, "PID-001.dwg");
            PnPProjectFile drawing = OpenSecondCopy().ProjectPart("PnId").ProjectFiles.Single();
            Assert.Equal(0, HostRunner.Program.Run(new[] { drawing.ResolvedFilePath, PlugIn, "PlantOutOfSyncCheck" }, new StringReader(string.Empty), new StringWriter()));
            Assert.Null(TrayItemManager.GetTrayItem(TrayItemManager.VaultOutOfSyncId));

            CheckInAChange(first, plant.ProjectPart("PnId").ProjectFiles.Single());
            CheckInAChange(drawing.OwnerProject.OwnerPlantProject.DocumentService, drawing);
            var output = new StringWriter();

            Assert.Equal(0, HostRunner.Program.Run(new[] { drawing.ResolvedFilePath, PlugIn, "PlantOutOfSyncCheck" }, new StringReader(string.Empty), output));
            Assert.Contains("[bubble] ", output.ToString());
            Assert.NotNull(TrayItemManager.GetTrayItem(TrayItemManager.VaultOutOfSyncId));
        }
    }
}
