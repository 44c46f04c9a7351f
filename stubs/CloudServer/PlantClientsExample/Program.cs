// The README's example: starts the cloud stand-in on 127.0.0.1 and runs the jobs of the notification client (008),
// the misc client (052) and the isometric client (004) against it, printing what comes back.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Common.Entities.Iso;
using Autodesk.Plant.Isometric.Client;
using Autodesk.Plant.MiscClient;
using Autodesk.Plant.Notification.Client;
using Autodesk.Storage.Client;
using Autodesk.Storage.Client.Entities;
using Microsoft.Extensions.DependencyInjection;

namespace PlantClientsExample
{
    public static class Program
    {
        // The signed-in user's token on the requests of the clients that take it from their options (storage needs one).
        private static AuthorizationOptions UserToken => new AuthorizationOptions { CustomSigner = new Autodesk.Http.OAuth.Implementation.DesktopRequestSigner(ct => Task.FromResult("example-user-token"), null) };

        // PlantClientsExample.exe [port] [notification|misc|isometric ...] (all three when none is named)
        public static async Task<int> Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5060;
            var jobs = args.Length > 1 ? args.Skip(1).ToArray() : new[] { "notification", "misc", "isometric" };
            var folder = Path.Combine(Path.GetTempPath(), "plant-clients-example-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using var server = new CloudServer.CloudServer(port).Start();
            Console.WriteLine($"cloud stand-in on {server.BaseAddress}");
            if (jobs.Contains("notification")) await Notification(server);
            if (jobs.Contains("misc")) await Misc(server, folder);
            if (jobs.Contains("isometric")) await Isometric(server, folder);
            return 0;
        }

        private static async Task Notification(CloudServer.CloudServer server)
        {
            var services = new ServiceCollection();
            services.Configure<PlantNotificationThreeLoggedOptions>(options =>
            {
                options.RestClientOptions = new RestClientOptions { BaseAddress = new Uri(server.BaseAddress, "plant-notification/v1/") };
                options.DesktopTokenProvider = ct => Task.FromResult("example-user-token");
                options.DesktopTokenInvalidate = () => { };
            });
            services.AddPlantNotificationClientThreeLegged();
            using var provider = services.BuildServiceProvider();
            var client = provider.GetRequiredService<IPlantNotificationClient>();

            var job = PlantNotificationJob.NewJob(PlantNotificationJobType.Projects.CreatePlantProject, "example-channel");
            Console.WriteLine($"notification: AddJob {job.Id} -> {await client.AddJob(job)}");
            var read = await client.GetJob(job.Id);
            Console.WriteLine($"notification: GetJob -> {read} ({read.Type})");
            Console.WriteLine($"notification: UpdateJob (completed) -> {await client.UpdateJob(job.Id, job.JobCompleted("project made"))}, now {await client.GetJob(job.Id)}");
            Console.WriteLine($"notification: RemoveJob -> {await client.RemoveJob(job.Id)}, GetJob then -> {(await client.GetJob(job.Id)).Status}");
        }

        private static async Task Misc(CloudServer.CloudServer server, string folder)
        {
            var services = new ServiceCollection();
            services.Configure<StorageThreeLeggedOptions>(options =>
            {
                options.RestClientOptions = new RestClientOptions { BaseAddress = server.BaseAddress };
                options.DesktopTokenProvider = ct => Task.FromResult("example-user-token");
                options.DesktopTokenInvalidate = () => { };
            });
            // The misc client's requests (its direct storage ones too) are signed with the user's token.
            services.Configure<PlantMiscThreeLeggedOptions>(options => options.RestClientOptions = new RestClientOptions { BaseAddress = server.BaseAddress, Authorization = UserToken });
            services.AddPlantSingedOSSClientThreeLegged();
            using var provider = services.BuildServiceProvider();
            var client = provider.GetRequiredService<IPlantMiscClient>();
            var bucket = "example-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            await provider.GetRequiredService<IStorageClient>().CreateBucketAsync(new CreateBucketRequest { BucketKey = bucket, PolicyKey = PolicyKey.Transient });

            var file = Path.Combine(folder, "drawing-list.csv");
            File.WriteAllText(file, string.Join("\n", Enumerable.Range(1, 500).Select(i => $"P-{i:000},PID-{i % 7},rev {i % 3}")));
            var upload = await client.OSSDirectS3UploadAsync(bucket, "drawing-list.csv", file);
            Console.WriteLine($"misc: direct S3 upload of {new FileInfo(file).Length} bytes -> {upload}");
            var copy = Path.Combine(folder, "drawing-list-copy.csv");
            await client.OSSDirectS3DownloadAsync(bucket, "drawing-list.csv", copy);
            Console.WriteLine($"misc: direct S3 download -> {new FileInfo(copy).Length} bytes, same as the file: {File.ReadAllBytes(copy).SequenceEqual(File.ReadAllBytes(file))}");
            var viaUrn = Path.Combine(folder, "drawing-list-urn.csv");
            await client.DownloadFileAsync(null, $"urn:adsk.objects:os.object:{bucket}/drawing-list.csv", viaUrn);
            Console.WriteLine($"misc: DownloadFileAsync by object URN -> same as the file: {File.ReadAllBytes(viaUrn).SequenceEqual(File.ReadAllBytes(file))}");

            var signed = await client.CreateSignedResourcesAsync(new CreateSignedResourcesRequest { BucketKey = bucket, ObjectKey = "notes.txt", MinutesExpiration = 5 });
            var notes = Path.Combine(folder, "notes.txt");
            File.WriteAllText(notes, "Checked by J. Doe.");
            var written = await client.UploadSignedResourcesAsync(signed.Body.SignedUrl.ToString(), notes);
            var notesCopy = Path.Combine(folder, "notes-copy.txt");
            await client.DownloadSignedResourceAsync(signed.Body.SignedUrl.ToString(), notesCopy);
            Console.WriteLine($"misc: signed resource written ({written.ObjectKey}, {written.Size} bytes) and read back: \"{File.ReadAllText(notesCopy)}\"");

            for (var i = 1; i <= 12; i++) server.Misc.AddAccount("user-1", "US", $"account-{i:00}");
            var accounts = await client.GetBim360AccountsHQ("user-1");
            Console.WriteLine($"misc: accounts of user-1 (two pages) -> {accounts.Body.Count()}: {string.Join(", ", accounts.Body)}");
            await client.CallGDPRCallbackAsync(new Uri(server.BaseAddress, "gdpr/v1/callback/req-1").ToString(), new { userId = "user-1", status = "deleted" });
            Console.WriteLine($"misc: GDPR callback received by the service -> {server.Misc.Callbacks.Single().Key}: {server.Misc.Callbacks.Single().Value}");
        }

        private static async Task Isometric(CloudServer.CloudServer server, string folder)
        {
            server.Isometric.AddStyle("Final_ANSI-B", "imperial");
            var services = new ServiceCollection();
            var configuration = new IsometricConfiguration { IsometricRestOptions = new RestClientOptions { BaseAddress = new Uri(server.BaseAddress, "plant-iso/v1/"), Authorization = UserToken } };
            services.AddPlantIsometricClient(configuration, new RestClientOptions { BaseAddress = server.BaseAddress, Authorization = UserToken }, new RestClientOptions { BaseAddress = server.BaseAddress, Authorization = UserToken });
            using var provider = services.BuildServiceProvider();
            var client = provider.GetRequiredService<IPlantIsometricClient>();

            Console.WriteLine("isometric: styles -> " + string.Join(", ", (await client.GetIsoStyles()).IsoStandardConfigs.Select(x => $"{x.IsoStyleName} ({x.Unit})")));
            var progress = new BlockingCollection<IsoProgressMessage>();
            Console.WriteLine($"isometric: subscribed to progress -> {await client.SetupNotificationHandler(progress.Add)}");
            client.PreIsoProcessEvent += (status, count) => Console.WriteLine($"isometric: step {status} {count}");
            var refs = new[] { "P-101", "P-102" }.Select(line =>
            {
                var path = Path.Combine(folder, line + ".pcf");
                File.WriteAllText(path, $"ISOGEN-FILES ISOGEN.FLS\nUNITS-BORE MM\nPIPELINE-REFERENCE {line}\nPIPE\n    END-POINT 0 0 0 100\nELBOW\n    ANGLE 9000\nPIPE\n    END-POINT 0 0 0 100\nFLANGE\n    END-POINT 0 0 0 100\nREDUCER-CONCENTRIC\n    END-POINT 0 0 0 100\n");
                return new IsoFileRef { LocalSourceFile = path, LineNumber = line };
            }).ToArray();
            var response = await client.ProcessPcfFiles(refs, sendNotifications: true);
            Console.WriteLine($"isometric: ProcessPcfFiles -> {response.PCFFileUrns.Count()} jobs in bucket {response.Bucket}");
            for (var i = 0; i < refs.Length && progress.TryTake(out var message, TimeSpan.FromSeconds(10)); i++)
            {
                Console.WriteLine($"isometric: progress {message.FileName}: {message.Status}, {message.SubUrns.Count} drawing(s)");
            }

            foreach (var manifest in await client.GetManifests(response.PCFFileUrns.Select(x => x.Item2).ToArray()))
            {
                var downloaded = await client.DownloadPcfResultsFile(manifest.SubUrns.Single(), Path.Combine(folder, "isos"), overWriteIfExists: true);
                Console.WriteLine($"isometric: manifest {manifest.Status}/{manifest.Progress}; downloaded {Path.GetFileName(downloaded.Path)}: {File.ReadAllText(downloaded.Path).Replace("\n", " | ")}");
            }
        }
    }
}
