// Stands in for the plant project-collaboration service: its project API (routes under /p360/api: projects, check-in and
// check-out of project items, item dependencies, storage ids and upload URLs, audits, auto-numbers, reserved tags) and
// its OData API (routes under /p360data: Projects('id') with their DataSets, Tables, Rows, Documents and P&ID data sets),
// all kept with the server's state. Each project is one JSON tree: its navigation collections (DataSets, Documents ...) hold the
// entities below it; what the project API is sent is written into that tree and the OData API answers from it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public sealed class P360Service
    {
        private const string Api = "/p360/api";
        private const string StorageBucket = "p360-storage";
        private static readonly string[] Navigations =
            { "DataSets", "Tables", "Rows", "Documents", "PnIdDataSets", "LineGroups", "Lines", "StartParts", "InlineParts", "EndParts", "LineGroupPartIds" };
        private static readonly Regex KeySegment = new Regex(@"^(\w+)\('(.*)'\)$");
        private static readonly Regex Comparison = new Regex(@"^\s*([\w/]+)\s+eq\s+'(.*)'\s*$");
        private static readonly Regex StartsWith = new Regex(@"^\s*startswith\(\s*([\w/]+)\s*,\s*'(.*)'\s*\)\s*$");

        private readonly object _lock = new object();
        private readonly CloudServer _server;
        private readonly List<JObject> _projects = new List<JObject>();
        private readonly Dictionary<string, List<JObject>> _dbEntries = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<JObject> _dependencies = new List<JObject>();
        private readonly Dictionary<string, JObject> _jobs = new Dictionary<string, JObject>();
        private readonly Dictionary<string, int> _autogen = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, HashSet<string>> _tags = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        // The revision of each part's data set each client last got ("<project>/<part>/<client>").
        private readonly Dictionary<string, DateTimeOffset> _taken = new Dictionary<string, DateTimeOffset>(StringComparer.OrdinalIgnoreCase);

        public P360Service(CloudServer server)
        {
            _server = server;
            // Every request needs an access token.
            void Map(string method, string template, Func<CloudRequest, CloudResponse> handler) =>
                server.Map(method, template, request => User(request) == null ? Plant(401, "Unauthorized", "No access token") : handler(request));
            Map("GET", Api + "/ProjectDbItemsInfo/{projectId}", ProjectDbItems);
            Map("POST", Api + "/ProjectData", UploadProject);
            Map("GET", Api + "/ProjectData/{projectId}", ProjectData);
            Map("DELETE", Api + "/ProjectData/{projectId}", DeleteProject);
            Map("POST", Api + "/CheckInProject", request => CheckIn(request, false));
            Map("POST", Api + "/CheckInProjectItems", request => CheckIn(request, true));
            Map("POST", Api + "/CheckOutProject/{projectId}", request => CheckOut(request, false));
            Map("POST", Api + "/CheckOutProjectItems/{projectId}", request => CheckOut(request, true));
            Map("GET", Api + "/ProjectItemDependency/{itemId}", SelectDependency);
            Map("POST", Api + "/ProjectItemDependency/{itemId}", AddDependency);
            Map("DELETE", Api + "/ProjectItemDependency/{itemId}", DeleteDependency);
            Map("GET", Api + "/Storage", StorageIds);
            Map("GET", Api + "/Storage/bucket/{bucket}/object/{objectKey}", DownloadUrl);
            Map("GET", Api + "/Storage/upload", request => UploadUrl(request, null));
            Map("GET", Api + "/Storage/upload/{uploadKey}/bucket/{bucket}/object/{objectKey}", request => UploadUrl(request, request.Route["uploadKey"]));
            Map("POST", Api + "/Projects/{projectId}/Audit/{fix}/{upload}", request => Audit(request, null));
            Map("POST", Api + "/Projects/{projectId}/ProjectPart/{part}/Audit/{fix}", request => Audit(request, request.Route["part"]));
            const string Part = Api + "/projects/{projectId}/projectpart/{part}";
            Map("GET", Part + "/autogenValue", request => Autogen(request, false));
            Map("POST", Part + "/nextAutogenValue", request => Autogen(request, true));
            Map("GET", Part + "/tag", request => Tag(request, "check"));
            Map("POST", Part + "/tag", request => Tag(request, "reserve"));
            Map("PUT", Part + "/tag", request => Tag(request, "update"));
            Map("DELETE", Part + "/tag", request => Tag(request, "delete"));
            // OData paths are Name('key') segments and collection names, one to eight deep.
            for (var depth = 1; depth <= 8; depth++)
            {
                Map("GET", "/p360data/" + string.Join("/", Enumerable.Range(1, depth).Select(i => "{s" + i + "}")), OData);
            }

            server.Keep("p360", this, _lock);
        }

        // OData pages hold this many entities; a longer collection gets an @odata.nextLink.
        public int PageSize { get; set; } = 100;

        // Adds an entity to a collection of the OData tree, e.g. Add("Projects('id')/DataSets('PnId')/Tables", new { Id = "Pipes" }).
        public void Add(string collectionPath, object entity)
        {
            lock (_lock)
            {
                var segments = collectionPath.Trim('/').Split('/');
                var owner = segments.Length == 1 ? null : Navigate(segments.Take(segments.Length - 1).ToArray()) as JObject
                    ?? throw new KeyNotFoundException(collectionPath);
                Collection(owner, segments.Last()).Add(JObject.FromObject(entity));
            }
        }

        private static CloudResponse Plant(int status, string internalError, string message) =>
            CloudResponse.Json(status, new { Message = message, MajorError = ((System.Net.HttpStatusCode)status).ToString(), InternalError = internalError });

        private static string User(CloudRequest request) => request.User;

        private JArray Collection(JObject owner, string name)
        {
            if (owner == null)
            {
                if (name != "Projects") throw new KeyNotFoundException(name);
                return new JArray(_projects);
            }

            if (!(owner[name] is JArray collection)) owner[name] = collection = new JArray();
            return collection;
        }

        // Walks Projects('id')/DataSets('id')/...; the last segment may name a collection. Null when nothing is there.
        private JToken Navigate(string[] segments)
        {
            JObject current = null;
            for (var i = 0; i < segments.Length; i++)
            {
                var keyed = KeySegment.Match(segments[i]);
                var name = keyed.Success ? keyed.Groups[1].Value : segments[i];
                if (current == null && name != "Projects") return null;
                if (current != null && !Navigations.Contains(name)) return null;
                if (!keyed.Success)
                {
                    return i == segments.Length - 1 ? (current == null ? new JArray(_projects) : Collection(current, name)) : null;
                }

                var key = keyed.Groups[2].Value.Replace("''", "'");
                current = (current == null ? _projects : Collection(current, name).OfType<JObject>())
                    .FirstOrDefault(entity => string.Equals((string)entity["Id"], key, StringComparison.OrdinalIgnoreCase));
                if (current == null) return null;
            }

            return current;
        }

        // An entity as answered: without the collections below it.
        private static JObject Plain(JObject entity)
        {
            var copy = (JObject)entity.DeepClone();
            foreach (var name in Navigations) copy.Remove(name);
            return copy;
        }

        private CloudResponse OData(CloudRequest request)
        {
            var segments = Enumerable.Range(1, request.Route.Count).Select(i => request.Route["s" + i]).ToArray();
            lock (_lock)
            {
                var found = Navigate(segments);
                if (found == null) return Plant(404, "ResourceNotFound", "Nothing at " + string.Join("/", segments));
                if (found is JObject entity)
                {
                    var bimProjType = request.Query["bimProjType"];
                    if (bimProjType != null && !string.Equals((string)entity["BimProjectType"], bimProjType, StringComparison.OrdinalIgnoreCase))
                        return Plant(404, "ProjectNotExists", "No " + bimProjType + " project " + entity["Id"]);
                    return CloudResponse.Json(200, Plain(entity));
                }

                // Only $filter and $skiptoken are read here. Other query options the OData
                // standard defines, such as $top, $select, $orderby and $count, are ignored, so
                // they neither trim nor reorder the page.
                var filter = request.Query["$filter"];
                var matching = found.OfType<JObject>().Where(item => string.IsNullOrWhiteSpace(filter) || Matches(item, filter)).ToList();
                int.TryParse(request.Query["$skiptoken"], out var skip);
                var page = matching.Skip(skip).Take(PageSize).Select(Plain).ToList();
                var answer = new JObject { ["value"] = new JArray(page) };
                if (skip + PageSize < matching.Count)
                {
                    var query = request.Query.AllKeys.Where(name => name != "$skiptoken")
                        .Select(name => name + "=" + Uri.EscapeDataString(request.Query[name])).ToList();
                    query.Add("$skiptoken=" + (skip + PageSize));
                    answer["@odata.nextLink"] = new Uri(request.BaseAddress, "p360data/" + string.Join("/", segments.Select(Uri.EscapeDataString))) + "?" + string.Join("&", query);
                }

                return CloudResponse.Json(200, answer);
            }
        }

        // $filter: "a eq 'x'" and "startswith(a,'x')" terms (a property path like A360_Link/Link), joined by "and", then by "or".
        private static bool Matches(JObject entity, string filter) =>
            Regex.Split(filter, @"\s+or\s+").Any(alternative => Regex.Split(alternative, @"\s+and\s+").All(term =>
            {
                var equal = Comparison.Match(term);
                var prefix = StartsWith.Match(term);
                // Only "eq" and "startswith" terms are understood, split on "or" and then "and"
                // with no grouping. Any other term the OData standard defines, such as ne, gt,
                // contains or a parenthesised group, throws here instead of being applied.
                var match = equal.Success ? equal : prefix.Success ? prefix : throw new ArgumentException("Unsupported $filter term: " + term);
                var value = (string)entity.SelectToken(match.Groups[1].Value.Replace('/', '.'));
                var wanted = match.Groups[2].Value.Replace("''", "'");
                return value != null && (equal.Success ? value == wanted : value.StartsWith(wanted, StringComparison.Ordinal));
            }));

        private JObject FindProject(string projectId) =>
            _projects.FirstOrDefault(project => string.Equals((string)project["Id"], projectId, StringComparison.OrdinalIgnoreCase));

        private JObject NewJob(object data)
        {
            var job = new JObject { ["Id"] = Guid.NewGuid().ToString(), ["Status"] = "complete", ["Data"] = JsonConvert.SerializeObject(data) };
            _jobs[(string)job["Id"]] = job;
            return job;
        }

        // A finished job is also published by the notification stand-in on the channel the client names (its ChannelName header).
        private void Announce(CloudRequest request, JObject job, string type)
        {
            var channel = request.Headers["ChannelName"];
            if (string.IsNullOrEmpty(channel)) return;
            _server.Notification.Publish(new JObject
            {
                ["notification-job-id"] = job["Id"], ["notification-status"] = "COMPLETED", ["notification-type"] = type,
                ["notification-data"] = job["Data"], ["ChannelName"] = channel,
            });
        }

        private CloudResponse ProjectDbItems(CloudRequest request)
        {
            lock (_lock)
            {
                if (FindProject(request.Route["projectId"]) == null) return Plant(404, "ProjectNotExists", "No project " + request.Route["projectId"]);
                var part = request.Query["part"];
                var folderId = request.Query["folderId"];
                _dbEntries.TryGetValue(request.Route["projectId"], out var entries);
                return CloudResponse.Json(200, (entries ?? new List<JObject>())
                    .Where(entry => part == null || string.Equals((string)entry["PartName"], part, StringComparison.OrdinalIgnoreCase))
                    .Where(entry => folderId == null || string.Equals((string)entry["PnPParentGuid"], folderId, StringComparison.OrdinalIgnoreCase)));
            }
        }

        // The project and a data set per part its entries name; the job's data is the new project's id. The projects
        // service knows it from then on as "plant.<id>" in its host project (A360_Link), its files in the folder it names
        // and in its bucket (Bucket).
        private CloudResponse UploadProject(CloudRequest request)
        {
            var body = request.Json<JObject>();
            var info = body["ProjectInfo"] as JObject;
            lock (_lock)
            {
                var link = (string)info.SelectToken("A360_Link.Link");
                if (_projects.Any(project => (string)project.SelectToken("A360_Link.Link") == link && (string)project["Name"] == (string)info["Name"]))
                    return Plant(409, "ProjectAlreadyExists", "Project " + info["Name"] + " already exists in " + link);
                var project = (JObject)info.DeepClone();
                project["Id"] = Guid.NewGuid().ToString();
                var entries = ((body["Items"] as JArray) ?? new JArray()).OfType<JObject>().ToList();
                _dbEntries[(string)project["Id"]] = entries;
                project["DataSets"] = new JArray(entries.Select(entry => (string)entry["PartName"]).Where(part => part != null).Distinct(StringComparer.OrdinalIgnoreCase)
                    .Select(part => new JObject { ["Id"] = part, ["Name"] = part, ["ModifiedAt"] = DateTimeOffset.UtcNow }));
                project["Documents"] = new JArray();
                // The bucket the project's files are stored in and its folder: the projects service's, for a project shared into a folder.
                var shared = (string)info["ProjectFolderUrn"] == null ? null
                    : _server.PlantProjects.AddSharedProject((string)project["Id"], link, (string)info["Name"], (string)info["ProjectFolderUrn"]);
                project["Bucket"] = (string)shared?["BucketKey"] ?? StorageBucket;
                if (shared != null) project["ProjectFolderUrn"] = shared["ProjectFolderUrn"];
                _projects.Add(project);
                return CloudResponse.Json(200, NewJob(new { ProjectId = project["Id"] }));
            }
        }

        private CloudResponse ProjectData(CloudRequest request)
        {
            lock (_lock)
            {
                var project = FindProject(request.Route["projectId"]);
                if (project == null) return Plant(404, "ProjectNotExists", "No project " + request.Route["projectId"]);
                return CloudResponse.Json(200, new
                {
                    Project = Plain(project),
                    DataSets = Collection(project, "DataSets").OfType<JObject>().Select(Plain),
                    Items = Collection(project, "Documents").OfType<JObject>().Select(ItemInfo),
                });
            }
        }

        private CloudResponse DeleteProject(CloudRequest request)
        {
            lock (_lock)
            {
                var project = FindProject(request.Route["projectId"]);
                if (project == null) return Plant(404, "ProjectNotExists", "No project " + request.Route["projectId"]);
                _projects.Remove(project);
                _dbEntries.Remove(request.Route["projectId"]);
                return CloudResponse.Json(200, Plain(project));
            }
        }

        private static JObject ItemInfo(JObject document)
        {
            var revisions = ((JArray)document["Revisions"]).OfType<JObject>().ToList();
            var first = revisions.FirstOrDefault();
            var last = revisions.LastOrDefault();
            return new JObject
            {
                ["Id"] = document["Id"], ["ProjectId"] = document["ProjectId"], ["A360Link"] = document["A360Link"],
                ["A360Id"] = document["StorageUrn"], ["VersionId"] = document["VersionUrn"], ["Type"] = document["Type"],
                ["Name"] = document["Name"], ["Length"] = document["Length"], ["Sequence"] = document["Sequence"], ["Deleted"] = document["Deleted"],
                ["Creator"] = first?.SelectToken("User.Name"), ["CreatedAt"] = first?["DateModified"],
                ["ModifiedBy"] = last?.SelectToken("User.Name"), ["ModifiedAt"] = last?["DateModified"],
                ["CheckedInBy"] = last?.SelectToken("User.Name"), ["CheckedInAt"] = last?["DateSubmitted"], ["Comments"] = last?["Comments"],
                ["CheckedOutClient"] = document.SelectToken("Lock.Client"), ["CheckedOutAt"] = document.SelectToken("Lock.Date"),
                ["CheckedOutBy"] = document.SelectToken("Lock.User.Name"),
            };
        }

        private static bool IsSet(string cloudId) => !string.IsNullOrWhiteSpace(cloudId) && Guid.TryParse(cloudId, out var id) && id != Guid.Empty;

        private static bool Keeps(JObject item) => (bool?)item["KeepCheckedOut"] == true;

        private static bool Is(JObject item, params string[] ops) => ops.Contains(((string)item["OpType"])?.ToUpperInvariant());

        private byte[] Stored(JToken storageUrn)
        {
            var urn = storageUrn?.Type == JTokenType.String ? (string)storageUrn : null;
            var slash = urn?.LastIndexOf('/') ?? -1;
            return slash < 0 ? null : _server.Storage[urn.Substring(0, slash).Split(':').Last(), urn.Substring(slash + 1)];
        }

        private static JObject DataSet(JObject project, JObject sync) => ((project["DataSets"] as JArray) ?? new JArray()).OfType<JObject>()
            .FirstOrDefault(d => string.Equals((string)d["Id"], (string)sync["ProjectPartType"], StringComparison.OrdinalIgnoreCase));

        // Finds each sent item's document (an item without a cloud id is new); refuses the lot when one is missing, or
        // locked by another client unless the item is only got (a get or an undone check-out, keeping it checked in).
        private CloudResponse FindDocuments(JObject project, JObject sync, bool newAllowed, out List<(JObject Item, JObject Document)> found)
        {
            found = new List<(JObject, JObject)>();
            var clientId = (string)sync["ClientId"];
            foreach (var item in ((sync["Items"] as JArray) ?? new JArray()).OfType<JObject>())
            {
                var cloudId = (string)item["CloudId"];
                var document = IsSet(cloudId)
                    ? Collection(project, "Documents").OfType<JObject>().FirstOrDefault(d => string.Equals((string)d["Id"], cloudId, StringComparison.OrdinalIgnoreCase))
                    : null;
                if (document == null && (IsSet(cloudId) || !newAllowed)) return Plant(404, "DocumentNotExists", "No document " + cloudId);
                var lockClient = (string)document?.SelectToken("Lock.Client");
                if (lockClient != null && lockClient != clientId && (Keeps(item) || !Is(item, "GET", "UNDO"))) return Plant(409, "CheckedOutByOther", (string)document["Name"] + " is checked out by " + document.SelectToken("Lock.User.Name"));
                found.Add((item, document));
            }

            return null;
        }

        // A released lock stays as an empty one: the clients read every document's Lock and its User.
        private static void SetLock(JObject document, JObject item, string clientId, string user) =>
            document["Lock"] = (bool?)item["KeepCheckedOut"] == true
                ? new JObject { ["Client"] = clientId, ["Date"] = DateTimeOffset.UtcNow, ["User"] = new JObject { ["Id"] = user, ["Name"] = user } }
                : new JObject { ["Client"] = null, ["Date"] = null, ["User"] = new JObject { ["Id"] = null, ["Name"] = null } };

        // A new revision per item (a new document for an item without a cloud id); the lock kept or released as each item asks.
        private CloudResponse CheckIn(CloudRequest request, bool partItems)
        {
            var sync = request.Json<JObject>();
            var user = User(request);
            lock (_lock)
            {
                var project = FindProject((string)sync["ProjectId"]);
                if (project == null) return Plant(404, "ProjectNotExists", "No project " + sync["ProjectId"]);
                var refused = FindDocuments(project, sync, true, out var found);
                if (refused != null) return refused;
                var infos = new JArray();
                if (!_dbEntries.TryGetValue((string)project["Id"], out var entries)) _dbEntries[(string)project["Id"]] = entries = new List<JObject>();
                var sentEntries = ((sync["DbEntries"] as JArray) ?? new JArray()).OfType<JObject>().ToList();
                foreach (var (item, existing) in found)
                {
                    var document = existing;
                    if (document == null)
                    {
                        document = new JObject { ["Id"] = Guid.NewGuid().ToString(), ["ProjectId"] = project["Id"], ["Sequence"] = 0L, ["Length"] = 0L, ["Revisions"] = new JArray() };
                        Collection(project, "Documents").Add(document);
                    }

                    document["Name"] = item["FullName"];
                    document["Type"] = item["ItemType"];
                    document["Deleted"] = string.Equals((string)item["OpType"], "DELETE", StringComparison.OrdinalIgnoreCase);
                    document["Sequence"] = (long)document["Sequence"] + 1;
                    foreach (var (from, to) in new[] { ("StorageUrn", "StorageUrn"), ("VersionUrn", "VersionUrn"), ("ItemUrn", "A360Link"), ("ParentFolderUrn", "ParentFolderUrn") })
                    {
                        if (item[from] != null && item[from].Type != JTokenType.Null) document[to] = item[from];
                    }

                    var bytes = Stored(document["StorageUrn"]);
                    if (bytes != null) document["Length"] = (long)bytes.Length;
                    ((JArray)document["Revisions"]).Add(new JObject
                    {
                        ["User"] = new JObject { ["Id"] = user, ["Name"] = user }, ["DateModified"] = item["ModifiedAt"],
                        ["DateSubmitted"] = DateTimeOffset.UtcNow, ["Comments"] = item["Comments"],
                    });
                    SetLock(document, item, (string)sync["ClientId"], user);
                    infos.Add(ItemInfo(document));
                    // The part's database entry of the item's row (PnPGuid) is the one sent, with the document's id; a deleted item's goes.
                    bool OfRow(JObject entry) => string.Equals((string)entry["PnPGuid"], (string)item["Id"], StringComparison.OrdinalIgnoreCase);
                    var sent = sentEntries.FirstOrDefault(OfRow);
                    if (sent == null && !(bool)document["Deleted"]) continue;
                    entries.RemoveAll(OfRow);
                    if (sent != null && !(bool)document["Deleted"]) entries.Add(new JObject(sent) { ["CloudMasterId"] = document["Id"] });
                }

                if (partItems && DataSet(project, sync) is JObject dataSet) dataSet["ModifiedAt"] = DateTimeOffset.UtcNow;

                var result = new { ItemsInfo = infos, ConflictsInfo = new JArray() };
                var job = NewJob(result);
                Announce(request, job, "CheckInProjectItems");
                return CloudResponse.Json(200, new { Id = job["Id"], Result = result });
            }
        }

        // The project's documents (CheckOutProject) or the sent ones (CheckOutProjectItems), each locked when its item asks
        // to keep it, the client's own lock released when it gives the item back; a get leaves the locks as they are.
        private CloudResponse CheckOut(CloudRequest request, bool onlySent)
        {
            var sync = request.Json<JObject>();
            var user = User(request);
            lock (_lock)
            {
                var project = FindProject(request.Route["projectId"]);
                if (project == null) return Plant(404, "ProjectNotExists", "No project " + request.Route["projectId"]);
                var refused = FindDocuments(project, sync, !onlySent, out var found);
                if (refused != null) return refused;
                foreach (var (item, document) in found.Where(pair => pair.Document != null))
                {
                    if (Keeps(item) || !Is(item, "GET") && (string)document.SelectToken("Lock.Client") == (string)sync["ClientId"]) SetLock(document, item, (string)sync["ClientId"], user);
                }

                var documents = onlySent ? found.Select(pair => pair.Document) : Collection(project, "Documents").OfType<JObject>().Where(d => !(bool)d["Deleted"]);
                return CloudResponse.Json(200, new { Id = (string)DatabaseJob(request, project, sync)?["Id"] ?? string.Empty, Items = documents.Select(ItemInfo) });
            }
        }

        // A client whose last get was not of the part's data set at its current revision gets a job naming the part's stored
        // database (its document "<schema>.dcf"), to merge with its own; its data: the project's id and where to read a zip
        // holding that database as "<project id>.dcf". Null for a client at the current revision.
        private JObject DatabaseJob(CloudRequest request, JObject project, JObject sync)
        {
            var part = (string)sync["ProjectPartType"];
            var name = (string.Equals(part, "PnId", StringComparison.OrdinalIgnoreCase) ? "ProcessPower" : part) + ".dcf";
            var database = Collection(project, "Documents").OfType<JObject>()
                .LastOrDefault(d => !(bool)d["Deleted"] && string.Equals(((string)d["Name"])?.Split('\\', '/').Last(), name, StringComparison.OrdinalIgnoreCase));
            var bytes = Stored(database?["StorageUrn"]);
            var dataSet = DataSet(project, sync);
            var key = $"{project["Id"]}/{part}/{sync["ClientId"]}";
            if (bytes == null || dataSet == null || _taken.TryGetValue(key, out var taken) && taken == (DateTimeOffset)dataSet["ModifiedAt"]) return null;
            _taken[key] = (DateTimeOffset)dataSet["ModifiedAt"];
            var objectKey = $"{project["Id"]}.{part}.zip";
            using (var zip = new MemoryStream())
            {
                using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                using (var entry = archive.CreateEntry(project["Id"] + ".dcf").Open())
                    entry.Write(bytes, 0, bytes.Length);
                _server.Storage.Put(StorageBucket, objectKey, zip.ToArray());
            }

            var url = new JObject { ["bucket"] = StorageBucket, ["objectKey"] = objectKey, ["url"] = _server.SignedS3.DownloadUrl(request.BaseAddress, StorageBucket, objectKey) };
            var job = NewJob(new Dictionary<string, string> { [(string)project["Id"]] = url.ToString(Formatting.None) });
            Announce(request, job, "CheckOutProjectItems");
            return job;
        }

        // dependsOn=false: what the item depends on; true: the items that depend on it.
        private CloudResponse SelectDependency(CloudRequest request)
        {
            var itemId = request.Route["itemId"];
            var dependsOn = bool.TryParse(request.Headers["dependsOn"], out var flag) && flag;
            lock (_lock)
            {
                return CloudResponse.Json(200, _dependencies.Where(d => string.Equals((string)d[dependsOn ? "DependsOn" : "ItemId"], itemId, StringComparison.OrdinalIgnoreCase)).ToList());
            }
        }

        private CloudResponse AddDependency(CloudRequest request)
        {
            var added = request.Json<List<JObject>>();
            lock (_lock)
            {
                foreach (var dependency in added)
                {
                    if (string.IsNullOrWhiteSpace((string)dependency["ItemId"])) dependency["ItemId"] = request.Route["itemId"];
                    _dependencies.Add(dependency);
                }

                return CloudResponse.Json(200, added);
            }
        }

        private CloudResponse DeleteDependency(CloudRequest request)
        {
            lock (_lock)
            {
                _dependencies.RemoveAll(d => string.Equals((string)d["ItemId"], request.Route["itemId"], StringComparison.OrdinalIgnoreCase));
                return new CloudResponse { Status = 204 };
            }
        }

        private CloudResponse StorageIds(CloudRequest request)
        {
            if (!int.TryParse(request.Query["qty"], out var qty) || qty < 1) return Plant(400, "InvalidInput", "qty must be a positive number");
            return CloudResponse.Json(200, Enumerable.Range(0, qty).Select(i => $"urn:adsk.objects:os.object:{StorageBucket}/{Guid.NewGuid()}"));
        }

        private static CloudResponse Text(string text) => new CloudResponse
        {
            Body = Encoding.UTF8.GetBytes(text),
            Headers = { ["Content-Type"] = "text/plain; charset=utf-8" },
        };

        // A signed URL to read a stored object.
        private CloudResponse DownloadUrl(CloudRequest request)
        {
            var bucket = request.Route["bucket"];
            var objectKey = request.Route["objectKey"];
            if (_server.Storage[bucket, objectKey] == null) return Plant(404, "FileNotExists", $"No object {objectKey} in {bucket}");
            return Text(_server.SignedS3.DownloadUrl(request.BaseAddress, bucket, objectKey));
        }

        // A multi-part upload session for a new object (or fresh part URLs for an existing session), as JSON text.
        private CloudResponse UploadUrl(CloudRequest request, string uploadKey)
        {
            if (!int.TryParse(request.Query["parts"], out var parts) || parts < 1) return Plant(400, "InvalidInput", "parts must be a positive number");
            var bucket = uploadKey == null ? StorageBucket : request.Route["bucket"];
            var objectKey = uploadKey == null ? Guid.NewGuid().ToString() : request.Route["objectKey"];
            var session = _server.SignedS3.UploadUrls(request.BaseAddress, bucket, objectKey, uploadKey, parts);
            if (session == null) return Plant(404, "ResourceNotFound", "No upload " + uploadKey);
            session["bucketKey"] = bucket;
            session["objectKey"] = objectKey;
            return Text(session.ToString(Formatting.None));
        }

        // Project audit: documents whose stored object is gone (fix marks them deleted). Part audit: database entries whose
        // cloud document is gone (fix drops them). The job's data lists what was found.
        private CloudResponse Audit(CloudRequest request, string part)
        {
            var fix = bool.TryParse(request.Route["fix"], out var flag) && flag;
            lock (_lock)
            {
                var project = FindProject(request.Route["projectId"]);
                if (project == null) return Plant(404, "ProjectNotExists", "No project " + request.Route["projectId"]);
                var documents = Collection(project, "Documents").OfType<JObject>().ToList();
                if (part == null)
                {
                    var missing = documents.Where(d => !(bool)d["Deleted"] && d["StorageUrn"] != null && d["StorageUrn"].Type == JTokenType.String).Where(d => Stored(d["StorageUrn"]) == null).ToList();
                    if (fix) missing.ForEach(d => d["Deleted"] = true);
                    return CloudResponse.Json(200, NewJob(missing.Select(d => (string)d["Name"])));
                }

                _dbEntries.TryGetValue(request.Route["projectId"], out var entries);
                var orphans = (entries ?? new List<JObject>()).Where(e => string.Equals((string)e["PartName"], part, StringComparison.OrdinalIgnoreCase))
                    .Where(e => IsSet((string)e["CloudMasterId"]) && documents.All(d => !string.Equals((string)d["Id"], (string)e["CloudMasterId"], StringComparison.OrdinalIgnoreCase)))
                    .ToList();
                if (fix) orphans.ForEach(e => entries.Remove(e));
                return CloudResponse.Json(200, NewJob(orphans.Select(e => (string)e["Name"])));
            }
        }

        // One counter per project, part and property; the next value is past both the counter and the caller's value.
        private CloudResponse Autogen(CloudRequest request, bool next)
        {
            var body = request.Json<JObject>();
            var key = $"{request.Route["projectId"]}/{request.Route["part"]}/{body["PropertyName"]}";
            lock (_lock)
            {
                if (FindProject(request.Route["projectId"]) == null) return Plant(404, "ProjectNotExists", "No project " + request.Route["projectId"]);
                _autogen.TryGetValue(key, out var value);
                if (next) _autogen[key] = value = Math.Max(value, (int)body["CurrentValue"]) + 1;
                return CloudResponse.Json(200, new { Value = value, Increment = 1, Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
            }
        }

        // Reserved tags per project and part: a reservation succeeds (IsUnique) only for a tag nobody holds.
        private CloudResponse Tag(CloudRequest request, string operation)
        {
            var body = request.Json<JObject>();
            var tag = (string)body["Value"];
            lock (_lock)
            {
                if (FindProject(request.Route["projectId"]) == null) return Plant(404, "ProjectNotExists", "No project " + request.Route["projectId"]);
                var key = request.Route["projectId"] + "/" + request.Route["part"];
                if (!_tags.TryGetValue(key, out var reserved)) _tags[key] = reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                switch (operation)
                {
                    case "check":
                        return CloudResponse.Json(200, new { IsUnique = !reserved.Contains(tag) });
                    case "reserve":
                        return CloudResponse.Json(200, new { IsUnique = reserved.Add(tag) });
                    case "update":
                        var oldTag = (string)body["OldValue"];
                        if (!reserved.Contains(oldTag)) return Plant(404, "ResourceNotFound", "Tag " + oldTag + " is not reserved");
                        if (!string.Equals(tag, oldTag, StringComparison.OrdinalIgnoreCase) && reserved.Contains(tag)) return CloudResponse.Json(200, new { IsUnique = false });
                        reserved.Remove(oldTag);
                        reserved.Add(tag);
                        return CloudResponse.Json(200, new { IsUnique = true });
                    default:
                        reserved.Remove(tag);
                        return new CloudResponse { Status = 204 };
                }
            }
        }
    }
}
