using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Plant.Common.Exceptions;
using Autodesk.Plant.PubNub;
using Autodesk.ProcessPower.CloudService;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using Microsoft.Extensions.DependencyInjection;
using Autodesk.ProcessPower.PnIdProjectParts;
using PnIdProject.Tests;
using PubnubApi;
using Xunit;

namespace CloudService.Tests
{
    // A drawing of a shared project checked in (and kept checked out) through the service's V2 check-in against the
    // cloud stand-in on 127.0.0.1, the job's answer coming back on the client's realtime channel; then read back by
    // another copy, which may not check it in while it is held.
    [Collection("cloud")]
    public sealed class CheckInTests : IDisposable
    {
        private const string StorageUrn = "urn:adsk.objects:os.object:plant-bucket/pid-001";
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "cloudci-" + Guid.NewGuid().ToString("N"));
        private readonly CloudServer.CloudServer m_server;
        private PlantProject m_plant;
        private IPlantPubnubClient m_realtime;

        public CheckInTests(CloudStandIn standIn)
        {
            m_server = standIn.Server;
        }

        public void Dispose()
        {
            m_realtime?.Dispose();
            m_plant?.Close();
            if (Directory.Exists(m_folder))
                Directory.Delete(m_folder, true);
        }

        // The realtime client listening on the service's channel, as its subscription after sign-in does.
        private async Task Subscribe(string channel)
        {
            var services = new ServiceCollection();
            services.Configure<PlantPubnubThreeLeggedOptions>(options =>
            {
                options.RestClientOptions = new RestClientOptions { Timeout = TimeSpan.FromMilliseconds(-1) };
                options.DesktopTokenProvider = ct => Task.FromResult("test-token");
                options.DesktopTokenInvalidate = () => { };
            });
            services.Configure<PlantPubnubConfig>(options =>
            {
                options.PubnubConfiguration = new PNConfiguration(new UserId(Guid.NewGuid().ToString()))
                {
                    Secure = false, Origin = m_server.BaseAddress.Authority, SubscribeKey = "sub-plant", CipherKey = "cipher",
                };
            });
            services.AddPlantPubnubClientThreeLegged();
            m_realtime = services.BuildServiceProvider().GetService<IPlantPubnubClient>();
            Assert.True(await m_realtime.SubscribeAsync(channel));
        }

        // A local copy of the shared project: the drawing, its row with the cloud columns a shared workspace has (not yet shared: without them).
        private PnPProjectFile MakeLocalCopy(bool shared = true)
        {
            string folder = Path.Combine(m_folder, "copy");
            new PnIdProjectPartsApplication().Initialize();   // as the host loads the P&ID part's assembly
            PlantProject created = PlantProject.CreateProject(folder, "Plant1", "cloud test plant");
            Project part = PnIdTemplate.AddPart(created, folder, Path.Combine(m_folder, "Template"), "Part1");
            Directory.CreateDirectory(part.ProjectDwgDirectory);
            File.WriteAllText(Path.Combine(part.ProjectDwgDirectory, "PID-001.dwg"), "Line handle=2A start=0,0,0 end=10,0,0\n");
            PnPTable drawings = part.CacheDatabase.Tables[Project.DRAWINGSTABLE];
            if (shared)
            {
                drawings.Columns.Add(new PnPColumn("CloudMasterId", typeof(Guid), -1));
                drawings.Columns.Add(new PnPColumn("CloudSequenceId", typeof(long), -1));
                drawings.Columns.Add(new PnPColumn("CloudCheckedOut", typeof(string), 255));
            }
            PnPRow row = drawings.NewRow();
            row[Project.DWGNAMECOLUMN] = "PID-001.dwg";
            row[Project.DWGGUIDPROP] = "g1";
            row[Project.DWGRELATIVEPATHCOLUMN] = "PID-001.dwg";
            drawings.Rows.Add(row);
            part.CacheDatabase.AcceptChanges();
            created.Close();
            m_plant = PlantProject.LoadProject(Path.Combine(folder, PlantProject.ProjectFileName), true);
            return m_plant.ProjectPart("PnId").ProjectFiles.Single();
        }

        private static SyncMetadataV2 CheckIn(string projectId, CloudDocumentService service, PnPProjectItem item, string cloudId, string comments) => new SyncMetadataV2
        {
            ProjectId = projectId,
            ProjectPartType = "PnId",
            ClientId = service.WorkspaceId.ToString(),
            Items =
            {
                new SyncItemInfoV2
                {
                    Id = item.RowGuid, CloudId = cloudId, FullName = "PID-001.dwg", ItemType = "FILE", OpType = cloudId == null ? "ADD" : "CHECKIN",
                    ModifiedAt = DateTime.UtcNow, KeepCheckedOut = true, Comments = comments, Sequence = -1, StorageUrn = StorageUrn
                }
            }
        };

        [Fact]
        public async Task ADrawingCheckedInIsHeldByThisCopyAndReadBackByAnother()
        {
            ProjectServiceJob created = await P360Service.UploadProjectV2(null, "s0", new CreateProjectMetadataV2
            {
                ProjectInfo = new ProjectInfo { Name = "Plant1", ProjectHubId = "b." + Guid.NewGuid(), ProjectFolderUrn = "urn:adsk.wipprod:fs.folder:co.plant1", A360_Link = new ProjectLink { Link = "b." + Guid.NewGuid() } }
            });
            string projectId = (string)Newtonsoft.Json.Linq.JObject.Parse(created.Data)["ProjectId"];
            // What the upload to storage left there (the file's content).
            m_server.Storage.Put("plant-bucket", "pid-001", Encoding.ASCII.GetBytes("Line handle=2A start=0,0,0 end=10,0,0\n"));

            CloudDocumentService service = new CloudDocumentService { ProjectId = projectId, SessionId = "s2" };
            service.SetChannelName();
            await Subscribe(CloudDocumentService.GetChannelName());
            DocumentServerWrap server = new DocumentServerWrap(service);
            PnPProjectFile drawing = MakeLocalCopy();
            await service.ItemsCache.ForceBuildAsync();

            var result = await service.ProcessItemsCheckInV2Request(drawing.OwnerProject, new PnPProjectItem[] { drawing }, CheckIn(projectId, service, drawing, null, "first issue"));

            CloudDocFile checkedIn = Assert.IsType<CloudDocFile>(result.Item1.Single());
            Assert.Equal(0, result.Item2.Count);
            Assert.True(server.IsUnderDocumentControl(drawing));
            Assert.True(server.CheckedOutByMe(drawing));
            Assert.True(server.CheckedOutByMe(checkedIn));
            Assert.False(new FileInfo(drawing.OwnerProject.GetLocalResolvedFilePath(drawing)).IsReadOnly);
            Assert.Equal(Guid.Parse(checkedIn.ItemInfo.Id), service.GetProjectItemProperty(drawing, "CloudMasterId"));
            Assert.Equal(1L, service.GetProjectItemProperty(drawing, "CloudSequenceId"));
            Assert.True(server.HaveHeadRevision(drawing));

            // Another copy reads it back from the service: checked in with its comment, held by the first copy.
            CloudDocumentService other = new CloudDocumentService { ProjectId = projectId, SessionId = "s3" };
            await other.ItemsCache.ForceBuildAsync();
            CloudDocFile readBack = (CloudDocFile)other.GetDocFile(drawing);
            Assert.Equal(new object[] { "PID-001.dwg", "first issue", true, service.WorkspaceId.ToString(), 38 },
                new object[] { readBack.Name, readBack.Version.Comments, readBack.CheckedOut, readBack.CheckOutMachine, readBack.ItemInfo.Length });
            Assert.False(other.CheckedOutByMe(readBack));

            // The other copy's check-in of the held drawing is refused; nothing changes on the service.
            var refused = await Assert.ThrowsAsync<Autodesk.Http.Fluent.Implementation.FluentRestException>(() =>
                P360Service.CheckInProjectItemsV2(null, "s3", CheckIn(projectId, other, drawing, checkedIn.ItemInfo.Id, "not mine")));
            Assert.Equal(HttpStatusCode.Conflict, refused.StatusCode);
            Assert.IsType<PlantException>(refused.InnerException);
            await other.ItemsCache.ForceBuildAsync();
            Assert.Equal(1L, ((CloudDocFile)other.GetDocFile(drawing)).ItemInfo.Sequence);
        }

        // The share job from the cloud server's own start (the registered server signed in as the sign-in stand-in's
        // user, its jobs answered on the channel it subscribed to), and the project opened from the cloud by another
        // copy as the project list's "Open from A360" does it: the user's projects listed, the one picked fetched into a
        // new folder. Either copy opened again has its server back: a tag the other reserved is taken.
        [Fact]
        public void APlantProjectSharedIsOpenedFromTheCloudByAnotherCopy()
        {
            PnPProjectFile drawing = MakeLocalCopy(false);
            PnPDocumentServerFactory factory = Share(m_server);

            DocumentServer other = factory.CreateInstance();
            other.SignIn(other.LogIn());
            DocProject listed = Assert.Single(other.GetDocProjects());
            string copy = Path.Combine(m_folder, "second");
            other.DownloadProject(listed, copy).Close();

            m_plant = PlantProject.LoadProject(Path.Combine(copy, PlantProject.ProjectFileName), true);
            PnPProjectFile copied = m_plant.ProjectPart("PnId").ProjectFiles.Single();
            Assert.Equal("Line handle=2A start=0,0,0 end=10,0,0\n", File.ReadAllText(copied.ResolvedFilePath));
            Assert.Equal("Cloud", m_plant.DocumentService.Name);
            // The project's version on the cloud (the minor migration's question) is the one it was shared with.
            Assert.Equal(Tuple.Create(PnPProjectUtils.PRJ_VERSION_CURRENT, PnPProjectUtils.PRJ_MINOR_VERSION_CURRENT), m_plant.DocumentService.GetProjectVersion(m_plant));
            Assert.True(m_plant.DocumentService.IsUnderDocumentControl(copied));
            Assert.False(m_plant.DocumentService.CheckedOutByMe(copied));
            Assert.True(m_plant.DocumentService.ReserveTag("PnId", "P-101"));
            m_plant.Close();
            m_plant = PlantProject.LoadProject(drawing.OwnerProject.OwnerPlantProject.FileName, true);
            Autodesk.ProcessPower.DataLinks.DataLinksManager dlm = m_plant.ProjectPart("PnId").DataLinksManager;
            Assert.False(dlm.IsServerTagUnique("P-101"));
            Assert.True(dlm.IsServerTagUnique("P-102"));
        }

        // The share job from the registered server's sign-in (EnableProject) into a new hub project of the user's; the local copy is closed.
        private PnPDocumentServerFactory Share(CloudServer.CloudServer cloud)
        {
            string hub = "b." + Guid.NewGuid(), hostId = "b." + Guid.NewGuid();
            cloud.DataManagement.AddHub(hub, "Plant hub", "designer");
            cloud.DataManagement.AddProject(hub, hostId, "Host", "ACC", "global");
            new CloudServiceApplication().Initialize();
            PnPDocumentServerFactory factory = PnPDocumentServerFactoryRegistry.GetFactory("P360");
            DocumentServer server = factory.CreateInstance();
            server.SignIn(server.LogIn());
            CloudDocA360Project host = new CloudDocA360Project(new ProjectInfo { Name = "Host", ProjectHubId = hub, A360_Link = new ProjectLink { Link = hostId } });
            Assert.NotNull(server.EnableProject(m_plant, null, "urn:adsk.wipprod:fs.folder:co." + Guid.NewGuid().ToString("N"), host, null, System.Threading.CancellationToken.None));
            m_plant.DocumentService = server;
            m_plant.Close();
            return factory;
        }
    }
}
