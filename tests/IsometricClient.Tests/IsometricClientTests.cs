/*
 * Registers the isometric client through AddPlantIsometricClient against an in-process CloudServer
 * on a free loopback port, with every request signed by one fixed token. Tests upload local PCF
 * files and poll their manifests until the status leaves "None", then follow notifications,
 * download drawings with and without overwrite, read standard and project styles, cancel a job,
 * and tell an empty upload, a malformed urn and an unprocessed urn apart. The last test runs
 * ParallelExecuter on its own to trace its retry rules. Each test gets a fresh server, service
 * provider and temporary folder, all released in Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Plant.Common.Entities.Iso;
using Autodesk.Plant.Isometric.Client;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace IsometricClient.Tests
{
    // The isometric client as a program joins it (configuration, AddPlantIsometricClient), against the cloud stand-in.
    public sealed class IsometricClientTests : IDisposable
    {
        /// <summary>
        /// One pipeline, P-101, with two pipes, an elbow and a concentric reducer; a processed
        /// drawing's summary counts them as PIPE x2, ELBOW x1, REDUCER-CONCENTRIC x1.
        /// </summary>
        private const string Pcf = "ISOGEN-FILES ISOGEN.FLS\nUNITS-BORE MM\nPIPELINE-REFERENCE P-101\nPIPE\n    END-POINT 0 0 0 100\nELBOW\n    ANGLE 9000\nPIPE\n    END-POINT 0 0 0 100\nREDUCER-CONCENTRIC\n    END-POINT 0 0 0 100\n";
        private readonly CloudServer.CloudServer _server;
        private readonly ServiceProvider _provider;
        private readonly IPlantIsometricClient _client;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "iso-tests-" + Guid.NewGuid().ToString("N"));

        public IsometricClientTests()
        {
            // Port 0 lets the OS pick a free port, which is released again so the server can bind
            // it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new CloudServer.CloudServer(port).Start();
            Directory.CreateDirectory(_folder);
            var services = new ServiceCollection();
            // Each service is reached with the signed-in user's token, as the program's sign-in gives it.
            var signedIn = new AuthorizationOptions { CustomSigner = new Autodesk.Http.OAuth.Implementation.DesktopRequestSigner(ct => Task.FromResult("designer"), null) };
            // Isometric calls go under plant-iso/v1/ on the server, while storage and the third
            // options object use the server root.
            var configuration = new IsometricConfiguration { IsometricRestOptions = new RestClientOptions { BaseAddress = new Uri(_server.BaseAddress, "plant-iso/v1/"), Authorization = signedIn } };
            var storage = new RestClientOptions { BaseAddress = _server.BaseAddress, Authorization = signedIn };
            services.AddPlantIsometricClient(configuration, storage, new RestClientOptions { BaseAddress = _server.BaseAddress, Authorization = signedIn });
            _provider = services.BuildServiceProvider();
            _client = _provider.GetRequiredService<IPlantIsometricClient>();
        }

        public void Dispose()
        {
            _provider.Dispose();
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The file name also serves as the LineNumber, so each upload is identified by the name
        /// the test gave it.
        /// </summary>
        private IsoFileRef LocalPcf(string name)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllText(path, Pcf);
            return new IsoFileRef { LocalSourceFile = path, LineNumber = name };
        }

        /// <summary>
        /// Polls up to 100 times, 100 ms apart, about ten seconds in all, and returns the first
        /// manifest whose Status is not "None"; otherwise it throws TimeoutException carrying the
        /// urn.
        /// </summary>
        private async Task<IsoManifestResponse> WaitForManifest(string urn)
        {
            for (var i = 0; i < 100; i++)
            {
                var manifest = await _client.GetManifest(urn);
                if (manifest.Status != "None") return manifest;
                await Task.Delay(100);
            }

            throw new TimeoutException(urn);
        }

        [Fact]
        public async Task ProcessPcfFiles_uploads_the_local_files_and_their_drawings_are_made()
        {
            var steps = new List<(IsoProcessStatus, int)>();
            // Expected sequence: StartAllocateStorage with 0, AllocateStorageCompleted with 2 (one
            // per file), then Completed with 0.
            _client.PreIsoProcessEvent += (status, count) => steps.Add((status, count));

            var response = await _client.ProcessPcfFiles(new[] { LocalPcf("a.pcf"), LocalPcf("b.pcf") });

            // Each entry pairs a file with its urn; Item2 is the urn.
            var urns = response.PCFFileUrns.Select(x => x.Item2).ToArray();
            Assert.Equal(2, urns.Length);
            Assert.Equal(new[] { (IsoProcessStatus.StartAllocateStorage, 0), (IsoProcessStatus.AllocateStorageCompleted, 2), (IsoProcessStatus.Completed, 0) }, steps);
            foreach (var urn in urns)
            {
                var manifest = await WaitForManifest(urn);
                Assert.Equal(new[] { "success", "complete", "100%" }, new[] { manifest.Status, manifest.Progress, manifest.Success });
                // A successful manifest has exactly one sub-urn, the drawing, ending in
                // ".iso.txt".
                Assert.EndsWith(".iso.txt", manifest.SubUrns.Single());
            }
        }

        [Fact]
        public async Task SetupNotificationHandler_hands_on_the_progress_of_each_file()
        {
            var messages = new BlockingCollection<IsoProgressMessage>();
            Assert.True(await _client.SetupNotificationHandler(messages.Add));

            var fileRef = LocalPcf("c.pcf");
            await _client.ProcessPcfFiles(new[] { fileRef }, sendNotifications: true);

            // The message arrives asynchronously, so TryTake waits up to ten seconds; it carries
            // the file's Id, its name and the Complete status.
            Assert.True(messages.TryTake(out var message, TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { fileRef.Id, "c.pcf", "Complete" }, new[] { message.Id, message.FileName, message.Status.ToString() });
            Assert.True(_client.IsSubScribedToNotifications);
        }

        [Fact]
        public async Task DownloadPcfResultsFile_writes_the_drawing_and_keeps_an_existing_file_unless_told()
        {
            var response = await _client.ProcessPcfFiles(new[] { LocalPcf("d.pcf") });
            var drawingUrn = (await WaitForManifest(response.PCFFileUrns.Single().Item2)).SubUrns.Single();

            // The first download with overwrite off succeeds; after the file is edited, a second
            // one reports Success false at the same Path and leaves the edit. Only the
            // overwrite-true call replaces it with the drawing text.
            var downloaded = await _client.DownloadPcfResultsFile(drawingUrn, Path.Combine(_folder, "out"), overWriteIfExists: false);
            File.WriteAllText(downloaded.Path, "edited");
            var kept = await _client.DownloadPcfResultsFile(drawingUrn, Path.Combine(_folder, "out"), overWriteIfExists: false);

            Assert.True(downloaded.Success);
            Assert.False(kept.Success);
            Assert.Equal("edited", File.ReadAllText(kept.Path));
            await _client.DownloadPcfResultsFile(drawingUrn, Path.Combine(_folder, "out"), overWriteIfExists: true);
            Assert.Contains("PIPELINE P-101\nCOMPONENTS PIPE x2, ELBOW x1, REDUCER-CONCENTRIC x1\n", File.ReadAllText(kept.Path));
        }

        [Fact]
        public async Task Styles_are_read_standard_and_per_project_folder_and_unit()
        {
            // A style added without a folder is standard; those under folder-1 are project styles.
            // The project query filters by folder and unit, so imperial Check_B drops out and only
            // Check_A3 remains.
            _server.Isometric.AddStyle("Final_ANSI-B", "imperial");
            _server.Isometric.AddStyle("Check_A3", "metric", "folder-1");
            _server.Isometric.AddStyle("Check_B", "imperial", "folder-1");

            var standard = await _client.GetIsoStyles();
            var project = await _client.GetIsoProjectStyle("folder-1", "metric", CancellationToken.None);

            Assert.Equal("Final_ANSI-B", standard.IsoStandardConfigs.Single().IsoStyleName);
            Assert.Equal(new[] { "Check_A3" }, project.IsoUserConfigs.Select(x => x.IsoStyleName));
            Assert.Equal(IsoUnits.metric, project.IsoUserConfigs.Single().Unit);
        }

        [Fact]
        public async Task A_cancelled_job_is_not_drawn()
        {
            var fileRef = LocalPcf("e.pcf");
            // Cancelling the Id before the upload makes the later job end as "cancelled" with no
            // drawings.
            await _client.CancelProcess(new[] { fileRef.Id });

            var response = await _client.ProcessPcfFiles(new[] { fileRef });

            var manifest = await WaitForManifest(response.PCFFileUrns.Single().Item2);
            Assert.Equal("cancelled", manifest.Status);
            Assert.Empty(manifest.SubUrns);
        }

        [Fact]
        public async Task Missing_input_and_unknown_manifests_are_told_apart()
        {
            // ThrowsAsync requires exactly Exception, not a derived type, for an empty file list;
            // a urn without a slash gives ArgumentException instead. A urn that was only allocated
            // reports "None".
            await Assert.ThrowsAsync<Exception>(() => _client.ProcessPcfFiles(new IsoFileRef[0]));
            await Assert.ThrowsAsync<ArgumentException>(() => _client.GetManifest("no-slash"));
            var allocation = await _client.GetIsoStorageAllocation(1);
            Assert.Equal("None", (await _client.GetManifest(allocation.StorageAllocation.Urn.Single())).Status);
        }

        [Fact]
        public void ParallelExecuter_retries_a_failed_entity_until_shouldRetry_refuses()
        {
            var attempts = new ConcurrentDictionary<string, int>();
            var exited = new ConcurrentBag<(string, int)>();

            // The action returns true on success: "ok" passes on attempt 1 (1 > 0), "flaky" on
            // attempt 2 (2 > 1), and "broken" would need 10. The retry count goes null → 1 → 2 →
            // 3, and retries continue while it is below 3. So "broken" fails attempts 1 to 3, is
            // refused at count 3, and reaches the exit callback as ("broken", 3). The zero delay
            // keeps the run quick.
            ParallelExecuter.Execute<string, int>(new[] { "ok", "flaky", "broken" }, 2,
                e => attempts.AddOrUpdate(e, 1, (_, n) => n + 1) > (e == "flaky" ? 1 : e == "broken" ? 9 : 0),
                (e, count) => Tuple.Create(e, (count ?? 0) + 1),
                (e, count) => count < 3,
                null,
                (e, count) => exited.Add((e, count)),
                (retries, current) => TimeSpan.Zero,
                CancellationToken.None);

            Assert.Equal(new[] { ("broken", 3) }, exited);
            Assert.Equal(new Dictionary<string, int> { ["ok"] = 1, ["flaky"] = 2, ["broken"] = 3 }, attempts.OrderBy(x => x.Key).ToDictionary(x => x.Key, x => x.Value));
        }
    }
}
