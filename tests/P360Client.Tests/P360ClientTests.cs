/*
 * Runs IPlantP360Client calls over HTTP against a CloudServer, started on a free loopback port for
 * each test instance, and checks the returned models or the error the server sends back. The
 * constructor points the project client at "p360/api/" and the OData client at "p360data/" on that
 * server. It then resolves the client from a service provider built with
 * AddPlantP360ClientThreeLegged. Tests seed projects through UploadProjectAsync and can change
 * server state directly between calls through _server, such as its page size, its OData entities
 * or its storage objects. Server-side failures arrive as a FluentRestException wrapping a
 * PlantException, which PlantErrorAsync unwraps; input the client refuses itself throws
 * PlantException with no wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Plant.Common.Exceptions;
using Autodesk.Plant.P360.Client;
using Autodesk.ProcessPower.P360.Data;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace P360Client.Tests
{
    // The P360 client as 044 joins it (three-legged options, AddPlantP360ClientThreeLegged, IPlantP360Client), against the cloud stand-in.
    public sealed class P360ClientTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own
        /// server, provider and client, and no state carries over between tests.
        /// </summary>
        private readonly CloudServer.CloudServer _server;
        private readonly ServiceProvider _provider;
        private readonly IPlantP360Client _client;

        public P360ClientTests()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so CloudServer
            // can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new CloudServer.CloudServer(port).Start();
            var services = new ServiceCollection();
            // Options are registered before the provider is built, so the client resolved at the
            // end of the constructor gets both settings through the options pattern.
            services.Configure<PlantP360ThreeLeggedOptions>(options =>
            {
                // The trailing slash in "p360/api/" matters: relative request paths resolve
                // against the base URI, and without the slash its last segment would be replaced
                // rather than extended.
                options.ProjectThreeLeggedOptions = new PlantP360ProjectThreeLeggedOptions
                {
                    RestClientOptions = new RestClientOptions { BaseAddress = new Uri(_server.BaseAddress, "p360/api/") },
                    DesktopTokenProvider = ct => Task.FromResult("jane"),
                    Retries = 0,
                };
                options.ODataThreeLeggedOptions = new PlantP360ODataThreeLeggedOptions
                {
                    RestClientOptions = new RestClientOptions { BaseAddress = new Uri(_server.BaseAddress, "p360data/") },
                    DesktopTokenProvider = ct => Task.FromResult("jane"),
                    Retries = 0,
                };
            });
            services.AddPlantP360ClientThreeLegged();
            _provider = services.BuildServiceProvider();
            _client = _provider.GetRequiredService<IPlantP360Client>();
        }

        public void Dispose()
        {
            // The provider goes first, disposing the disposable services it created, and only then
            // is the server stopped.
            _provider.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// Uploads a project and returns the ProjectId from the job's JSON data. The hub id always
        /// gets a new "b."-prefixed GUID, and so does the link unless one is passed, so separate
        /// uploads never share a link. Each entry becomes an item row, and its PartName comes back
        /// as a data set id.
        /// </summary>
        private async Task<string> UploadProjectAsync(string name, string link = null, params ProjectItemDbEntry[] entries)
        {
            var metadata = new CreateProjectMetadataV2
            {
                ProjectInfo = new ProjectInfo
                {
                    Name = name, ProjectHubId = "b." + Guid.NewGuid(), ProjectFolderUrn = "urn:adsk.wipprod:fs.folder:co.x",
                    A360_Link = new ProjectLink { Link = link ?? "b." + Guid.NewGuid() },
                },
            };
            metadata.Items.AddRange(entries);
            var job = await _client.UploadProject(metadata);
            // job.Data is JSON text; reading a missing "ProjectId" key and casting it to string
            // yields null.
            return (string)JObject.Parse(job.Data)["ProjectId"];
        }

        /// <summary>
        /// ClientId names the workstation that checks items in and out, and a different ClientId is
        /// what trips the lock check in the check-out test. The part type is always PnId here.
        /// </summary>
        private static SyncMetadataV2 Sync(string projectId, string client, params SyncItemInfoV2[] items)
        {
            var sync = new SyncMetadataV2 { ProjectId = projectId, ProjectPartType = "PnId", ClientId = client };
            sync.Items.AddRange(items);
            return sync;
        }

        /// <summary>
        /// ThrowsAsync demands exactly FluentRestException, and IsType then requires its inner
        /// exception to be exactly PlantException, whose InternalError callers compare.
        /// </summary>
        private static async Task<PlantException> PlantErrorAsync(Func<Task> call) =>
            Assert.IsType<PlantException>((await Assert.ThrowsAsync<FluentRestException>(call)).InnerException);

        [Fact]
        public async Task UploadedProjectIsFoundDescribedAndDeleted()
        {
            var link = "b." + Guid.NewGuid();
            var projectId = await UploadProjectAsync("Refinery", link,
                new ProjectItemDbEntry { PartName = "PnId", Name = "PID-001.dwg", PnPParentGuid = "folder-1" },
                new ProjectItemDbEntry { PartName = "Piping", Name = "Pipe-01.dwg" });
            await UploadProjectAsync("Other");
            // Page size 1 is set after both uploads, so each listing page holds one project and
            // only a call that follows further pages sees both.
            _server.P360.PageSize = 1;

            // With true, both projects come back in upload order; with false and an empty filter,
            // only the first page's single project does.
            Assert.Equal(new[] { "Refinery", "Other" }, (await _client.GetProjects(true)).Select(p => p.Name));
            Assert.Single(await _client.GetProjects(false, "?$filter="));
            // The filter's second branch matches no link, so the "or" keeps just Refinery.
            Assert.Equal("Refinery", (await _client.GetProjects(true, $"?$filter=A360_Link/Link eq '{link}' or A360_Link/Link eq 'x'")).Single().Name);
            Assert.Equal(link, (await _client.GetProject(projectId)).A360_Link.Link);
            // Data set ids are the PartName values of the upload entries, PnId before Piping; the
            // second project had no entries.
            Assert.Equal(new[] { "PnId", "Piping" }, (await _client.GetDataSets(projectId)).Select(d => d.Id).Concat((await _client.GetProjectData(projectId)).DataSets.Skip(1).Select(d => d.Id)));
            // Only PID-001 has both part PnId and parent folder-1; Pipe-01 belongs to Piping.
            Assert.Equal("PID-001.dwg", (await _client.GetProjectDbItems(projectId, "PnId", "folder-1")).Single().Name);

            // DeleteProject returns the removed project, after which reading it fails with
            // ProjectNotExists.
            Assert.Equal("Refinery", (await _client.DeleteProject(projectId)).Name);
            Assert.Equal(PlantErrorCode.ProjectNotExists, (await PlantErrorAsync(() => _client.GetProjectData(projectId))).InternalError);
        }

        [Fact]
        public async Task CheckedInItemsAreRevisedCheckedOutAndLockedAgainstOtherClients()
        {
            var projectId = await UploadProjectAsync("Refinery");
            // Object pid-001 in bucket p360-storage holds the 7 UTF-8 bytes of "drawing", and the
            // file item's StorageUrn names that bucket and key.
            _server.Storage.Put("p360-storage", "pid-001", Encoding.UTF8.GetBytes("drawing"));
            var first = (await _client.CheckInProject(Sync(projectId, "ws-1",
                new SyncItemInfoV2 { FullName = "PID-001.dwg", ItemType = "FILE", StorageUrn = "urn:adsk.objects:os.object:p360-storage/pid-001" },
                new SyncItemInfoV2 { FullName = "Specs", ItemType = "FOLDER" }))).Result.ItemsInfo;
            // The first returned item is the file; its Length of 7 equals the byte count of the
            // stored object.
            Assert.Equal(7, first[0].Length);

            // Sending the file's CloudId again adds a revision to that item rather than a new
            // item, so its Sequence becomes 2.
            var second = await _client.CheckInProjectItemsV2(Sync(projectId, "ws-1",
                new SyncItemInfoV2 { CloudId = first[0].Id, FullName = "PID-001.dwg", ItemType = "FILE", Comments = "rev 2" }));
            Assert.Equal(2, second.Result.ItemsInfo.Single().Sequence);
            // A check-out that lists no items returns every project item: the file and the Specs
            // folder.
            Assert.Equal(2, (await _client.CheckOutProject(projectId, Sync(projectId, "ws-1"))).Items.Count);
            // KeepCheckedOut leaves the file locked to ws-1, which shows up as CheckedOutClient.
            var locked = await _client.CheckOutProjectItemsV2(projectId, Sync(projectId, "ws-1",
                new SyncItemInfoV2 { CloudId = first[0].Id, KeepCheckedOut = true }));
            Assert.Equal("ws-1", locked.Items.Single().CheckedOutClient);

            var document = (await _client.GetDocuments(projectId, true, "?$filter=startswith(Type,'FI') and startswith(Name,'PID')")).Single();
            // The first check-in carried no comment, so the revisions read null, then "rev 2".
            Assert.Equal(new[] { null, "rev 2" }, document.Revisions.Select(r => r.Comments));
            // The lock user's name equals the string the desktop token provider returns.
            Assert.Equal("jane", document.Lock.User.Name);
            // While ws-1 holds the lock, a check-in of the same CloudId from ws-2 is refused with
            // CheckedOutByOther.
            Assert.Equal(PlantErrorCode.CheckedOutByOther, (await PlantErrorAsync(() => _client.CheckInProject(Sync(projectId, "ws-2",
                new SyncItemInfoV2 { CloudId = first[0].Id, FullName = "PID-001.dwg" })))).InternalError);
        }

        [Fact]
        public async Task DependenciesAreListedBothWaysAndDeleted()
        {
            // Dependencies are keyed by item id strings alone; no project is uploaded for them.
            var drawing = Guid.NewGuid().ToString();
            var xref = Guid.NewGuid().ToString();
            await _client.AddItemDependency(drawing, new List<ProjectItemDependencyInfo> { new ProjectItemDependencyInfo { DependsOn = xref, DependencyType = "XREF" } });

            Assert.Equal(xref, (await _client.SelectDependency(drawing)).Single().DependsOn);
            // Passing true looks the other way, for items that depend on xref, so the row's ItemId
            // is drawing.
            Assert.Equal(drawing, (await _client.SelectDependency(xref, true)).Single().ItemId);
            // Deleting by drawing's id removes the row it owns, which leaves no dependency to
            // list.
            await _client.DeleteDependency(drawing);
            Assert.Empty(await _client.SelectDependency(drawing));
        }

        [Fact]
        public async Task StorageIdsAndUrlsNameUsableObjectsAndUploads()
        {
            // Three ids are requested; Distinct plus the prefix check makes the count 3 only if
            // all three differ and all lie in bucket p360-storage.
            Assert.Equal(3, (await _client.GetSignedStorageIds(3)).Distinct().Count(id => id.StartsWith("urn:adsk.objects:os.object:p360-storage/")));
            var upload = JObject.Parse(await _client.CreateUploadUrl(2));
            // Recreating with the first call's keys keeps the same upload key and again gives one
            // URL per requested part, here 2.
            var again = JObject.Parse(await _client.RecreateUploadUrl((string)upload["uploadKey"], (string)upload["bucketKey"], (string)upload["objectKey"], 2));
            Assert.Equal((string)upload["uploadKey"], (string)again["uploadKey"]);
            Assert.Equal(2, again["urls"].Count());

            _server.Storage.Put("p360-storage", "model.dwg", new byte[] { 1, 2, 3 });
            using (var http = new System.Net.Http.HttpClient())
            {
                // The download URL is fetched with a bare HttpClient carrying no token and must
                // return the three stored bytes.
                Assert.Equal(new byte[] { 1, 2, 3 }, await http.GetByteArrayAsync(await _client.RecreateDownloadStorageId("p360-storage", "model.dwg")));
            }

            // Nothing was stored under gone.dwg, so the call fails with FileNotExists.
            Assert.Equal(PlantErrorCode.FileNotExists, (await PlantErrorAsync(() => _client.RecreateDownloadStorageId("p360-storage", "gone.dwg"))).InternalError);
        }

        [Fact]
        public async Task AuditsFindAndFixMissingObjectsAndOrphanEntries()
        {
            // The orphan GUID is a CloudMasterId with no matching cloud document.
            var orphan = Guid.NewGuid();
            var projectId = await UploadProjectAsync("Refinery", null, new ProjectItemDbEntry { PartName = "Piping", Name = "Pipe-01.dwg", CloudMasterId = orphan });
            // Lost.dwg points at a storage key that is never written.
            await _client.CheckInProject(Sync(projectId, "ws-1", new SyncItemInfoV2 { FullName = "Lost.dwg", StorageUrn = "urn:adsk.objects:os.object:p360-storage/lost" }));

            // With these arguments, the audit returns the names of items whose storage object is
            // missing as a JSON array and marks their documents deleted.
            Assert.Equal("[\"Lost.dwg\"]", (await _client.AuditProject(projectId, true, false)).Data);
            Assert.True((await _client.GetDocuments(projectId)).Single().Deleted);
            // The part audit reports the Piping entry whose CloudMasterId has no document and
            // removes it, so the part's item list is empty afterwards.
            Assert.Equal("[\"Pipe-01.dwg\"]", (await _client.AuditProjectPart(projectId, "Piping", true)).Data);
            Assert.Empty(await _client.GetProjectDbItems(projectId, "Piping"));
        }

        [Fact]
        public async Task TagsAreReservedOnceAndAutoNumbersCountOn()
        {
            var projectId = await UploadProjectAsync("Refinery");
            // The first reservation of P-101 is unique; a second reservation and a plain
            // uniqueness check both find it taken.
            Assert.True((await _client.ReserveTag(projectId, "PnId", "P-101")).IsUnique);
            Assert.False((await _client.ReserveTag(projectId, "PnId", "P-101")).IsUnique);
            Assert.False((await _client.IsTagUnique(projectId, "PnId", "P-101")).IsUnique);
            // Renaming the reservation from P-101 to P-102 succeeds because P-102 is free, and
            // deleting it frees P-102 again.
            Assert.True((await _client.UpdateReservedTag(projectId, "PnId", "P-102", "P-101")).IsUnique);
            await _client.DeleteReservedTag(projectId, "PnId", "P-102");
            Assert.True((await _client.IsTagUnique(projectId, "PnId", "P-102")).IsUnique);

            var drawing = Guid.NewGuid().ToString();
            // The first request for this project, part, name and drawing returns 101 from seed
            // 100. The second returns 102 even though it passes 5, so once the counter exists the
            // argument no longer decides the value. GetAutogenValue then reads 102 without
            // advancing it.
            Assert.Equal(101, (await _client.GetAutogenNextValue(projectId, "PnId", "LineNumber", drawing, 100)).Value);
            Assert.Equal(102, (await _client.GetAutogenNextValue(projectId, "PnId", "LineNumber", drawing, 5)).Value);
            Assert.Equal(102, (await _client.GetAutogenValue(projectId, "PnId", "LineNumber", drawing)).Value);
        }

        [Fact]
        public async Task DataSetTablesRowsAndPnIdLinesAreReadByTheirKeys()
        {
            // The PnId entry creates the PnId data set that the entities below hang under.
            var projectId = await UploadProjectAsync("Refinery", null, new ProjectItemDbEntry { PartName = "PnId" });
            // Entities are seeded straight into the server by OData path, with keys in
            // parentheses, and the client must build the same paths from its arguments.
            var dataSet = $"Projects('{projectId}')/DataSets('PnId')";
            _server.P360.Add(dataSet + "/Tables", new { Id = "Pumps", Name = "Pumps" });
            _server.P360.Add(dataSet + "/Tables('Pumps')/Rows", new Row { Id = "1", Values = { ["Tag"] = "P-101" } });
            _server.P360.Add(dataSet + "/Tables('Pumps')/Rows", new Row { Id = "2", Values = { ["Tag"] = "P-102" } });
            var pnId = $"Projects('{projectId}')/PnIdDataSets";
            _server.P360.Add(pnId, new PnIdDataSetInfo { Id = "PnId", LineGroupCount = 1 });
            _server.P360.Add(pnId + "('PnId')/LineGroups", new PnIdLineGroup { Id = "LG-1", Tag = "100-P-01" });
            _server.P360.Add(pnId + "('PnId')/LineGroups('LG-1')/Lines", new PnIdLine { Id = "L-1", LineGroupId = "LG-1" });
            // Only inline parts are added under L-1, so its start parts stay empty.
            _server.P360.Add(pnId + "('PnId')/LineGroups('LG-1')/Lines('L-1')/InlineParts", new PnIdPart { Id = "V-7", ClassName = "GateValve" });

            Assert.Equal("Pumps", (await _client.GetTables(projectId, "PnId")).Single().Name);
            // The filter on Values/Tag picks row 2 out of the two rows.
            Assert.Equal("P-102", (await _client.GetRows(projectId, "PnId", "Pumps", "?$filter=Values/Tag eq 'P-102'")).Single().Values["Tag"]);
            Assert.Equal("P-101", (await _client.GetRow(projectId, "PnId", "Pumps", "1")).Values["Tag"]);
            Assert.Equal(1, (await _client.GetPnIdDataSetInfo(projectId, "PnId")).LineGroupCount);
            Assert.Equal("100-P-01", (await _client.GetLineGroup(projectId, "PnId", "LG-1")).Tag);
            Assert.Equal("LG-1", (await _client.GetLines(projectId, "PnId", "LG-1")).Single().LineGroupId);
            Assert.Equal("GateValve", (await _client.GetInlineParts(projectId, "PnId", "LG-1", "L-1")).Single().ClassName);
            Assert.Empty(await _client.GetStartParts(projectId, "PnId", "LG-1", "L-1"));
            // No Valves table was seeded; only the outer exception type is checked here.
            await Assert.ThrowsAsync<FluentRestException>(() => _client.GetTable(projectId, "PnId", "Valves"));
        }

        [Fact]
        public async Task MalformedIdsAreRefusedBeforeAnyCall()
        {
            // The project id is a new GUID that is never uploaded, and each call below must throw
            // PlantException itself, not the wrapped form that server errors take.
            var projectId = Guid.NewGuid().ToString();
            var other = Sync(Guid.NewGuid().ToString(), "ws-1");
            // The sync metadata names a different project than the one passed as the first
            // argument.
            await Assert.ThrowsAsync<PlantException>(() => _client.CheckOutProject(projectId, other));
            // The hub id lacks the "b." prefix that every upload above uses.
            var badHub = new CreateProjectMetadataV2 { ProjectInfo = new ProjectInfo { ProjectHubId = "a.123", A360_Link = new ProjectLink { Link = "b." + Guid.NewGuid() } } };
            await Assert.ThrowsAsync<PlantException>(() => _client.UploadProject(badHub));
            var badPart = Sync(projectId, "ws-1");
            // Electrical replaces the PnId part type that the other syncs carry.
            badPart.ProjectPartType = "Electrical";
            await Assert.ThrowsAsync<PlantException>(() => _client.CheckOutProjectItemsV2(projectId, badPart));
            // A CloudId that does not parse as a GUID is reported as InvalidInput.
            Assert.Equal(PlantErrorCode.InvalidInput, (await Assert.ThrowsAsync<PlantException>(() => _client.CheckInProject(Sync(projectId, "ws-1", new SyncItemInfoV2 { CloudId = "not-a-guid" })))).InternalError);
            // An empty dependency list is refused.
            await Assert.ThrowsAsync<PlantException>(() => _client.AddItemDependency(projectId, new List<ProjectItemDependencyInfo>()));
        }
    }
}
