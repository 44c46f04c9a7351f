/*
 * Exercises the projects client as resolved through dependency injection, against a local
 * CloudServer listening on a free loopback port. The constructor points the storage,
 * document-management and projects options at that server. It gives all three a token provider
 * that returns the current _user, resolves IPlantProjectsClient, and creates one project whose
 * plant id and folder URN every test then uses. Calls that answer with a job id, such as
 * AddNewFiles and CheckInProjectItems, are resolved by JobDataAsync, which reads the finished
 * notification job and parses its data. Reassigning _user mid-test changes the bearer token of
 * every later call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Autodesk.Forge.Dm.Client;
using Autodesk.Http;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Common.Exceptions;
using Autodesk.Plant.Projects.Client;
using Autodesk.Storage.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ProjectsClient.Tests
{
    // The projects client as 044 joins it (three-legged storage, document management and projects options,
    // AddPlantProjectsClientThreeLegged, IPlantProjectsClient), against the cloud stand-in.
    public sealed class ProjectsClientTests : IDisposable
    {
        private readonly CloudServer.CloudServer _server;
        private readonly ServiceProvider _provider;
        private readonly IPlantProjectsClient _client;
        /// <summary>
        /// A fresh host project id for each test instance, since xUnit builds a new instance per
        /// test, so no two tests share a project.
        /// </summary>
        private readonly string _host = "b." + Guid.NewGuid();
        /// <summary>
        /// The prefix plus the first 8 hex digits of a GUID, for example "plant-test-1a2b3c4d",
        /// which gives a 19-character bucket key unique to the test.
        /// </summary>
        private readonly string _bucket = "plant-test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Local paths deleted in Dispose, including paths registered before their file exists.
        /// </summary>
        private readonly List<string> _temporary = new List<string>();
        private readonly string _plant;
        private readonly string _projectFolder;
        /// <summary>
        /// Not readonly because the token lambda reads it on each call and a test switches it to
        /// another user.
        /// </summary>
        private string _user = "jane";

        static ProjectsClientTests()
        {
            // A refused call fails at once instead of after 3 + 9 + 27 seconds of retries.
            Retrys.RetryCount = 0;
        }

        public ProjectsClientTests()
        {
            // Binding to port 0 lets the system choose a free port, which is read back and handed
            // to CloudServer once the listener is released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new CloudServer.CloudServer(port).Start();
            // The token is simply the user name; the lambda captures this and reads _user at call
            // time, not at registration.
            Func<System.Threading.CancellationToken, Task<string>> token = ct => Task.FromResult(_user);
            var services = new ServiceCollection();
            services.Configure<StorageThreeLeggedOptions>(o => { o.RestClientOptions = new RestClientOptions { BaseAddress = _server.BaseAddress }; o.DesktopTokenProvider = token; o.DesktopTokenInvalidate = () => { }; });
            services.Configure<ForgeDmThreeLeggedOptions>(o => { o.RestClientOptions = new RestClientOptions { BaseAddress = _server.BaseAddress }; o.DesktopTokenProvider = token; });
            services.Configure<PlantProjectsThreeLeggedOptions>(o =>
            {
                // The trailing slash keeps "plant-projects/v1/" as a path prefix when the client
                // resolves relative request paths against this base URI.
                o.RestClientOptions = new RestClientOptions { BaseAddress = new Uri(_server.BaseAddress, "plant-projects/v1/") };
                o.DesktopTokenProvider = token;
                // With no retries and no folder cache, a refused call surfaces at once and every
                // read reflects the server's current state.
                o.Retries = 0;
                o.EnableFolderCache = false;
            });
            services.AddPlantProjectsClientThreeLegged();
            _provider = services.BuildServiceProvider();
            _client = _provider.GetRequiredService<IPlantProjectsClient>();
            // xUnit constructors cannot be async, so the creation is awaited synchronously; the
            // JSON answer carries PlantProjectId and project-folder-urn.
            var created = JObject.Parse(_client.CreateProject(new CreateProjectRequest { HostProjectId = _host, ProjectName = "Unit 100", ProjectRootFolderUrn = "urn:adsk.wipprod:fs.folder:co.root" }).GetAwaiter().GetResult());
            _plant = (string)created["PlantProjectId"];
            _projectFolder = (string)created["project-folder-urn"];
        }

        public void Dispose()
        {
            _provider.Dispose();
            _server.Dispose();
            _temporary.ForEach(File.Delete);
        }

        /// <summary>
        /// Writes the bytes to a uniquely named .dwg in the temp folder and records the path so
        /// Dispose removes it.
        /// </summary>
        private string TemporaryFile(byte[] bytes)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dwg");
            File.WriteAllBytes(path, bytes);
            _temporary.Add(path);
            return path;
        }

        // The job the service answered with, as the notification service holds it: its data is the answer.
        private async Task<JObject> JobDataAsync(string jobId)
        {
            // Uses its own HttpClient with the same bearer value. The first entry of
            // notification-jobs must be COMPLETED, and its notification-data is itself a JSON
            // string, so it is parsed a second time.
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _user);
                var job = JObject.Parse(await http.GetStringAsync(new Uri(_server.BaseAddress, "plant-notification/v1/job/" + jobId)))["notification-jobs"][0];
                Assert.Equal("COMPLETED", (string)job["notification-status"]);
                return JObject.Parse((string)job["notification-data"]);
            }
        }

        /// <summary>
        /// Registers a single file whose storage object URN names the test bucket and the file
        /// name, for example ".../plant-test-1a2b3c4d/PID-001.dwg", and returns the file-urn of the
        /// first file in the job's data.
        /// </summary>
        private async Task<string> AddFileAsync(string name, string folder, long size = 10)
        {
            var data = await JobDataAsync(await _client.AddNewFiles(new AddNewFilesRequest
            {
                PlantProjectId = _plant, HostProjectId = _host,
                Files = { new ProjectFile { FileName = name, FileSize = size, ParentFolderUrn = folder, FileStorageObject = $"urn:adsk.objects:os.object:{_bucket}/{name}" } },
            }));
            return (string)data["files"][0]["file-urn"];
        }

        [Fact]
        public async Task UploadedFileIsRegisteredAndCheckedInAsANewVersion()
        {
            // 12 × 1024 × 1024 + 5 = 12,582,917 bytes, filled from a fixed seed so every run
            // uploads the same content.
            var bytes = new byte[12 * 1024 * 1024 + 5];
            new Random(3).NextBytes(bytes);
            var file = TemporaryFile(bytes);
            var progress = new List<string>();
            // The progress callback collects what the client reports; the assertion below expects
            // exactly one entry, the local file name.
            Assert.True(await _client.UploadFile(new PlantUploadFileRequest { BucketKey = _bucket, ObjectKey = "pid-001", FileName = file, Scopes = "data:write" }, progress.Add));
            Assert.Equal(bytes, _server.Storage[_bucket, "pid-001"]);
            Assert.Equal(new[] { Path.GetFileName(file) }, progress);

            var fileUrn = await AddFileAsync("PID-001.dwg", _projectFolder, bytes.Length);
            // FileSize 99 differs from the registered size, so the stored size read back below
            // shows the check-in replaced it.
            var jobId = await _client.CheckInProjectItems(new CheckInProjectItemsRequest
            {
                PlantProjectId = _plant, HostProjectId = _host, HonorCheckedOutStatus = true,
                Files = { new ProjectFile { FileUrn = fileUrn, FileSize = 99, BumpVersion = true, VersionComment = "rev B" } },
            });
            Assert.Equal("rev B", (string)(await JobDataAsync(jobId))["files"][0]["version-comment"]);
            var stored = await _client.GetFile(_plant, _host, fileUrn);
            // One bumped version makes the text after the last '=' in the version URN "2". The
            // size compares as a long (99L), and the status reads CheckedIn.
            Assert.Equal(new object[] { "2", 99L, "CheckedIn" }, new object[] { stored.VersionUrn.Split('=').Last(), stored.FileSize, stored.Status });
        }

        [Fact]
        public async Task FilesAndFoldersAreRenamedMovedAndDeleted()
        {
            // The assertions rely on the returned folders keeping request order: index 0 is "PID
            // DWG" and index 1 is "Archive".
            var folders = (await _client.AddNewFolders(new AddNewFoldersRequest
            {
                PlantProjectId = _plant, HostProjectId = _host,
                Folders = { new ProjectFolder { FolderName = "PID DWG", ParentFolderUrn = _projectFolder }, new ProjectFolder { FolderName = "Archive", ParentFolderUrn = _projectFolder } },
            })).Folders;
            var first = await AddFileAsync("PID-001.dwg", folders[0].FolderUrn);
            var second = await AddFileAsync("PID-002.dwg", folders[0].FolderUrn);

            Assert.Equal("PID-001-A.dwg", (await _client.RenameFile(new RenameFileRequest { PlantProjectId = _plant, HostProjectId = _host, FileUrn = first, NewName = "PID-001-A.dwg", NewTitle = "A" })).File.FileName);
            Assert.Equal(folders[1].FolderUrn, (await _client.MoveFile(new MoveFileRequest { PlantProjectId = _plant, HostProjectId = _host, FileUrn = first, TargetFolderUrn = folders[1].FolderUrn })).File.ParentFolderUrn);
            // Runs after the rename and move, so the removed reference still carries the new name
            // "PID-001-A.dwg".
            Assert.Equal("PID-001-A.dwg", (await _client.DeleteFileReferences(new DeleteFileReferencesRequest { PlantProjectId = _plant, HostProjectId = _host, FileUrns = { first } })).Files.Single().FileName);
            // Deleting "PID DWG" reports only the files it still held: the first file was moved to
            // Archive, so just the second remains.
            var removed = await _client.DeleteFolders(new DeleteFoldersRequest { PlantProjectId = _plant, HostProjectId = _host, FolderUrns = { folders[0].FolderUrn } });
            Assert.Equal(second, removed.Files.Single().FileUrn);
            // A server refusal arrives as a FluentRestException whose inner PlantException carries
            // the error code, here FileNotExists for the file removed with its folder.
            Assert.Equal(PlantErrorCode.FileNotExists, Assert.IsType<PlantException>((await Assert.ThrowsAsync<FluentRestException>(() => _client.GetFile(_plant, _host, second))).InnerException).InternalError);
        }

        [Fact]
        public async Task CopiedObjectIsDownloadedThroughItsUrn()
        {
            _server.Storage.Put(_bucket, "model.dwg", new byte[] { 1, 2, 3, 4 });
            // The source is a full object URN that names the bucket itself, and the copy lands in
            // _bucket under "copy.dwg", as the download below shows, although BucketKey says
            // otherwise.
            Assert.True(await _client.CopyFile(new CopyFileRequest { BucketKey = "ignored", SourceObjectKey = $"urn:adsk.objects:os.object:{_bucket}/model.dwg", TargetObjectKey = "copy.dwg" }));

            var target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Registered before the download so the file is deleted even if an assertion fails.
            _temporary.Add(target);
            Assert.True(await _client.DownloadFile(new DownloadFileRequest { BucketKey = _bucket, ObjectKey = "copy.dwg", FileName = target }));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(target));
            // A missing object throws rather than returning false.
            await Assert.ThrowsAsync<FluentRestException>(() => _client.DownloadFile(new DownloadFileRequest { BucketKey = _bucket, ObjectKey = "gone.dwg", FileName = target }));
        }

        [Fact]
        public async Task CheckInOfAFileLockedByAnotherUserIsRefused()
        {
            var fileUrn = await AddFileAsync("PID-001.dwg", _projectFolder);
            // The lock is taken with token "jane"; after the switch below, every later call
            // carries "john".
            Assert.Equal("jane", (await _client.LockFile(_plant, _host, fileUrn)).File.CheckOutUser);
            _user = "john";
            var checkIn = new CheckInProjectItemsRequest { PlantProjectId = _plant, HostProjectId = _host, HonorCheckedOutStatus = true, Files = { new ProjectFile { FileUrn = fileUrn } } };

            // With HonorCheckedOutStatus set, a check-in by a user other than the lock holder is
            // refused with CheckedOutByOther.
            var refused = await Assert.ThrowsAsync<FluentRestException>(() => _client.CheckInProjectItems(checkIn));
            Assert.Equal(PlantErrorCode.CheckedOutByOther, Assert.IsType<PlantException>(refused.InnerException).InternalError);
        }

        [Fact]
        public async Task MalformedRequestsAreRefusedBeforeAnyCall()
        {
            // These failures raise PlantException directly, not wrapped in FluentRestException as
            // the server refusals above are. Here the local file does not exist, and the progress
            // callback is null.
            await Assert.ThrowsAsync<PlantException>(() => _client.UploadFile(new PlantUploadFileRequest { BucketKey = _bucket, ObjectKey = "x", FileName = "/no/such/file.dwg" }, null));
            await Assert.ThrowsAsync<PlantException>(() => _client.UploadFiles(new List<PlantUploadFileRequest>(), null));
            // PlantProjectId is given the host id instead of the created plant id.
            await Assert.ThrowsAsync<PlantException>(() => _client.AddNewFiles(new AddNewFilesRequest { PlantProjectId = _host, HostProjectId = _host, Files = { new ProjectFile { FileName = "a.dwg", ParentFolderUrn = _projectFolder } } }));
            var emptyParent = new AddNewFoldersRequest { PlantProjectId = _plant, HostProjectId = _host, Folders = { new ProjectFolder { FolderName = "X" } } };
            // A folder with no ParentFolderUrn is reported as EmptyValue.
            Assert.Equal(PlantErrorCode.EmptyValue, (await Assert.ThrowsAsync<PlantException>(() => _client.AddNewFolders(emptyParent))).InternalError);
        }
    }
}
