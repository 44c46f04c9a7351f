// Stands in for the plant projects service (routes under /plant-projects/v1): plant projects inside host projects, and
// the host projects' folders and files (names, versions, stored objects, locks), kept with the server's state. Calls that the service
// answers with a job id (adding files, checking in, notifying, deleting by job) do their work at once and publish the
// finished job, its data the answer, to the notification stand-in, where the caller reads it (and, when the request names
// a ChannelName, on that realtime channel). A project the collaboration service makes is a plant project here too.
// Every route needs an access token (401 without one); the hubs listed are the signed-in user's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public sealed class PlantProjectsService
    {
        public const string Root = "/plant-projects/v1";
        private readonly object _lock = new object();
        private readonly CloudServer _server;
        private readonly Dictionary<string, JObject> _plantProjects = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Dictionary<string, JObject>> _folders = new Dictionary<string, Dictionary<string, JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Dictionary<string, JObject>> _files = new Dictionary<string, Dictionary<string, JObject>>(StringComparer.OrdinalIgnoreCase);

        public PlantProjectsService(CloudServer server)
        {
            _server = server;
            const string Host = Root + "/projects/host/{host}";
            const string Plant = Root + "/projects/{plant}/host/{host}";
            // Every request needs an access token.
            void Map(string method, string template, Func<CloudRequest, CloudResponse> handler) =>
                server.Map(method, template, request => request.User == null ? PlantProjectsService.Plant(401, "Unauthorized", "No access token") : handler(request));
            Map("POST", Host, CreateProject);
            Map("GET", Root + "/hubs", request => CloudResponse.Json(200, _server.DataManagement.HubsOf(request.User)));
            Map("GET", Root + "/hubs/{hub}/hostprojects/{host}/projects", HostProjects);
            Map("GET", Host + "/folder/{folder}", request => Locked(request, true, (h, user) =>
                Folder(h, request.Route["folder"]) is JObject folder ? CloudResponse.Json(200, folder) : NoFolder(request.Route["folder"])));
            Map("POST", Host + "/permissions", CheckPermissions);
            Map("GET", Root + "/projects/{plant}/hub/{hub}/host/{host}", request => Locked(request, false, (h, user) => ProjectDetails(request)));
            Map("DELETE", Plant, request => Locked(request, false, (h, user) => DeleteProject(request, h)));
            Map("PATCH", Plant, request => Locked(request, false, (h, user) => Notify(request, h)));
            Map("PATCH", Plant + "/checkin", request => Locked(request, false, (h, user) => CheckIn(request, h, user)));
            Map("PUT", Plant + "/folders", request => Locked(request, false, (h, user) => AddFolders(request, h)));
            Map("PUT", Plant + "/files", request => Locked(request, false, (h, user) => AddFiles(request, h)));
            Map("DELETE", Plant + "/files", request => Locked(request, false, (h, user) => DeleteFiles(request, h)));
            Map("DELETE", Plant + "/folders", request => Locked(request, false, (h, user) => DeleteFolders(request, h)));
            Map("POST", Plant + "/renameFile", request => Locked(request, false, (h, user) => EditFile(request, h, user, false)));
            Map("POST", Plant + "/moveFile", request => Locked(request, false, (h, user) => EditFile(request, h, user, true)));
            Map("POST", Plant + "/renameFolder", request => Locked(request, false, (h, user) => EditFolder(request, h, false)));
            Map("POST", Plant + "/moveFolder", request => Locked(request, false, (h, user) => EditFolder(request, h, true)));
            Map("GET", Plant + "/parentFolder/{folder}/folderName/{name}", request => Locked(request, false, (h, user) =>
                _folders[h].Values.FirstOrDefault(f => Is(f["parent-urn"], request.Route["folder"]) && Is(f["folder-name"], request.Route["name"])) is JObject folder
                    ? CloudResponse.Json(200, folder) : NoFolder(request.Route["name"])));
            Map("GET", Plant + "/folder/{folder}", request => Locked(request, false, (h, user) =>
                Folder(h, request.Route["folder"]) == null ? NoFolder(request.Route["folder"]) : CloudResponse.Json(200, Tree(h, request.Route["folder"]))));
            Map("GET", Plant + "/folder/{folder}/file/{name}", request => Locked(request, false, (h, user) =>
                _files[h].Values.FirstOrDefault(f => Is(f["parent-urn"], request.Route["folder"]) && Is(f["file-name"], request.Route["name"])) is JObject file
                    ? CloudResponse.Json(200, file) : NoFile(request.Route["name"])));
            Map("GET", Plant + "/getFile/{file}", request => Locked(request, false, (h, user) =>
                File(h, request.Route["file"]) is JObject file ? CloudResponse.Json(200, file) : NoFile(request.Route["file"])));
            Map("PATCH", Plant + "/lockFile/{file}", request => Locked(request, false, (h, user) => Lock(request, h, user, true)));
            Map("PATCH", Plant + "/unlockFile/{file}", request => Locked(request, false, (h, user) => Lock(request, h, user, false)));
            // The realtime keys jobs are published under: (cipher key, subscribe key); messages go unciphered here.
            Map("GET", Root + "/pubnub/channel/key", request => CloudResponse.Json(200, new { Item1 = "plant-cipher", Item2 = _server.Notification.SubscribeKey }));
            server.Keep("plant-projects", this, _lock);
        }

        // A host project's folder that projects are made in (its top folder "Project Files", say).
        public void AddHostFolder(string hostProjectId, string folderUrn, string name)
        {
            lock (_lock) Folders(hostProjectId)[folderUrn] = NewFolder(folderUrn, name, null, false);
        }

        // A project shared through the collaboration service: the same project here, as "plant.<its id>", made in the
        // folder it was shared into as CreateProject makes one. Gives the project (its bucket, its folder).
        public JObject AddSharedProject(string projectId, string hostProjectId, string name, string folderUrn)
        {
            lock (_lock)
            {
                return _plantProjects["plant." + projectId] = NewProject("plant." + projectId, hostProjectId, name, folderUrn)
                    ?? throw new InvalidOperationException($"Folder {name} already exists");
            }
        }

        // The plant projects of a host project.
        private CloudResponse HostProjects(CloudRequest request)
        {
            lock (_lock)
            {
                return CloudResponse.Json(200, _plantProjects.Values.Where(p => Is(p["HostProjectId"], request.Route["host"])).Select(p => new JObject
                {
                    ["PlantProjectId"] = p["PlantProjectId"], ["host-project-id"] = p["HostProjectId"], ["project-root-folder-urn"] = p["ProjectRootFolderUrn"], ["project-name"] = p["ProjectName"],
                }));
            }
        }

        private static bool Is(JToken value, string wanted) => string.Equals((string)value, wanted, StringComparison.OrdinalIgnoreCase);

        private static CloudResponse Plant(int status, string internalError, string message) =>
            CloudResponse.Json(status, new { Message = message, MajorError = ((System.Net.HttpStatusCode)status).ToString(), InternalError = internalError });

        private static CloudResponse NoFolder(string folder) => Plant(404, "FolderNotExists", "No folder " + folder);

        private static CloudResponse NoFile(string file) => Plant(404, "FileNotExists", "No file " + file);

        private static CloudResponse Text(string text) => new CloudResponse { Body = Encoding.UTF8.GetBytes(text), Headers = { ["Content-Type"] = "text/plain; charset=utf-8" } };

        private Dictionary<string, JObject> Folders(string host)
        {
            if (!_folders.TryGetValue(host, out var folders))
            {
                _folders[host] = folders = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
                _files[host] = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
            }

            return folders;
        }

        private JObject Folder(string host, string urn) => Folders(host).TryGetValue(urn ?? string.Empty, out var folder) ? folder : null;

        private JObject File(string host, string urn)
        {
            Folders(host);
            return _files[host].TryGetValue(urn ?? string.Empty, out var file) ? file : null;
        }

        // Runs a handler on the host project's tree under the lock; a plant project the route names must exist.
        private CloudResponse Locked(CloudRequest request, bool hostOnly, Func<string, string, CloudResponse> handler)
        {
            var host = request.Route["host"];
            var user = request.User;
            lock (_lock)
            {
                Folders(host);
                if (!hostOnly && (!_plantProjects.TryGetValue(request.Route["plant"], out var project) || !Is(project["HostProjectId"], host)))
                    return Plant(404, "ProjectNotExists", $"No plant project {request.Route["plant"]} in {host}");
                return handler(host, user);
            }
        }

        private static JObject NewFolder(string urn, string name, string parent, bool hidden) => new JObject
        {
            ["folder-urn"] = urn, ["folder-name"] = name, ["folder-title"] = name, ["parent-urn"] = parent, ["folder-hidden"] = hidden,
        };

        private JObject AddFolder(string host, string name, string parent, bool hidden)
        {
            if (Folder(host, parent) == null) throw new KeyNotFoundException("No folder " + parent);
            if (Folders(host).Values.Any(f => Is(f["parent-urn"], parent) && Is(f["folder-name"], name))) throw new InvalidOperationException($"Folder {name} already exists");
            var folder = NewFolder("urn:adsk.wipprod:fs.folder:co." + Guid.NewGuid().ToString("N"), name, parent, hidden);
            Folders(host)[(string)folder["folder-urn"]] = folder;
            return folder;
        }

        private JObject AddFile(string host, JObject sent, string parent, string bucket)
        {
            if (Folder(host, parent) == null) throw new KeyNotFoundException("No folder " + parent);
            var name = (string)sent["file-name"];
            if (_files[host].Values.Any(f => Is(f["parent-urn"], parent) && Is(f["file-name"], name))) throw new InvalidOperationException($"File {name} already exists");
            var lineage = Guid.NewGuid().ToString("N");
            var file = new JObject
            {
                ["file-urn"] = "urn:adsk.wipprod:dm.lineage:" + lineage, ["file-name"] = name, ["file-title"] = name, ["file-size"] = sent["file-size"] ?? 0,
                ["file-storage-object"] = (string)sent["file-storage-object"] ?? $"urn:adsk.objects:os.object:{bucket}/{lineage}", ["parent-urn"] = parent, ["file-hidden"] = sent["file-hidden"] ?? false,
                ["version-urn"] = $"urn:adsk.wipprod:fs.file:vf.{lineage}?version=1", ["version-comment"] = sent["version-comment"], ["status"] = "Added",
            };
            _files[host][(string)file["file-urn"]] = file;
            return file;
        }

        // Publishes the finished job with the answer as its data (on the caller's realtime channel, when it names one); the caller gets the job id.
        private CloudResponse Job(CloudRequest request, string type, object answer)
        {
            var id = Guid.NewGuid().ToString();
            _server.Notification.Publish(new JObject
            {
                ["notification-job-id"] = id, ["notification-status"] = "COMPLETED", ["notification-type"] = type,
                ["notification-data"] = JsonConvert.SerializeObject(answer), ["ChannelName"] = request.Headers["ChannelName"],
            });
            return Text(id);
        }

        // Adds the trees' folders and files under parent; a clash or a missing parent throws before anything is answered.
        private JObject AddTree(string host, JObject tree, string parent, string bucket)
        {
            var folder = AddFolder(host, (string)tree["folder"]?["folder-name"], parent, (bool?)tree["folder"]?["folder-hidden"] ?? false);
            foreach (var file in ((tree["files"] as JArray) ?? new JArray()).OfType<JObject>()) AddFile(host, file, (string)folder["folder-urn"], bucket);
            foreach (var child in ((tree["folders"] as JArray) ?? new JArray()).OfType<JObject>()) AddTree(host, child, (string)folder["folder-urn"], bucket);
            return folder;
        }

        private JObject Tree(string host, string folderUrn) => new JObject
        {
            ["folder"] = Folder(host, folderUrn),
            ["files"] = new JArray(_files[host].Values.Where(f => Is(f["parent-urn"], folderUrn))),
            ["folders"] = new JArray(Folders(host).Values.Where(f => Is(f["parent-urn"], folderUrn)).Select(f => Tree(host, (string)f["folder-urn"]))),
        };

        // A plant project is a folder named after it under the host project's root folder (made when missing); null when
        // the root folder holds one of that name.
        private JObject NewProject(string plantProjectId, string host, string name, string rootUrn)
        {
            if (Folder(host, rootUrn) == null) AddHostFolder(host, rootUrn, "Project Files");
            if (Folders(host).Values.Any(f => Is(f["parent-urn"], rootUrn) && Is(f["folder-name"], name))) return null;
            return new JObject
            {
                ["PlantProjectId"] = plantProjectId, ["HostProjectId"] = host, ["ProjectName"] = name, ["ProjectRootFolderUrn"] = rootUrn,
                ["ProjectFolderUrn"] = AddFolder(host, name, rootUrn, false)["folder-urn"], ["BucketKey"] = "plant-" + Guid.NewGuid().ToString("N").Substring(0, 16), ["AcmNamespace"] = "plant",
            };
        }

        private CloudResponse CreateProject(CloudRequest request)
        {
            var body = request.Json<JObject>();
            var host = request.Route["host"];
            var name = (string)body["project-name"];
            lock (_lock)
            {
                var project = NewProject("plant." + Guid.NewGuid(), host, name, (string)body["project-root-folder-urn"]);
                if (project == null) return Plant(409, "ProjectAlreadyExists", $"Project {name} already exists in {host}");
                var folderUrn = (string)project["ProjectFolderUrn"];
                foreach (var tree in ((body["folders"] as JArray) ?? new JArray()).OfType<JObject>()) AddTree(host, tree, folderUrn, (string)project["BucketKey"]);
                foreach (var file in ((body["files"] as JArray) ?? new JArray()).OfType<JObject>()) AddFile(host, file, folderUrn, (string)project["BucketKey"]);
                _plantProjects[(string)project["PlantProjectId"]] = project;
                return Text(Details(project).ToString(Formatting.None));
            }
        }

        private CloudResponse ProjectDetails(CloudRequest request) => Text(Details(_plantProjects[request.Route["plant"]]).ToString(Formatting.None));

        // A plant project as the create and details calls answer it: the folders and files in its folder.
        private JObject Details(JObject project)
        {
            var tree = Tree((string)project["HostProjectId"], (string)project["ProjectFolderUrn"]);
            return new JObject
            {
                ["PlantProjectId"] = project["PlantProjectId"], ["host-project-id"] = project["HostProjectId"], ["acm-namespace"] = project["AcmNamespace"],
                ["bucket"] = project["BucketKey"], ["project-name"] = project["ProjectName"], ["project-root-folder-urn"] = project["ProjectRootFolderUrn"],
                ["project-folder-urn"] = project["ProjectFolderUrn"], ["folders"] = tree["folders"], ["files"] = tree["files"],
            };
        }

        private List<JObject> RemoveFolder(string host, string folderUrn)
        {
            var removed = _files[host].Values.Where(f => Is(f["parent-urn"], folderUrn)).ToList();
            foreach (var child in Folders(host).Values.Where(f => Is(f["parent-urn"], folderUrn)).ToList()) removed.AddRange(RemoveFolder(host, (string)child["folder-urn"]));
            removed.ForEach(f => _files[host].Remove((string)f["file-urn"]));
            Folders(host).Remove(folderUrn);
            return removed;
        }

        private CloudResponse DeleteProject(CloudRequest request, string host)
        {
            var project = _plantProjects[request.Route["plant"]];
            var removed = RemoveFolder(host, (string)project["ProjectFolderUrn"]);
            _plantProjects.Remove(request.Route["plant"]);
            return CloudResponse.Json(200, new JObject
            {
                ["PlantProjectId"] = project["PlantProjectId"], ["host-project-id"] = host, ["bucket"] = project["BucketKey"], ["acm-namespace"] = project["AcmNamespace"],
                ["file-storage-objects"] = new JArray(removed.Select(f => (string)f["file-storage-object"]).Where(key => key != null)),
            });
        }

        private CloudResponse Answer(CloudRequest request, string host, string type, IEnumerable<JObject> files)
        {
            var answer = new JObject
            {
                ["PlantProjectId"] = request.Route["plant"], ["host-project-id"] = host, ["bucket"] = _plantProjects[request.Route["plant"]]["BucketKey"], ["files"] = new JArray(files),
            };
            return request.Headers["ByJob"] == "true" || type != null ? Job(request, type ?? "DeleteFiles", answer) : CloudResponse.Json(200, answer);
        }

        private CloudResponse Notify(CloudRequest request, string host)
        {
            var urns = ((JArray)request.Json<JObject>()["file-urns"]).Select(urn => (string)urn).ToList();
            var missing = urns.FirstOrDefault(urn => File(host, urn) == null);
            return missing != null ? NoFile(missing) : Answer(request, host, "NotifyProjectContentsAvailable", urns.Select(urn => File(host, urn)));
        }

        // A new version of each file (when it asks to bump the version) with its new size and object; the file's lock is released.
        private CloudResponse CheckIn(CloudRequest request, string host, string user)
        {
            var body = request.Json<JObject>();
            var sent = ((JArray)body["files"]).OfType<JObject>().ToList();
            foreach (var file in sent)
            {
                var stored = File(host, (string)file["file-urn"]);
                if (stored == null) return NoFile((string)file["file-urn"]);
                var owner = (string)stored["check-out-user"];
                if ((bool?)body["honor-checkedout-status"] == true && owner != null && owner != user)
                    return Plant(409, "CheckedOutByOther", $"{stored["file-name"]} is checked out by {owner}");
            }

            var checkedIn = new List<JObject>();
            foreach (var file in sent)
            {
                var stored = File(host, (string)file["file-urn"]);
                if ((bool?)file["bump-version"] == true)
                {
                    var version = (string)stored["version-urn"];
                    var number = int.Parse(version.Substring(version.LastIndexOf('=') + 1)) + 1;
                    stored["version-urn"] = version.Substring(0, version.LastIndexOf('=') + 1) + number;
                }

                foreach (var name in new[] { "file-size", "file-storage-object", "version-comment" })
                {
                    if (file[name] != null && file[name].Type != JTokenType.Null) stored[name] = file[name];
                }

                stored["check-out-user"] = null;
                stored["check-out-time"] = null;
                stored["status"] = "CheckedIn";
                checkedIn.Add(stored);
            }

            return Answer(request, host, "CheckInProjectItems", checkedIn);
        }

        private CloudResponse AddFolders(CloudRequest request, string host)
        {
            var sent = ((JArray)request.Json<JObject>()["folders"]).OfType<JObject>().ToList();
            var missing = sent.Select(f => (string)f["parent-urn"]).FirstOrDefault(parent => Folder(host, parent) == null);
            if (missing != null) return NoFolder(missing);
            var clash = sent.FirstOrDefault(f => Folders(host).Values.Any(x => Is(x["parent-urn"], (string)f["parent-urn"]) && Is(x["folder-name"], (string)f["folder-name"])));
            if (clash != null) return Plant(409, "FolderAlreadyExists", $"Folder {clash["folder-name"]} already exists");
            var added = sent.Select(f => AddFolder(host, (string)f["folder-name"], (string)f["parent-urn"], (bool?)f["folder-hidden"] ?? false)).ToList();
            return CloudResponse.Json(200, new JObject { ["PlantProjectId"] = request.Route["plant"], ["host-project-id"] = host, ["folders"] = new JArray(added) });
        }

        private CloudResponse AddFiles(CloudRequest request, string host)
        {
            var sent = ((JArray)request.Json<JObject>()["files"]).OfType<JObject>().ToList();
            var missing = sent.Select(f => (string)f["parent-urn"]).FirstOrDefault(parent => Folder(host, parent) == null);
            if (missing != null) return NoFolder(missing);
            var clash = sent.FirstOrDefault(f => _files[host].Values.Any(x => Is(x["parent-urn"], (string)f["parent-urn"]) && Is(x["file-name"], (string)f["file-name"])));
            if (clash != null) return Plant(400, "InvalidInput", $"File {clash["file-name"]} already exists");
            return Answer(request, host, "AddNewFiles", sent.Select(f => AddFile(host, f, (string)f["parent-urn"], (string)_plantProjects[request.Route["plant"]]["BucketKey"])).ToList());
        }

        private CloudResponse DeleteFiles(CloudRequest request, string host)
        {
            var urns = ((JArray)request.Json<JObject>()["file-urns"]).Select(urn => (string)urn).ToList();
            var missing = urns.FirstOrDefault(urn => File(host, urn) == null);
            if (missing != null) return NoFile(missing);
            var removed = urns.Select(urn => File(host, urn)).ToList();
            urns.ForEach(urn => _files[host].Remove(urn));
            return Answer(request, host, null, removed);
        }

        private CloudResponse DeleteFolders(CloudRequest request, string host)
        {
            var urns = ((JArray)request.Json<JObject>()["folder-urns"]).Select(urn => (string)urn).ToList();
            var missing = urns.FirstOrDefault(urn => Folder(host, urn) == null);
            if (missing != null) return NoFolder(missing);
            return Answer(request, host, null, urns.SelectMany(urn => RemoveFolder(host, urn)).ToList());
        }

        // Rename (file-name, file-title) or move (parent-urn) a file; a name taken in the target folder is refused.
        private CloudResponse EditFile(CloudRequest request, string host, string user, bool move)
        {
            var body = request.Json<JObject>();
            var file = File(host, (string)body["file-urn"]);
            if (file == null) return NoFile((string)body["file-urn"]);
            var owner = (string)file["check-out-user"];
            if (owner != null && owner != user) return Plant(409, "CheckedOutByOther", $"{file["file-name"]} is checked out by {owner}");
            var parent = move ? (string)body["parent-urn"] : (string)file["parent-urn"];
            var name = move ? (string)file["file-name"] : (string)body["file-name"];
            if (Folder(host, parent) == null) return NoFolder(parent);
            if (_files[host].Values.Any(f => f != file && Is(f["parent-urn"], parent) && Is(f["file-name"], name))) return Plant(400, "InvalidInput", $"File {name} already exists");
            file["parent-urn"] = parent;
            file["file-name"] = name;
            if (!move) file["file-title"] = body["file-title"];
            return CloudResponse.Json(200, new JObject { ["PlantProjectId"] = request.Route["plant"], ["host-project-id"] = host, ["file"] = file });
        }

        private CloudResponse EditFolder(CloudRequest request, string host, bool move)
        {
            var body = request.Json<JObject>();
            var folder = Folder(host, (string)(body["folder-urn"] ?? body["folder-urn"]));
            if (folder == null) return NoFolder((string)(body["folder-urn"] ?? body["folder-urn"]));
            var parent = move ? (string)body["parent-urn"] : (string)folder["parent-urn"];
            var name = move ? (string)folder["folder-name"] : (string)body["folder-name"];
            if (Folder(host, parent) == null) return NoFolder(parent);
            for (var above = Folder(host, parent); above != null; above = Folder(host, (string)above["parent-urn"]))
            {
                if (above == folder) return Plant(400, "InvalidInput", "A folder cannot move into itself");
            }

            if (Folders(host).Values.Any(f => f != folder && Is(f["parent-urn"], parent) && Is(f["folder-name"], name))) return Plant(409, "FolderAlreadyExists", $"Folder {name} already exists");
            folder["parent-urn"] = parent;
            folder["folder-name"] = name;
            if (!move) folder["folder-title"] = body["folder-title"];
            return CloudResponse.Json(200, new JObject { ["PlantProjectId"] = request.Route["plant"], ["host-project-id"] = host, ["folder"] = folder });
        }

        private CloudResponse Lock(CloudRequest request, string host, string user, bool take)
        {
            var file = File(host, request.Route["file"]);
            if (file == null) return NoFile(request.Route["file"]);
            var owner = (string)file["check-out-user"];
            if (owner != null && owner != user) return Plant(409, take ? "CheckedOutByOther" : "NotCheckoutByCurrentUser", $"{file["file-name"]} is checked out by {owner}");
            file["check-out-user"] = take ? user : null;
            file["check-out-time"] = take ? DateTimeOffset.UtcNow.ToString("o") : null;
            return CloudResponse.Json(200, new JObject { ["PlantProjectId"] = request.Route["plant"], ["host-project-id"] = host, ["file"] = file });
        }

        private CloudResponse CheckPermissions(CloudRequest request)
        {
            var body = request.Json<JObject>();
            lock (_lock)
            {
                var host = request.Route["host"];
                return CloudResponse.Json(200, new
                {
                    folders = ((JArray)body["folder-urns"]).Select(urn => new JObject { ["folder-urn"] = (string)urn, ["status-message"] = Folder(host, (string)urn) == null ? "NotFound" : "Granted" }),
                });
            }
        }
    }
}
