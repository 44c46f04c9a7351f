using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.ProcessPower.CloudService;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnPProjectSetup;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;
using CloudService.Tests;
using Xunit;

namespace ProjectManagerUI.Tests
{
    /// <summary>The create-project wizard making a project on the cloud service (its stand-in on 127.0.0.1), shown as the project manager shows it.</summary>
    [Collection("cloud")]
    public class CloudProjectWizardTests : IDisposable
    {
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cloudproject-" + Guid.NewGuid().ToString("N"))).FullName;
        private readonly CloudServer.CloudServer m_server;

        public CloudProjectWizardTests(CloudStandIn standIn)
        {
            m_server = standIn.Server;
        }

        public void Dispose()
        {
            PlantApplication.CloseCurrentProject();
            foreach (PlantProject open in PlantProject.OpenProjects.ToList())
                open.Close();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// A new project with Cloud checked (the sign-in stand-in's user) and the hub project it goes in named: it is
        /// shared into that project's root folder and opened with the cloud server; a drawing added to it, checked out,
        /// changed and checked in is read back by another copy of the project.
        /// </summary>
        [Fact]
        public void NewCloudProjectIsSharedInTheHubProjectNamedAndItsDrawingReadBackByAnotherCopy()
        {
            string message = MakeCloudProject("Plant Four");

            Assert.Null(message);
            PlantProject project = PlantApplication.CurrentProject;
            DocumentServer server = project.DocumentService;
            Assert.Equal("Cloud", server.Name);
            Project part = project.ProjectPart("PnId");
            string file = Path.Combine(part.ProjectDwgDirectory, "PID-001.dwg");
            File.WriteAllText(file, "Line handle=2A start=0,0,0 end=10,0,0\n");
            var db = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
            db.ReadDwgFile(file, FileShare.Read, true, null);
            part.DataLinksManager.EnlistDrawing(db);
            PnPProjectDrawing drawing = part.GetDwgFile(part.DataLinksManager.GetDrawingId(db));
            CloudDocFile added = (CloudDocFile)server.AddProjectItem(drawing, "added", false, null, null, out PnPSyncConflicts conflicts);
            server.CheckOut(drawing, "edit", true, null, out conflicts);
            Assert.True(server.CheckedOutByMe(drawing));
            File.AppendAllText(file, "Line handle=2B start=0,0,0 end=5,0,0\n");
            server.CheckIn(drawing, "line added", false, null, null, out conflicts);
            Assert.False(server.CheckedOutByMe(drawing));

            DocumentServer other = PnPDocumentServerFactoryRegistry.GetFactory("P360").CreateInstance(added.ItemInfo.ProjectId);
            other.SignIn(other.LogIn());
            CloudDocFile readBack = other.GetDocItems(other.GetProjectFolder()).OfType<CloudDocFile>().Single(f => f.Name == "PID-001.dwg");
            Assert.Equal(new object[] { (int)new FileInfo(file).Length, 2L, "line added" }, new object[] { readBack.ItemInfo.Length, readBack.ItemInfo.Sequence, readBack.Version.Comments });
        }

        /// <summary>
        /// Cloud checked (the sign-in stand-in's user) and unchecked again: the wizard's project is a local one again,
        /// with no document server.
        /// </summary>
        [Fact]
        public void CloudCheckedAndUncheckedAgainMakesALocalProject()
        {
            new CloudServiceApplication().Initialize();
            using (CreateProjectWizard wizard = new CreateProjectWizard())
            {
                CheckBox cloud = (CheckBox)typeof(CreateProjectWizard).GetField("m_chkBoxCloudPrj", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard);
                cloud.Checked = true;
                Assert.NotNull(wizard.DocumentServer);

                cloud.Checked = false;

                Assert.Null(wizard.DocumentServer);
            }
        }

        /// <summary>
        /// The wizard makes a project (name) with Cloud checked in the first of the hub projects named (hosts, in a new hub
        /// of the user's; "Host project" by default), copying the settings of a local P&amp;ID project; the message it
        /// shows, if any.
        /// </summary>
        private string MakeCloudProject(string name, params string[] hosts)
        {
            hosts = hosts.Length == 0 ? new[] { "Host project" } : hosts;
            new Autodesk.ProcessPower.PnIdProjectParts.PnIdProjectPartsApplication().Initialize();
            new CloudServiceApplication().Initialize();
            string hub = "b." + Guid.NewGuid();
            m_server.DataManagement.AddHub(hub, "Plant hub", "designer");
            foreach (string hostName in hosts)
            {
                string id = "b." + Guid.NewGuid();
                m_server.DataManagement.AddProject(hub, id, hostName, "ACC", "global");
                m_server.DataManagement.AddTopFolder(id, "urn:adsk.wipprod:fs.folder:co." + Guid.NewGuid(), "Project Files", false, false, "items:autodesk.bim360:File", "folders:autodesk.bim360:Folder");
            }
            string templateFolder = Path.Combine(m_folder, "Template plant");
            PlantProject template = PlantProject.CreateProject(templateFolder, "Template plant", string.Empty);
            PnIdProject.Tests.PnIdTemplate.AddPart(template, templateFolder, Path.Combine(m_folder, "PnId template"));
            template.Close();
            string message = null;
            CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, name, m_folder, m => message = m, Path.Combine(templateFolder, PlantProject.ProjectFileName), "m_chkBoxCloudPrj", hosts[0]);
            return message;
        }

        /// <summary>
        /// A cloud project copying the settings of a cloud project ("From A360" ticked, its name typed): the project shared
        /// before is fetched from the cloud and the new one made from it, with its P&amp;ID part; a name no hub project
        /// holds is refused first, and nothing is made.
        /// </summary>
        [Fact]
        public void NewCloudProjectCopiesTheCloudProjectNamedAsItsTemplate()
        {
            string template = "Cloud template " + Guid.NewGuid().ToString("N"), host = "Host " + Guid.NewGuid().ToString("N");
            Assert.Null(MakeCloudProject(template, "Template host", host));
            string message = null;
            CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Plant Six", m_folder, m => message = m, "Nowhere", "m_chkBoxCloudPrj", host, true);
            Assert.Contains("Err invalid vault template project", message);
            Assert.False(Directory.Exists(Path.Combine(m_folder, "Plant Six")));

            message = null;
            try
            {
                CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Plant Six", m_folder, m => message = m, template, "m_chkBoxCloudPrj", host, true);
            }
            finally
            {
                if (Directory.Exists(Path.Combine(Path.GetTempPath(), template)))
                    Directory.Delete(Path.Combine(Path.GetTempPath(), template), true);
            }

            Assert.Null(message);
            PlantProject project = PlantApplication.CurrentProject;
            Assert.Equal("Plant Six", project.Name);
            Assert.NotNull(project.ProjectPart("PnId"));
            Assert.Equal("Cloud", project.DocumentService.Name);
        }

        /// <summary>
        /// Two projects made with Cloud checked in one hub project keep their files apart: another copy lists both and opens
        /// each, with its own settings.
        /// </summary>
        [Fact]
        public void TwoCloudProjectsInOneHubProjectAreOpenedByAnotherCopy()
        {
            string host = "Host " + Guid.NewGuid().ToString("N"), first = "Plant " + Guid.NewGuid().ToString("N"), second = "Plant " + Guid.NewGuid().ToString("N");
            Assert.Null(MakeCloudProject(first, host));
            string message = null;
            CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, second, m_folder, m => message = m, Path.Combine(m_folder, "Template plant", PlantProject.ProjectFileName), "m_chkBoxCloudPrj", host);
            Assert.Null(message);
            PlantApplication.CloseCurrentProject();

            DocumentServer other = PnPDocumentServerFactoryRegistry.GetFactory("P360").CreateInstance();
            other.SignIn(other.LogIn());
            foreach (string name in new[] { first, second })
            {
                PlantProject copy = other.DownloadProject(other.GetDocProjects().Single(p => p.Name == name), Path.Combine(m_folder, "copy of " + name));
                Assert.Equal(name, copy.Name);
                Assert.NotNull(copy.ProjectPart("PnId"));
                copy.Close();
            }
        }

        /// <summary>A cloud project in a hub project that none of the user's hubs holds is refused at Finish, and nothing is made.</summary>
        [Fact]
        public void NewCloudProjectInAHubProjectNoHubHoldsIsRefused()
        {
            new CloudServiceApplication().Initialize();
            string message = null;

            CreateProjectWizardTests.Fill(() => { Commands.CreateProject(); return DialogResult.None; }, "Plant Five", m_folder, m => message = m, null, "m_chkBoxCloudPrj", "Nowhere");

            Assert.Contains("Err no a360project", message);
            Assert.Null(PlantApplication.CurrentProject);
            Assert.False(Directory.Exists(Path.Combine(m_folder, "Plant Five")));
        }
    }
}
