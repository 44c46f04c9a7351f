// Stands in for the document management API's hub and project routes (/project/v1/hubs/...): a hub's projects (paged)
// and a project's top folders, answered as JSON:API documents from what was added to it; the hubs added are the ones
// the plant projects service lists to their members. The hubs an administrator sets up are read from the data folder's
// hubs.json at each start. Every route needs an access token (401 without one).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public sealed class DataManagementService
    {
        private const string Hubs = "/project/v1/hubs/{hubId}/projects";
        private readonly object _lock = new object();
        private readonly List<(string HubId, JObject Project)> _projects = new List<(string, JObject)>();
        private readonly Dictionary<string, List<JObject>> _topFolders = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);

        public DataManagementService(CloudServer server)
        {
            server.MapWithToken("GET", Hubs, ListProjects);
            server.MapWithToken("GET", Hubs + "/{projectId}", GetProject);
            server.MapWithToken("GET", Hubs + "/{projectId}/topFolders", TopFolders);
            server.Keep("data-management", this, _lock);
            var hubs = server.DataFolder == null ? null : Path.Combine(server.DataFolder, "hubs.json");
            if (hubs != null && File.Exists(hubs)) SetUp(JArray.Parse(File.ReadAllText(hubs)));
        }

        // hubs.json: [{"name": "<hub>", "members": ["<user>", ...], "projects": ["<hub project>", ...]}, ...]. Each hub and
        // hub project takes the place of the one kept under its id (made from its name), each project with its
        // "Project Files" folder.
        private void SetUp(JArray hubs)
        {
            foreach (var hub in hubs.OfType<JObject>())
            {
                string name = (string)hub["name"], hubId = IdOf(name);
                lock (_lock) _hubs.RemoveAll(h => (string)h.Hub["A360HubId"] == hubId);
                AddHub(hubId, name, hub["members"].Values<string>().ToArray());
                foreach (var project in hub["projects"].Values<string>())
                {
                    var projectId = IdOf(name + "/" + project);
                    lock (_lock)
                    {
                        _projects.RemoveAll(p => (string)p.Project["id"] == projectId);
                        _topFolders.Remove(projectId);
                    }

                    AddProject(hubId, projectId, project, "ACC", "global");
                    AddTopFolder(projectId, "urn:adsk.wipprod:fs.folder:co." + projectId.Substring(2), "Project Files", false, false, "items:autodesk.bim360:File", "folders:autodesk.bim360:Folder");
                }
            }
        }

        private static string IdOf(string name)
        {
            using (var md5 = MD5.Create()) return "b." + new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
        }

        // The hubs added with their members, as the plant projects service lists them for a user (GET /plant-projects/v1/hubs).
        private readonly List<(JObject Hub, string[] Members)> _hubs = new List<(JObject, string[])>();

        internal List<JObject> HubsOf(string user)
        {
            lock (_lock) return _hubs.Where(h => h.Members.Contains(user, StringComparer.OrdinalIgnoreCase)).Select(h => h.Hub).ToList();
        }

        public void AddHub(string hubId, string name, params string[] members)
        {
            var hub = new JObject { ["A360HubId"] = hubId, ["a360-hub-name"] = name, ["a360-hub-edition"] = string.Empty, ["a360-hub-region"] = "US", ["a360-hub-is-supported"] = true };
            lock (_lock) _hubs.Add((hub, members));
        }

        // projectType "BIM360" or "ACC" makes a project of the typed kind; null a plain one.
        public void AddProject(string hubId, string projectId, string name, string projectType, params string[] scopes)
        {
            var attributes = new JObject { ["name"] = name, ["scopes"] = new JArray(scopes) };
            if (projectType != null) attributes["extension"] = new JObject { ["type"] = "projects:autodesk.bim360:Project", ["data"] = new JObject { ["projectType"] = projectType } };
            lock (_lock) _projects.Add((hubId, new JObject { ["type"] = "projects", ["id"] = projectId, ["attributes"] = attributes }));
        }

        public void AddTopFolder(string projectId, string folderUrn, string name, bool hidden, bool deleted, params string[] allowedTypes)
        {
            var folder = new JObject
            {
                ["type"] = "folders", ["id"] = folderUrn,
                ["attributes"] = new JObject
                {
                    ["name"] = name, ["displayName"] = name, ["hidden"] = hidden, ["deleted"] = deleted,
                    ["extension"] = new JObject { ["type"] = "folders:autodesk.bim360:Folder", ["data"] = new JObject { ["allowedTypes"] = new JArray(allowedTypes) } },
                },
                ["relationships"] = new JObject { ["parent"] = new JObject { ["data"] = new JObject { ["type"] = "folders", ["id"] = "urn:adsk.wipprod:fs.folder:co.root-" + projectId } } },
            };
            lock (_lock)
            {
                if (!_topFolders.TryGetValue(projectId, out var folders)) _topFolders[projectId] = folders = new List<JObject>();
                folders.Add(folder);
            }
        }

        private static CloudResponse NotFound(string what) => CloudResponse.Json(404, new { jsonapi = new { version = "1.0" }, errors = new[] { new { status = "404", detail = what } } });

        // page[number] counts from 0, page[limit] defaults to 200; "next" links to the following page while there is one.
        private CloudResponse ListProjects(CloudRequest request)
        {
            int.TryParse(request.Query["page[number]"], out var number);
            if (!int.TryParse(request.Query["page[limit]"], out var limit) || limit < 1) limit = 200;
            lock (_lock)
            {
                var projects = _projects.Where(p => p.HubId == request.Route["hubId"]).Select(p => p.Project).ToList();
                var self = new Uri(request.BaseAddress, $"project/v1/hubs/{request.Route["hubId"]}/projects");
                var links = new JObject { ["self"] = new JObject { ["href"] = $"{self}?page[number]={number}&page[limit]={limit}" } };
                if ((number + 1) * limit < projects.Count) links["next"] = new JObject { ["href"] = $"{self}?page[number]={number + 1}&page[limit]={limit}" };
                return CloudResponse.Json(200, new JObject { ["links"] = links, ["data"] = new JArray(projects.Skip(number * limit).Take(limit)) });
            }
        }

        private CloudResponse GetProject(CloudRequest request)
        {
            lock (_lock)
            {
                var project = _projects.FirstOrDefault(p => p.HubId == request.Route["hubId"] && (string)p.Project["id"] == request.Route["projectId"]).Project;
                return project == null ? NotFound("No project " + request.Route["projectId"]) : CloudResponse.Json(200, new JObject { ["data"] = project });
            }
        }

        private CloudResponse TopFolders(CloudRequest request)
        {
            lock (_lock)
            {
                if (!_projects.Any(p => p.HubId == request.Route["hubId"] && (string)p.Project["id"] == request.Route["projectId"])) return NotFound("No project " + request.Route["projectId"]);
                _topFolders.TryGetValue(request.Route["projectId"], out var folders);
                var excludeDeleted = request.Query["excludeDeleted"] == "true";
                return CloudResponse.Json(200, new JObject { ["data"] = new JArray((folders ?? new List<JObject>()).Where(f => !excludeDeleted || !(bool)f.SelectToken("attributes.deleted"))) });
            }
        }
    }
}
