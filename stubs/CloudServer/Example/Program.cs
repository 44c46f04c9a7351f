// The README's example: starts the cloud stand-in on 127.0.0.1 and runs the storage client's jobs against it:
// create a bucket, upload two objects, list them, download each and compare, delete.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Storage.Client;
using Autodesk.Storage.Client.Entities;
using Microsoft.Extensions.DependencyInjection;

namespace StorageExample
{
    public static class Program
    {
        // StorageExample.exe [port] [folder holding the files to upload; two are made when none is given]
        public static async Task<int> Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5050;
            var folder = args.Length > 1 ? args[1] : MakeFiles();
            using var server = new CloudServer.CloudServer(port).Start();
            Console.WriteLine($"cloud stand-in on {server.BaseAddress}");

            var services = new ServiceCollection();
            services.Configure<StorageThreeLeggedOptions>(options =>
            {
                options.RestClientOptions = new RestClientOptions { BaseAddress = server.BaseAddress };
                options.DesktopTokenProvider = ct => Task.FromResult("example-user-token");
                options.DesktopTokenInvalidate = () => { };
            });
            services.AddStorageClientThreeLegged();
            using var provider = services.BuildServiceProvider();
            var client = provider.GetRequiredService<IStorageClient>();

            var bucket = "example-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var created = await client.CreateBucketAsync(new CreateBucketRequest { BucketKey = bucket, PolicyKey = PolicyKey.Transient });
            Console.WriteLine($"created bucket {created.Body.BucketKey} ({created.Body.PolicyKey}), status {(int)created.StatusCode}");

            var files = Directory.GetFiles(folder).OrderBy(x => x).Take(2).ToList();
            var uploader = provider.GetRequiredService<ISeekableStorageUploader>();
            foreach (var file in files)
            {
                var uploaded = await uploader.UploadDiskFileAsync(new UploadFileRequest
                {
                    Path = file,
                    ObjectCreationData = new CommonUploadComponents { BucketKey = bucket, ObjectKey = Path.GetFileName(file) },
                });
                Console.WriteLine($"uploaded {uploaded.ObjectUploaded.ObjectKey}: {uploaded.ObjectUploaded.Size} bytes, {uploaded.ObjectUploaded.ContentType}");
            }

            var listed = await client.ListObjectsAsync(new ListObjectRequest { BucketKey = bucket });
            Console.WriteLine("listed: " + string.Join(", ", listed.Body.Items.Select(x => $"{x.ObjectKey} ({x.Size} bytes, sha1 {x.Sha1})")));

            var downloader = provider.GetRequiredService<IStorageDownloader>();
            var allSame = true;
            foreach (var file in files)
            {
                using var copy = new MemoryStream();
                var downloaded = await downloader.DownloadToAsync(new DownloadRequest { BucketKey = bucket, ObjectKey = Path.GetFileName(file) }, copy);
                var same = copy.ToArray().SequenceEqual(File.ReadAllBytes(file));
                allSame &= same;
                Console.WriteLine($"downloaded {downloaded.Object.ObjectKey}: {copy.Length} bytes, sha1 {downloaded.DownloadedSha1}, same as the file: {same}");
            }

            foreach (var file in files)
            {
                await client.DeleteObjectAsync(new DeleteObjectRequest { BucketKey = bucket, ObjectKey = Path.GetFileName(file) });
            }

            await client.DeleteBucketAsync(bucket);
            var left = await client.ListBucketsAsync(new ListBucketsRequest());
            Console.WriteLine($"deleted; buckets left: {left.Body.Items.Count()}");
            return allSame ? 0 : 1;
        }

        // A small text file and one of 12 MiB, which goes up in parts.
        private static string MakeFiles()
        {
            var folder = Path.Combine(Path.GetTempPath(), "storage-example-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a-notes.txt"), "Pump P-101 suction line, spec CS150.\n");
            var random = new Random(7);
            var large = new byte[12 * 1024 * 1024];
            random.NextBytes(large);
            File.WriteAllBytes(Path.Combine(folder, "b-model.bin"), large);
            return folder;
        }
    }
}
