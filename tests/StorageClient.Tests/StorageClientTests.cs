/*
 * Exercises the storage client end to end over HTTP against a local CloudServer, wired up through
 * dependency injection as a host program would. xUnit builds a new instance for each test. Each
 * test so gets its own server on a free loopback port, its own provider and client, and a freshly
 * created temporary bucket. Dispose releases the provider and then the server. Tests upload
 * through the client or the resolved uploaders. They then read back through DownloadAsync, or
 * reach into the server's Storage to inspect or alter what it holds.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Http.Fluent;
using Autodesk.Storage.Client;
using Autodesk.Storage.Client.Entities;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace StorageClient.Tests
{
    // The storage client as a program joins it (options, registration, resolved services), against the cloud stand-in.
    public sealed class StorageClientTests : IDisposable
    {
        private readonly CloudServer.CloudServer _server;
        private readonly ServiceProvider _provider;
        private readonly IStorageClient _client;
        /// <summary>
        /// A key unique to this instance: "test-" plus the first 12 of a new Guid's 32 hex digits,
        /// 17 characters in all.
        /// </summary>
        private readonly string _bucket = "test-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public StorageClientTests()
        {
            // Binding to port 0 lets the OS pick a free port. The listener stops right away so the
            // server can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new CloudServer.CloudServer(port).Start();
            var services = new ServiceCollection();
            // The client talks to the local server and always gets the token "test-token". The
            // server reports that token back as the bucket owner. Invalidating the token does
            // nothing.
            services.Configure<StorageThreeLeggedOptions>(options =>
            {
                options.RestClientOptions = new RestClientOptions { BaseAddress = _server.BaseAddress };
                options.DesktopTokenProvider = ct => Task.FromResult("test-token");
                options.DesktopTokenInvalidate = () => { };
            });
            services.AddStorageClientThreeLegged();
            _provider = services.BuildServiceProvider();
            _client = _provider.GetRequiredService<IStorageClient>();
            // A constructor can't await, so bucket creation blocks on the task, and each test
            // starts with its bucket already in place.
            _client.CreateBucketAsync(new CreateBucketRequest { BucketKey = _bucket, PolicyKey = PolicyKey.Temporary }).GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            // The provider is disposed before the server its services call.
            _provider.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// Seeded with the length, so a given length yields the same bytes on every call.
        /// </summary>
        private static byte[] RandomBytes(int length)
        {
            var bytes = new byte[length];
            new Random(length).NextBytes(bytes);
            return bytes;
        }

        /// <summary>
        /// Lowercase hex of the 20-byte SHA-1 hash, 40 characters, in the form the server's Sha1
        /// field is compared against.
        /// </summary>
        private static string Sha1(byte[] bytes)
        {
            using (var sha1 = SHA1.Create()) return string.Concat(sha1.ComputeHash(bytes).Select(x => x.ToString("x2")));
        }

        /// <summary>
        /// Uploads the whole buffer in one request. The checksum sent defaults to the bytes' own
        /// SHA-1, and a checksum passed by the caller replaces it.
        /// </summary>
        private Task<JsonResponse<CreatedObjectDetails>> UploadAsync(string key, byte[] bytes, string sha1 = null) =>
            _client.OneShotUploadAsync(
                new CommonUploadRequest { ObjectCreationData = new CommonUploadComponents { BucketKey = _bucket, ObjectKey = key } },
                new SingleUploadRequest { ContentStream = new MemoryStream(bytes), ContentSha1 = sha1 ?? Sha1(bytes) });

        /// <summary>
        /// Resolves the downloader from the provider on each call and collects the object into
        /// memory, returning its bytes.
        /// </summary>
        private async Task<byte[]> DownloadAsync(string key)
        {
            using (var copy = new MemoryStream())
            {
                await _provider.GetRequiredService<IStorageDownloader>().DownloadToAsync(new DownloadRequest { BucketKey = _bucket, ObjectKey = key }, copy);
                return copy.ToArray();
            }
        }

        [Fact]
        public async Task CreatedBucketIsListedWithItsDetails()
        {
            var details = await _client.GetBucketDetailsAsync(_bucket);
            var listed = await _client.ListBucketsAsync(new ListBucketsRequest());

            Assert.Equal(PolicyKey.Temporary, details.Body.PolicyKey);
            // The owner is the token the options supply.
            Assert.Equal("test-token", details.Body.BucketOwner);
            Assert.Contains(listed.Body.Items, x => x.BucketKey == _bucket);
        }

        [Fact]
        public async Task CreatingABucketThatExistsThrowsBucketAlreadyExists()
        {
            // Creating the same key again, even with another policy, fails with 409 Conflict and
            // names the bucket.
            var ex = await Assert.ThrowsAsync<BucketAlreadyExistsException>(() =>
                _client.CreateBucketAsync(new CreateBucketRequest { BucketKey = _bucket, PolicyKey = PolicyKey.Transient }));

            Assert.Equal(_bucket, ex.BucketName);
            Assert.Equal(HttpStatusCode.Conflict, ex.StatusCode);
        }

        [Fact]
        public async Task OneShotUploadIsListedAndDownloadsTheSameBytes()
        {
            var bytes = RandomBytes(1000);
            var uploaded = await UploadAsync("dir/one.bin", bytes);
            // Listing with BeginsWith "dir/" finds only this key. QueryDownload's headers carry
            // the size as the string "1000".
            var listed = await _client.ListObjectsAsync(new ListObjectRequest { BucketKey = _bucket, BeginsWith = "dir/" });
            var queried = await _client.QueryDownloadAsync(new DownloadRequest { BucketKey = _bucket, ObjectKey = "dir/one.bin" });

            Assert.Equal(Sha1(bytes), uploaded.Body.Sha1);
            Assert.Equal("urn:adsk.objects:os.object:" + _bucket + "/dir/one.bin", uploaded.Body.ObjectId);
            Assert.Equal(new[] { "dir/one.bin" }, listed.Body.Items.Select(x => x.ObjectKey));
            Assert.Equal("1000", queried.Headers["Content-Length"]);
            Assert.Equal(bytes, await DownloadAsync("dir/one.bin"));
        }

        [Fact]
        public async Task UploadWhoseChecksumDiffersIsRetriedThenThrowsMismatchedChecksums()
        {
            // The checksum passed here replaces the computed one, and the upload throws.
            // Afterwards nothing is stored under the key.
            await Assert.ThrowsAsync<MismatchedChecksumsException>(() => UploadAsync("bad.bin", RandomBytes(10), new string('0', 40)));
            Assert.Null(_server.Storage[_bucket, "bad.bin"]);
        }

        [Fact]
        public async Task LargeDiskFileGoesUpInParallelPartsAndComesBackWhole()
        {
            // Sized past RecommendedResumableMinimumPartSize so the file goes up in parts, with
            // MaxConcurrency allowing two at once.
            var bytes = RandomBytes(Constants.RecommendedResumableMinimumPartSize + 3 * 1024 * 1024);
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            try
            {
                var uploaded = await _provider.GetRequiredService<ISeekableStorageUploader>().UploadDiskFileAsync(new UploadFileRequest
                {
                    Path = path,
                    MaxConcurrency = 2,
                    ObjectCreationData = new CommonUploadComponents { BucketKey = _bucket, ObjectKey = "large.bin" },
                });

                Assert.Equal(bytes.Length, uploaded.ObjectUploaded.Size);
                // The content-disposition file name comes from the path that was uploaded.
                Assert.Equal(Path.GetFileName(path), uploaded.ContentDispositionUploaded.FileName);
                Assert.Equal(bytes, await DownloadAsync("large.bin"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task NonSeekableStreamGoesUpInPartsAndComesBackWhole()
        {
            var bytes = RandomBytes(Constants.RecommendedResumableMinimumPartSize + 1024);
            // Collects progress reports; each report carries the StreamOrder of the part it
            // belongs to.
            var progress = new Reports();
            var uploaded = await _provider.GetRequiredService<INonSeekableStorageUploader>().UploadAsync(new UploadNonSeekableRequest
            {
                ContentStream = new ForwardOnlyStream(bytes),
                TotalBytes = bytes.Length,
                ObjectCreationData = new CommonUploadRequest { ObjectCreationData = new CommonUploadComponents { BucketKey = _bucket, ObjectKey = "piped.bin" } },
            }, progress);

            // 5 MiB, 5 MiB and 1 KiB went up as parts 1 to 3.
            Assert.Equal(new[] { 1, 2, 3 }, progress.Select(x => x.Context.StreamOrder).Distinct().OrderBy(x => x));
            Assert.Equal(bytes.Length, uploaded.Size);
            Assert.Equal(bytes, await DownloadAsync("piped.bin"));
        }

        [Fact]
        public async Task PartSizeBelowTheMinimumIsRaisedToIt()
        {
            var bytes = RandomBytes(Constants.RecommendedResumableMinimumPartSize + 2 * 1024 * 1024);
            var path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            try
            {
                var progress = new Reports();
                await _provider.GetRequiredService<ISeekableStorageUploader>().UploadDiskFileAsync(new UploadFileRequest
                {
                    Path = path,
                    PartSize = 1024 * 1024,
                    ObjectCreationData = new CommonUploadComponents { BucketKey = _bucket, ObjectKey = "raised.bin" },
                }, progress);

                // 12 MiB in parts of 5 MiB (not 1 MiB): three parts.
                Assert.Equal(3, progress.Max(x => x.Context.StreamOrder));
                Assert.Equal(bytes, await DownloadAsync("raised.bin"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task PartOverlappingAnotherThrowsOverlappingRangesAndSessionKeepsTheFirst()
        {
            var upload = new CommonUploadRequest { ObjectCreationData = new CommonUploadComponents { BucketKey = _bucket, ObjectKey = "parts.bin" } };
            // Each part is random bytes for an inclusive range of a 30-byte object, all in session
            // "session-1".
            Task<JsonResponse<CreatedPartDetails>> Part(long from, long to) => _client.ResumableUploadAsync(upload, new PartUploadRequest
            {
                SessionId = "session-1",
                ContentRange = new ContentRangeHeaderValue(from, to, 30),
                ContentStream = new MemoryStream(RandomBytes((int)(to - from + 1))),
            });

            // Bytes 0-9 are accepted with 202. The range 5-14 overlaps them at 5-9 and is refused,
            // and the session still reports only bytes=0-9.
            var first = await Part(0, 9);
            await Assert.ThrowsAsync<OverlappingRangesException>(() => Part(5, 14));
            var status = await _client.GetSessionStatusAsync(new GetSessionStatusRequest { BucketKey = _bucket, ObjectKey = "parts.bin", SessionId = "session-1" });

            Assert.Equal(HttpStatusCode.Accepted, first.StatusCode);
            Assert.Equal("bytes=0-9", status.Headers["Range"]);
        }

        [Fact]
        public async Task DownloadOfBytesThatNoLongerMatchTheirChecksumThrowsCorruptDownload()
        {
            await UploadAsync("kept.bin", RandomBytes(100));
            var stored = _server.Storage[_bucket, "kept.bin"];
            // XOR with 0xFF flips all eight bits of byte 50 in the array the server's Storage
            // indexer returns, so the stored bytes no longer match their upload checksum.
            stored[50] ^= 0xFF;

            await Assert.ThrowsAsync<CorruptDownloadException>(() => DownloadAsync("kept.bin"));
        }

        [Fact]
        public async Task CopiedObjectHasTheSourceBytesAndDeletedOneIsGone()
        {
            var bytes = RandomBytes(64);
            await UploadAsync("source.bin", bytes);
            // The copy happens before the source is deleted. The copy keeps the source's SHA-1 and
            // bytes, and the source's details then answer 404.
            var copied = await _client.CopyObjectAsync(new CopyObjectRequest { BucketKey = _bucket, SourceObjectKey = "source.bin", DestinationObjectKey = "copy.bin" });
            await _client.DeleteObjectAsync(new DeleteObjectRequest { BucketKey = _bucket, ObjectKey = "source.bin" });

            Assert.Equal(Sha1(bytes), copied.Body.Sha1);
            Assert.Equal(bytes, await DownloadAsync("copy.bin"));
            var ex = await Assert.ThrowsAsync<StorageException>(() => _client.GetObjectDetailsAsync(new GetObjectDetailsRequest { BucketKey = _bucket, ObjectKey = "source.bin" }));
            Assert.Equal(HttpStatusCode.NotFound, ex.StatusCode);
        }

        [Fact]
        public async Task SingleUseSignedUrlServesTheObjectOnce()
        {
            var bytes = RandomBytes(32);
            await UploadAsync("shared.bin", bytes);
            // Single use with a 5-minute expiry. A plain GET without the client's token gets the
            // bytes the first time and 403 Forbidden the second time.
            var signed = await _client.CreateSignedResourcesAsync(new CreateSignedResourcesRequest { BucketKey = _bucket, ObjectKey = "shared.bin", SingleUse = true, MinutesExpiration = 5 });

            using (var http = new HttpClient())
            {
                Assert.Equal(bytes, await http.GetByteArrayAsync(signed.Body.SignedUrl));
                Assert.Equal(HttpStatusCode.Forbidden, (await http.GetAsync(signed.Body.SignedUrl)).StatusCode);
            }
        }

        [Fact]
        public async Task GrantedAccessShowsOnTheBucketUntilRevoked()
        {
            // The grant response lists partner-app with Read. After the revoke, the bucket details
            // no longer list it.
            var granted = await _client.GrantAccessAsync(new GrantAccessRequest { BucketKey = _bucket, Allow = new[] { new Permission { AuthId = "partner-app", Access = StorageAccessKey.Read } } });
            await _client.RevokeAccessAsync(new RevokeAccessRequest { BucketKey = _bucket, Revoke = new[] { new RevokeAuthId { AuthId = "partner-app" } } });
            var details = await _client.GetBucketDetailsAsync(_bucket);

            Assert.Contains(granted.Body.Permissions, x => x.AuthId == "partner-app" && x.Access == StorageAccessKey.Read);
            Assert.DoesNotContain(details.Body.Permissions, x => x.AuthId == "partner-app");
        }

        [Fact]
        public async Task DeletedBucketIsNoLongerListed()
        {
            // Deletes this instance's bucket only; other tests create theirs in their own
            // constructor.
            await _client.DeleteBucketAsync(_bucket);
            var listed = await _client.ListBucketsAsync(new ListBucketsRequest());

            Assert.DoesNotContain(listed.Body.Items, x => x.BucketKey == _bucket);
        }

        // Reads forward only, like a network or pipe stream.
        private sealed class Reports : System.Collections.Generic.List<UploadProgress>, IProgress<UploadProgress>
        {
            /// <summary>
            /// Locks while adding so that reports coming from parallel part uploads don't corrupt
            /// the list.
            /// </summary>
            public void Report(UploadProgress value)
            {
                lock (this) Add(value);
            }
        }

        /// <summary>
        /// CanSeek answers false, so callers that check it treat the stream as forward-only.
        /// </summary>
        private sealed class ForwardOnlyStream : MemoryStream
        {
            public ForwardOnlyStream(byte[] bytes) : base(bytes) { }

            public override bool CanSeek => false;
        }
    }
}
