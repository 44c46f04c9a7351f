/*
 * Assembles the misc client as a program would and tests it against a local cloud server on a free
 * loopback port. The constructor wires logging into SpanCollector, adds unified logging, and
 * points both the storage and the misc three-legged options at the server with a fixed desktop
 * token. It then resolves the client and creates a transient bucket whose key is unique to the
 * test. The tests cover direct and signed uploads and downloads, object URNs, account paging, the
 * GDPR callback, and the error span a failed call logs. The server must be started before the
 * options read its address; Dispose releases the container, the server and the temp folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Autodesk.Http;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Plant.MiscClient;
using Autodesk.Storage.Client;
using Autodesk.Storage.Client.Entities;
using Autodesk.UnifiedLogging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MiscClient.Tests
{
    // The misc client as a program joins it (storage and misc options, three-legged registration, unified logging), against the cloud stand-in.
    public sealed class MiscClientTests : IDisposable
    {
        private readonly CloudServer.CloudServer _server;
        private readonly ServiceProvider _provider;
        private readonly IPlantMiscClient _client;
        /// <summary>
        /// 12 hex digits of a fresh GUID, so every test instance works in its own bucket.
        /// </summary>
        private readonly string _bucket = "misc-" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "misc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly SpanCollector _spans = new SpanCollector();

        public MiscClientTests()
        {
            // Port 0 lets the system pick a free port. The listener is read and then stopped so
            // the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new CloudServer.CloudServer(port).Start();
            Directory.CreateDirectory(_folder);
            var services = new ServiceCollection();
            services.AddLogging(logging => logging.AddProvider(_spans));
            services.AddUnifiedLogging();
            services.Configure<StorageThreeLeggedOptions>(options =>
            {
                options.RestClientOptions = new RestClientOptions { BaseAddress = _server.BaseAddress };
                // The token provider returns a constant, and invalidation does nothing.
                options.DesktopTokenProvider = ct => Task.FromResult("test-token");
                options.DesktopTokenInvalidate = () => { };
            });
            // The misc client's requests (its direct storage ones too) are signed with the user's token.
            services.Configure<PlantMiscThreeLeggedOptions>(options => options.RestClientOptions = new RestClientOptions
            {
                BaseAddress = _server.BaseAddress,
                Authorization = new AuthorizationOptions { CustomSigner = new Autodesk.Http.OAuth.Implementation.DesktopRequestSigner(ct => Task.FromResult("test-token"), null) },
            });
            services.AddPlantSingedOSSClientThreeLegged();
            _provider = services.BuildServiceProvider();
            _client = _provider.GetRequiredService<IPlantMiscClient>();
            // xUnit constructors cannot await, so the bucket is created synchronously before any
            // test runs.
            _provider.GetRequiredService<IStorageClient>().CreateBucketAsync(new CreateBucketRequest { BucketKey = _bucket, PolicyKey = PolicyKey.Transient }).GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            _provider.Dispose();
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        private string MakeFile(string name, int length)
        {
            var bytes = new byte[length];
            // Seeding with the length makes the content depend only on the size: the same length
            // always gives the same bytes.
            new Random(length).NextBytes(bytes);
            var path = Path.Combine(_folder, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        [Fact]
        public async Task DirectS3_upload_then_download_gives_the_same_bytes()
        {
            var file = MakeFile("model.bin", 70000);

            // Three uploads to one host: each PUT's response must be given back (two connections a host).
            await _client.OSSDirectS3UploadAsync(_bucket, "first.bin", file);
            await _client.OSSDirectS3UploadAsync(_bucket, "second.bin", file);
            // The third upload's JSON response reports the size and the part eTags.
            var uploaded = JObject.Parse(await _client.OSSDirectS3UploadAsync(_bucket, "model.bin", file));
            var copy = Path.Combine(_folder, "copy.bin");
            await _client.OSSDirectS3DownloadAsync(_bucket, "model.bin", copy);

            Assert.Equal(70000, (int)uploaded["size"]);
            // A single eTag means the 70000 bytes went up as one part.
            Assert.Single(uploaded["eTags"]);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(copy));
        }

        [Fact]
        public async Task DownloadFileAsync_takes_bucket_and_key_from_an_object_urn()
        {
            var file = MakeFile("notes.txt", 300);
            await _client.OSSDirectS3UploadAsync(_bucket, "notes.txt", file);

            var copy = Path.Combine(_folder, "notes-copy.txt");
            // The bucket and key come from the URN, the bucket before the slash and the key after
            // it, so the first argument is not used.
            await _client.DownloadFileAsync("ignored", $"urn:adsk.objects:os.object:{_bucket}/notes.txt", copy);

            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(copy));
        }

        [Fact]
        public async Task DownloadFileAsync_throws_when_no_download_url_is_given()
        {
            var copy = Path.Combine(_folder, "missing-copy.txt");

            // Nothing was uploaded as missing.txt, so the download lookup answers 404 and no local
            // file must be created.
            var missing = await Assert.ThrowsAsync<FluentRestException>(() => _client.DownloadFileAsync(_bucket, "missing.txt", copy));

            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            Assert.False(File.Exists(copy));
        }

        [Fact]
        public async Task DownloadFileAsync_throws_when_the_download_is_refused_and_writes_no_file()
        {
            // A storage whose lookup hands back a download URL that has expired (403).
            _server.Map("GET", "/expired/oss/v2/buckets/{bucketKey}/objects/{objectKey}/signeds3download",
                request => CloudServer.CloudResponse.Json(200, new { url = new Uri(_server.BaseAddress, "oss/v2/signeds3/download/expired").ToString() }));
            // A separate storage client based at "expired/", so its download lookups hit the route
            // mapped above. The trailing slash keeps the relative paths under that prefix.
            var storage = new StorageClient(Microsoft.Extensions.Logging.Abstractions.NullLogger<StorageClient>.Instance,
                new FluentRestClientFactory().Create(null, new RestClientOptions { BaseAddress = new Uri(_server.BaseAddress, "expired/") }));
            var copy = Path.Combine(_folder, "expired-copy.txt");

            // Only the storage client is supplied; the download path must work without the other
            // dependencies.
            var refused = await Assert.ThrowsAsync<FluentRestException>(() => new PlantMiscClient(null, storage, null, null).DownloadFileAsync(_bucket, "notes.txt", copy));

            Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
            Assert.False(File.Exists(copy));
        }

        [Fact]
        public async Task Signed_resource_is_written_then_read_through_its_url()
        {
            var file = MakeFile("signed.dat", 5000);
            // Asks for a signed URL valid for 10 minutes; it is used for both the upload and the
            // download.
            var signed = await _client.CreateSignedResourcesAsync(new CreateSignedResourcesRequest { BucketKey = _bucket, ObjectKey = "signed.dat", MinutesExpiration = 10 });

            var uploaded = await _client.UploadSignedResourcesAsync(signed.Body.SignedUrl.ToString(), file);
            var copy = Path.Combine(_folder, "signed-copy.dat");
            await _client.DownloadSignedResourceAsync(signed.Body.SignedUrl.ToString(), copy);

            // Size comes back as text, so it is compared as the string "5000".
            Assert.Equal(new[] { _bucket, "signed.dat", "5000" }, new[] { uploaded.BucketKey, uploaded.ObjectKey, uploaded.Size });
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(copy));
        }

        [Fact]
        public async Task GetBim360AccountsHQ_collects_every_page()
        {
            var ids = Enumerable.Range(1, 12).Select(i => "account-" + i).ToList();
            ids.ForEach(id => _server.Misc.AddAccount("user-7", "EMEA", id));
            // One account in another region must not appear in the EMEA result.
            _server.Misc.AddAccount("user-7", "US", "account-us");

            var accounts = await _client.GetBim360AccountsHQ("user-7", "EMEA");

            // The result must be exactly the 12 EMEA accounts in insertion order, with no account
            // lost or repeated across pages.
            Assert.Equal(ids, accounts.Body);
        }

        [Fact]
        public async Task CallGDPRCallbackAsync_posts_the_data_and_throws_what_the_service_refuses()
        {
            await _client.CallGDPRCallbackAsync(new Uri(_server.BaseAddress, "gdpr/v1/callback/42").ToString(), new { userId = "user-7", deleted = true });

            // The server records each callback under the path's last segment, 42, with the posted
            // JSON body.
            Assert.Equal("42", _server.Misc.Callbacks.Single().Key);
            Assert.Equal("user-7", (string)JObject.Parse(_server.Misc.Callbacks.Single().Value)["userId"]);
            // An unmapped path is answered with 404, which the client surfaces as a
            // FluentRestException.
            var refused = await Assert.ThrowsAsync<FluentRestException>(() => _client.CallGDPRCallbackAsync(new Uri(_server.BaseAddress, "gdpr/v2/unknown").ToString(), new { }));
            Assert.Equal(HttpStatusCode.NotFound, refused.StatusCode);
            // An empty URL is rejected with ArgumentNullException.
            await Assert.ThrowsAsync<ArgumentNullException>(() => _client.CallGDPRCallbackAsync("", new { }));
        }

        [Fact]
        public async Task A_missing_object_or_file_is_refused_and_the_failed_call_logged_as_an_error_span()
        {
            var missing = await Assert.ThrowsAsync<FluentRestException>(() => _client.OSSDirectS3DownloadAsync(_bucket, "missing.bin", Path.Combine(_folder, "x")));
            await Assert.ThrowsAsync<ArgumentNullException>(() => _client.UploadSignedResourcesAsync("http://127.0.0.1/x", Path.Combine(_folder, "none.txt")));

            Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
            // Single requires exactly one error span across both calls, and it belongs to the
            // failed download lookup.
            var span = _spans.Logged.Single(x => x.Level == LogLevel.Error);
            Assert.Equal("signeds3download", span.Span.LogData[LogDataFields.MethodName]);
            Assert.Contains("Object not found", (string)span.Span.LogData[LogDataFields.Message]);
        }

        // Keeps the spans the unified logging writes.
        private sealed class SpanCollector : ILoggerProvider, ILogger
        {
            /// <summary>
            /// A concurrent queue, because logging may happen on whichever thread finishes a
            /// request.
            /// </summary>
            public ConcurrentQueue<(LogLevel Level, Span Span)> Logged { get; } = new ConcurrentQueue<(LogLevel, Span)>();

            /// <summary>
            /// The same instance serves as the logger for every category, so all spans land in one
            /// queue.
            /// </summary>
            public ILogger CreateLogger(string categoryName) => this;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                // Keeps only entries whose state is a key/value list holding a Span, taking the
                // first such Span. All other log entries are ignored.
                if (state is IEnumerable<KeyValuePair<string, object>> values && values.Select(x => x.Value).OfType<Span>().FirstOrDefault() is Span span)
                    Logged.Enqueue((logLevel, span));
            }

            /// <summary>
            /// Every level is enabled, so error spans reach Log.
            /// </summary>
            public bool IsEnabled(LogLevel logLevel) => true;

            public IDisposable BeginScope<TState>(TState state) => null;

            /// <summary>
            /// Holds nothing to release; the queue lives as long as the test.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
