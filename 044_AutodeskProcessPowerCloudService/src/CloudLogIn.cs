using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.ProcessPower.CloudService.Web;
using Autodesk.ProcessPower.P360.Data;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// A sign-in to the cloud services for a region and session; logged in while the sign-in service hands out an
    /// access token.
    /// </summary>
    public class CloudLogIn : DocLogIn
    {
        public CloudLogIn(string region, string sessionId)
        {
            Region = region;
            SessionId = sessionId;
        }

        public string Region { get; }

        public string SessionId { get; }

        public bool LoggedIn => !string.IsNullOrEmpty(Autodesk.WebServicesMgd.WebServicesManager.Instance.GetOAuth2AccessToken(false));

        /// <summary>The name the service knows the signed-in user by, set at sign-in.</summary>
        public string UserId { get; set; } = string.Empty;

        /// <summary>A signed-in cloud user may do what the service's projects allow (as CloudDocumentService.HasPermissionTo).</summary>
        public bool HasPermission(AccessPermission perm) => LoggedIn;

        public string ConnectionString => LoggedIn ? string.Format("Server={0};SessionId={1};UserId={2}", Region, SessionId, UserId) : string.Empty;

        /// <summary>The hubs the projects service lists for the user (asked off the caller's thread, which may be a window's).</summary>
        public List<DocA360Hub> SelectA360Hubs(string whatever, CancellationToken ct = default(CancellationToken))
        {
            var client = ProjectsService.Instance.GetProjectsClient(Region, SessionId);
            return Task.Run(() => client.GetA360Hubs(ct)).Result.Select(h => (DocA360Hub)new CloudDocA360Hub(h.A360HubId, h.Name)).ToList();
        }

        /// <summary>The hub's projects (every page), each with the root folder ("Project Files") a plant project is shared into.</summary>
        public List<DocA360Project> SelectA360ProjectsFromHub(DocA360Hub hub, CancellationToken ct = default(CancellationToken))
        {
            var client = ProjectsService.Instance.GetProjectsClient(Region, SessionId);
            string hubId = ((CloudDocA360Hub)hub).Id;
            var projects = new List<DocA360Project>();
            for (int page = 0; ; page++)
            {
                var found = Task.Run(() => client.GetHubProjects(hubId, UserId, page, 100, ct)).Result;
                foreach (var p in found.Item2)
                {
                    var info = new ProjectInfo { Name = p.Name, ProjectHubId = hubId, A360_Link = new ProjectLink { Link = p.A360ProjectId }, BimProjectType = p.BimProjectType };
                    projects.Add(new CloudDocA360Project(info) { Scopes = p.Scopes, RootFolderUrn = Task.Run(() => client.GetRootFolderUrn(hubId, p.A360ProjectId, UserId)).Result });
                }
                if (!found.Item1)
                    return projects;
            }
        }
    }

    /// <summary>A hub of the cloud service.</summary>
    public class CloudDocA360Hub : DocA360Hub
    {
        public CloudDocA360Hub(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }
    }
}
