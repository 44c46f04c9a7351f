// Stands in for the plant cloud isometric service (routes under /plant-iso/v1, JSON:API documents): storage slots for
// PCF files in a bucket of its own (in the storage stand-in), styles, processing of uploaded PCF files into isometric
// drawings (here a text drawing listing the pipeline's components) with a derivative manifest per PCF
// ("<pcf object key>.json" beside it), progress messages on a realtime channel, downloads of results, cancelling.
// Every route needs an access token (401 without one).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public sealed class IsometricService
    {
        public const string Root = "/plant-iso/v1";
        public const string AcmNamespace = "plant-iso";
        private const string UrnPrefix = "urn:adsk.objects:os.object:";
        private readonly CloudServer _server;
        private readonly object _lock = new object();
        private readonly List<JObject> _standardStyles = new List<JObject>();
        private readonly List<(string Folder, JObject Style)> _projectStyles = new List<(string, JObject)>();
        private readonly HashSet<string> _cancelled = new HashSet<string>();
        private readonly string _subscribeKey = "sub-" + Guid.NewGuid().ToString("N");
        private readonly string _cipherKey = "cipher-" + Guid.NewGuid().ToString("N");
        private readonly string _channel = "iso-" + Guid.NewGuid().ToString("N");

        public IsometricService(CloudServer server)
        {
            _server = server;
            Bucket = "plant-iso-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            server.MapWithToken("GET", Root + "/storage/{count}/{ext}", AllocateStorage);
            server.MapWithToken("GET", Root + "/styles", Styles);
            server.MapWithToken("GET", Root + "/projectstyle/{folderUrn}/{unit}", ProjectStyles);
            server.MapWithToken("POST", Root + "/ProcessPCF", Process);
            server.MapWithToken("POST", Root + "/DownloadContent", DownloadContent);
            server.MapWithToken("POST", Root + "/cancel/jobs", CancelJobs);
            server.MapWithToken("POST", Root + "/cancel/{requestId}", CancelRequest);
            server.MapWithToken("GET", Root + "/subscribe", Subscribe);
            server.Keep("isometric", this, _lock);
        }

        // The bucket the service keeps PCF files, manifests and drawings in.
        public string Bucket { get; }

        // The service's own styles (nothing sends them): standard ones, and ones of a project's style folder.
        public void AddStyle(string name, string unit, string projectFolderUrn = null)
        {
            var style = new JObject { ["iso-style-name"] = name, ["iso-unit"] = unit };
            foreach (var file in new[] { "iso-atr", "iso-dwt", "isoconfig-xml", "boltsizemappings-xml", "isoskeyacadblockmap-xml", "isosymbolstyles-dwg", "plant3disosymbols-dwg", "propertytranslationmapping-xml" })
            {
                style["iso-style-file-" + file] = new JObject { ["FileName"] = file.Replace('-', '.'), ["Urn"] = UrnPrefix + Bucket + "/styles/" + name + "/" + file };
            }

            lock (_lock)
            {
                if (projectFolderUrn == null) _standardStyles.Add(style);
                else _projectStyles.Add((projectFolderUrn, style));
            }
        }

        // One storage URN per file ("urn:adsk.objects:os.object:<bucket>/<new key>.<ext>").
        private CloudResponse AllocateStorage(CloudRequest request)
        {
            if (!int.TryParse(request.Route["count"], out var count) || count < 1 || count > 100) return CloudResponse.Error(400, "count must be 1 to 100");
            _server.Storage.EnsureBucket(Bucket, AcmNamespace);
            var urns = Enumerable.Range(0, count).Select(_ => $"{UrnPrefix}{Bucket}/{Guid.NewGuid():N}.{request.Route["ext"]}");
            return Document("storage", Guid.NewGuid().ToString(), new JObject
            {
                ["iso-storage-allocation"] = new JObject
                {
                    ["iso-storage-acm-namespace"] = AcmNamespace,
                    ["iso-storage-urn"] = new JArray(urns),
                    ["iso-storage-oss-bucket"] = Bucket,
                },
            });
        }

        private CloudResponse Styles(CloudRequest request)
        {
            lock (_lock) return StyleDocument(_standardStyles, new JObject[0]);
        }

        private CloudResponse ProjectStyles(CloudRequest request)
        {
            lock (_lock)
            {
                var styles = _projectStyles.Where(x => x.Folder == request.Route["folderUrn"] && string.Equals((string)x.Style["iso-unit"], request.Route["unit"], StringComparison.OrdinalIgnoreCase)).Select(x => x.Style);
                return StyleDocument(new JObject[0], styles);
            }
        }

        // Starts a job per PCF file reference; each is drawn in the background.
        private CloudResponse Process(CloudRequest request)
        {
            var resource = FirstResource(request);
            var attributes = (JObject)resource?["attributes"];
            var refs = (attributes?["iso-pcf-file-urns"] as JArray)?.OfType<JObject>().ToList();
            if (refs == null || refs.Count == 0) return CloudResponse.Error(400, "No PCF file references");
            if (refs.Any(x => Locate((string)x["iso-pcf-ref-source-file-urn"]) == null)) return CloudResponse.Error(400, "A PCF file reference names no storage URN of this service");
            var requestId = (string)resource["id"];
            var notify = (bool?)attributes["iso-send-notifications"] ?? false;
            foreach (var fileRef in refs)
            {
                Task.Run(() => Draw(requestId, fileRef, notify));
            }

            return Document("pcf-response", requestId, new JObject
            {
                ["iso-pcf-response-urn-reqestid"] = new JArray(refs.Select(x => new JObject { ["Item1"] = x["Id"], ["Item2"] = x["iso-pcf-ref-source-file-urn"] })),
                ["iso-pcf-response-acm"] = AcmNamespace,
                ["iso-pcf-response-bucket"] = Bucket,
            });
        }

        private void Draw(string requestId, JObject fileRef, bool notify)
        {
            var id = (string)fileRef["Id"];
            var sourceUrn = (string)fileRef["iso-pcf-ref-source-file-urn"];
            var (bucket, key) = Locate(sourceUrn).Value;
            var drawingKey = key + ".iso.txt";
            bool cancelled;
            lock (_lock) cancelled = _cancelled.Contains(requestId) || _cancelled.Contains(id);
            var pcf = cancelled ? null : _server.Storage[bucket, key];
            var status = cancelled ? "cancelled" : pcf == null ? "failed" : "success";
            if (pcf != null) _server.Storage.Put(bucket, drawingKey, Encoding.UTF8.GetBytes(Drawing(key, Encoding.UTF8.GetString(pcf))));
            var derivativeUrn = UrnPrefix + bucket + "/" + drawingKey;
            var manifest = new JObject
            {
                ["urn"] = sourceUrn,
                ["type"] = "manifest",
                ["status"] = status,
                ["progress"] = "complete",
                ["success"] = status == "success" ? "100%" : "0%",
                ["derivatives"] = new JArray(new JObject
                {
                    ["name"] = key,
                    ["outputType"] = "isometric",
                    ["status"] = status,
                    ["progress"] = "complete",
                    ["children"] = status == "success" ? new JArray(new JObject { ["type"] = "resource", ["role"] = "isometric", ["urn"] = derivativeUrn, ["mime"] = "text/plain" }) : new JArray(),
                }),
            };
            _server.Storage.Put(bucket, key + ".json", Encoding.UTF8.GetBytes(manifest.ToString()));
            if (notify)
            {
                _server.Realtime.Publish(_subscribeKey, _channel, new JObject
                {
                    [id] = new JObject
                    {
                        ["Urn"] = sourceUrn,
                        ["Status"] = status == "success" ? "Complete" : status == "cancelled" ? "Canceled" : "Failed",
                        ["SubUrns"] = status == "success" ? new JArray(derivativeUrn) : new JArray(),
                        ["Id"] = id,
                        ["FileName"] = (string)fileRef["iso-line-number"] ?? key,
                    },
                });
            }

            _server.Save();
        }

        // The drawing in text: the PCF's pipeline reference and each component keyword (unindented line after the pipeline
        // reference, before the MATERIALS section) with its count.
        private static string Drawing(string key, string pcf)
        {
            var lines = pcf.Replace("\r", string.Empty).Split('\n');
            var pipeline = lines.FirstOrDefault(x => x.StartsWith("PIPELINE-REFERENCE"))?.Substring("PIPELINE-REFERENCE".Length).Trim();
            var components = lines.SkipWhile(x => !x.StartsWith("PIPELINE-REFERENCE")).Skip(1).TakeWhile(x => !x.StartsWith("MATERIALS"))
                .Where(x => x.Length > 0 && !char.IsWhiteSpace(x[0])).Select(x => x.Split(' ')[0])
                .GroupBy(x => x).Select(x => $"{x.Key} x{x.Count()}");
            return $"ISOMETRIC {key}\nPIPELINE {pipeline ?? "-"}\nCOMPONENTS {string.Join(", ", components)}\n";
        }

        private CloudResponse DownloadContent(CloudRequest request)
        {
            var urn = (string)FirstResource(request)?["attributes"]?["iso-download-urn"];
            var located = Locate(urn);
            var data = located == null ? null : _server.Storage[located.Value.Bucket, located.Value.Key];
            if (data == null) return CloudResponse.Error(404, "No content for " + urn);
            return new CloudResponse { Body = data, Headers = { ["Content-Type"] = "application/octet-stream" } };
        }

        private CloudResponse CancelRequest(CloudRequest request)
        {
            lock (_lock) _cancelled.Add(request.Route["requestId"]);
            return new CloudResponse { Status = 204 };
        }

        private CloudResponse CancelJobs(CloudRequest request)
        {
            var ids = (FirstResource(request)?["attributes"]?["items"] as JArray)?.Select(x => (string)x).ToList();
            if (ids == null) return CloudResponse.Error(400, "No job ids");
            lock (_lock) ids.ForEach(id => _cancelled.Add(id));
            return new CloudResponse { Status = 204 };
        }

        // The realtime channel's subscribe key, cipher key and channel name.
        private CloudResponse Subscribe(CloudRequest request)
        {
            _server.Realtime.RegisterKey(_subscribeKey);
            return Document("subscription", Guid.NewGuid().ToString(), new JObject { ["details"] = new JArray(_subscribeKey, _cipherKey, _channel) });
        }

        private (string Bucket, string Key)? Locate(string urn)
        {
            if (urn == null || !urn.StartsWith(UrnPrefix + Bucket + "/")) return null;
            return (Bucket, urn.Substring(UrnPrefix.Length + Bucket.Length + 1));
        }

        private static JObject FirstResource(CloudRequest request)
        {
            var data = request.Json<JObject>()?["data"];
            return (data as JArray)?.FirstOrDefault() as JObject ?? data as JObject;
        }

        private static CloudResponse StyleDocument(IEnumerable<JObject> standard, IEnumerable<JObject> user) =>
            Document("styles", Guid.NewGuid().ToString(), new JObject { ["iso-standard-styles"] = new JArray(standard), ["iso-user-styles"] = new JArray(user) });

        private static CloudResponse Document(string type, string id, JObject attributes)
        {
            var response = CloudResponse.Json(200, new JObject { ["data"] = new JArray(new JObject { ["type"] = type, ["id"] = id, ["attributes"] = attributes }) });
            response.Headers["Content-Type"] = "application/vnd.api+json";
            return response;
        }
    }
}
