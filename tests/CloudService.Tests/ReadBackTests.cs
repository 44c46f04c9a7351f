/*
 * Each test plays two copies of one cloud project. As the other copy, it calls P360Service
 * directly with session "s1": the project is created and items are checked in under their own
 * client id. It then builds this copy's CloudDocumentService on the same project id and session,
 * wraps it in DocumentServerWrap, builds the items cache and reads through the DocumentServer
 * calls. The server shared by the "cloud" collection supplies the object storage for file content.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Autodesk.ProcessPower.CloudService;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.PnIdProjectParts;
using PnIdProject.Tests;
using Xunit;

namespace CloudService.Tests
{
    // The cloud stand-in on 127.0.0.1 (CloudStandIn). A drawing another copy of the project checked in (and keeps
    // checked out) is read back through this copy's document server.
    [Collection("cloud")]
    public sealed class ReadBackTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "cloudrb-" + Guid.NewGuid().ToString("N"));
        private readonly CloudServer.CloudServer m_server;
        private PlantProject m_plant;

        public ReadBackTests(CloudStandIn standIn)
        {
            m_server = standIn.Server;
        }

        public void Dispose()
        {
            m_plant?.Close();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Builds a P&amp;ID project whose drawings table has one row for PID-001.dwg, with no
        /// drawing file written, then closes it and loads it again. The loaded project is kept in
        /// m_plant for Dispose, and Single throws unless the part lists exactly one project file.
        /// </summary>
        private PnPProjectFile MakeLocalCopy()
        {
            string folder = Path.Combine(m_folder, "copy");
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
            PlantProject created = PlantProject.CreateProject(folder, "Plant1", "cloud test plant");
            Project part = PnIdTemplate.AddPart(created, folder, Path.Combine(m_folder, "Template"), "Part1");
            PnPRow row = part.CacheDatabase.Tables[Project.DRAWINGSTABLE].NewRow();
            row[Project.DWGNAMECOLUMN] = "PID-001.dwg";
            row[Project.DWGGUIDPROP] = "g1";
            row[Project.DWGRELATIVEPATHCOLUMN] = "PID-001.dwg";
            part.CacheDatabase.Tables[Project.DRAWINGSTABLE].Rows.Add(row);
            part.CacheDatabase.AcceptChanges();
            created.Close();
            m_plant = PlantProject.LoadProject(Path.Combine(folder, PlantProject.ProjectFileName), true);
            return m_plant.ProjectPart("PnId").ProjectFiles.Single();
        }

        [Fact]
        public async Task ADrawingCheckedInByAnotherCopyIsReadBack()
        {
            // The other copy: the project is on the service and PID-001.dwg checked in there, kept checked out.
            ProjectServiceJob created = await P360Service.UploadProjectV2(null, "s1", new CreateProjectMetadataV2
            {
                ProjectInfo = new ProjectInfo { Name = "Plant1", ProjectHubId = "b." + Guid.NewGuid(), ProjectFolderUrn = "urn:adsk.wipprod:fs.folder:co.plant1", A360_Link = new ProjectLink { Link = "b." + Guid.NewGuid() } }
            });
            // The upload job's Data is JSON holding the new project's id, which every later call
            // in the test uses.
            string projectId = (string)Newtonsoft.Json.Linq.JObject.Parse(created.Data)["ProjectId"];
            // The stored content is 38 ASCII bytes, 37 characters of text plus the newline; this
            // is the Length checked below.
            m_server.Storage.Put("plant-bucket", "pid-001", Encoding.ASCII.GetBytes("Line handle=2A start=0,0,0 end=10,0,0\n"));
            // A client id other than this copy's, so the check-out shows up as another machine's.
            string otherCopy = Guid.NewGuid().ToString();
            await P360Service.CheckInProjectItemsV2(null, "s1", new SyncMetadataV2
            {
                ProjectId = projectId,
                ProjectPartType = "PnId",
                ClientId = otherCopy,
                Items =
                {
                    new SyncItemInfoV2
                    {
                        // KeepCheckedOut leaves the file checked out to otherCopy after the
                        // check-in, and StorageUrn points at the bucket and key written above.
                        FullName = "PID-001.dwg", ItemType = "FILE", OpType = "ADD", ModifiedAt = DateTime.UtcNow, Comments = "issued for review",
                        KeepCheckedOut = true, StorageUrn = "urn:adsk.objects:os.object:plant-bucket/pid-001"
                    }
                }
            });

            // This copy: the service on the same project, past its sign-in (its project-open step lists the project).
            PnPProjectFile drawing = MakeLocalCopy();
            CloudDocumentService service = new CloudDocumentService { ProjectId = projectId, SessionId = "s1" };
            DocumentServer server = new DocumentServerWrap(service);
            // The cache is built and awaited here, before any of the reads below asks for items.
            await service.ItemsCache.ForceBuildAsync();

            DocFile file = server.GetDocFile(drawing);
            Assert.Equal("PID-001.dwg", file.Name);
            Assert.Equal("issued for review", file.Version.Comments);
            Assert.True(file.CheckedOut);
            Assert.Equal(otherCopy, file.CheckOutMachine);
            // The check-out belongs to otherCopy, so this copy is not its owner.
            Assert.False(((DocumentServerWrap)server).CheckedOutByMe(file));
            Assert.Equal(new[] { "PID-001.dwg" }, server.GetDocItems(server.GetProjectFolder()).Select(i => i.Name));
            // Length comes from the stored object: the 38 bytes put in the bucket above.
            Assert.Equal(38L, ((CloudDocFile)file).ItemInfo.Length);
            // Not under this copy's document control until its row takes the service's id.
            Assert.False(server.IsUnderDocumentControl(drawing));
        }

        // A folder another copy added lists its own items, not a sibling whose name begins with the folder's.
        [Fact]
        public async Task AFolderListsNoSiblingSharingItsNamesStart()
        {
            // Two folders whose names share a start: Area1 is a prefix of Area10, and neither
            // folder holds any item.
            ProjectServiceJob created = await P360Service.UploadProjectV2(null, "s1", new CreateProjectMetadataV2
            {
                ProjectInfo = new ProjectInfo { Name = "Plant1", ProjectHubId = "b." + Guid.NewGuid(), ProjectFolderUrn = "urn:adsk.wipprod:fs.folder:co.plant1", A360_Link = new ProjectLink { Link = "b." + Guid.NewGuid() } }
            });
            string projectId = (string)Newtonsoft.Json.Linq.JObject.Parse(created.Data)["ProjectId"];
            await P360Service.CheckInProjectItemsV2(null, "s1", new SyncMetadataV2
            {
                ProjectId = projectId,
                ProjectPartType = "PnId",
                ClientId = Guid.NewGuid().ToString(),
                Items =
                {
                    new SyncItemInfoV2 { FullName = "Area1", ItemType = "FOLDER", OpType = "ADD", ModifiedAt = DateTime.UtcNow },
                    new SyncItemInfoV2 { FullName = "Area10", ItemType = "FOLDER", OpType = "ADD", ModifiedAt = DateTime.UtcNow }
                }
            });
            CloudDocumentService service = new CloudDocumentService { ProjectId = projectId, SessionId = "s1" };
            DocumentServer server = new DocumentServerWrap(service);
            await service.ItemsCache.ForceBuildAsync();

            DocFolder area1 = server.GetDocFolders(server.GetProjectFolder()).Single(f => f.Name == "Area1");
            // Area10 does not count as an item of Area1, even though its name begins with Area1.
            Assert.Empty(server.GetDocItems(area1));
        }

        // An operation the user cancelled leaves the document server serving the next one.
        [Fact]
        public async Task ACancelLeavesLaterCallsRunning()
        {
            ProjectServiceJob created = await P360Service.UploadProjectV2(null, "s1", new CreateProjectMetadataV2
            {
                ProjectInfo = new ProjectInfo { Name = "Plant1", ProjectHubId = "b." + Guid.NewGuid(), ProjectFolderUrn = "urn:adsk.wipprod:fs.folder:co.plant1", A360_Link = new ProjectLink { Link = "b." + Guid.NewGuid() } }
            });
            CloudDocumentService service = new CloudDocumentService { ProjectId = (string)Newtonsoft.Json.Linq.JObject.Parse(created.Data)["ProjectId"], SessionId = "s1" };
            service.SetChannelName();
            DocumentServerWrap server = new DocumentServerWrap(service);
            await service.ItemsCache.ForceBuildAsync();

            // Cancel comes after the cache is built, when no operation is under way.
            server.Cancel();

            // The project has no checked-in file, so an answer of 0 shows that the call made after
            // Cancel still returned.
            Assert.Equal(0L, server.GetProjectSize(null));
        }
    }
}
