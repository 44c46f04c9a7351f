// Stands in for the maker's document management SDK client (Autodesk.Forge.Dm.Client): the three calls 068 makes, sent to
// the data management API (project/v1/hubs/...) through the HTTP framework, with its registration and three-legged options.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Forge.Dm.Client.Entities.Bim360;
using Autodesk.Forge.Dm.Client.Entities.Generic;
using Autodesk.Forge.Dm.Client.Entities.Requests;
using Autodesk.Http;
using Autodesk.Http.Fluent;
using Autodesk.Http.OAuth.Implementation;
using Autodesk.Http.Pipeline;
using Autodesk.JsonApi.Model;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Forge.Dm.Client
{
    public interface IForgeDmClient : IDisposable
    {
        Task<GetHubProjectResponse> GetHubProject(GetHubProjectRequest request, CancellationToken ctx = default);

        Task<GetHubProjectsResponse> GetHubProjects(GetHubProjectsRequest request, CancellationToken ctx = default);

        Task<GetHubProjectTopFoldersResponse> GetHubProjectTopFolders(GetHubProjectTopFoldersRequest request, CancellationToken ctx = default);
    }

    public class GetHubProjectResponse
    {
        public Project Project { get; set; }
    }

    public class GetHubProjectsResponse
    {
        public IEnumerable<Project> Projects { get; set; }

        // The answer as sent; its links tell whether a next page follows.
        public ApiDocument Document { get; set; }
    }

    public class GetHubProjectTopFoldersResponse
    {
        public IEnumerable<Folder> Folders { get; set; }
    }

    public class ForgeDmThreeLeggedOptions
    {
        public RestClientOptions RestClientOptions { get; set; }

        public Func<CancellationToken, Task<string>> DesktopTokenProvider { get; set; }

        public Action DesktopTokenInvalidate { get; set; }
    }

    public class ForgeDmClient : IForgeDmClient
    {
        private readonly IFluentRestClient _restClient;

        public ForgeDmClient(IFluentRestClient restClient)
        {
            _restClient = restClient;
        }

        public void Dispose() => _restClient.Dispose();

        private async Task<JObject> GetAsync(string name, string relativeUrl, string userId, CancellationToken ctx)
        {
            var request = _restClient.BuildRequest(name).GET.AddRelativeUrl(relativeUrl).SendingNoBody;
            if (!string.IsNullOrEmpty(userId)) request = request.WithHeader("x-user-id", userId);
            var response = await request.GetResponseAsStringAsync(ctx).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new Http.Fluent.Implementation.FluentRestException(response.StatusCode, $"{name}: {(int)response.StatusCode} {response.Body}");
            return JObject.Parse(response.Body);
        }

        // A typed project ("projects:autodesk.bim360:Project") carries its project type; others are generic.
        private static Project ToProject(JObject resource)
        {
            var attributes = (JObject)resource["attributes"] ?? new JObject();
            var extensionType = (string)attributes.SelectToken("extension.type") ?? string.Empty;
            var project = extensionType.Contains("bim360")
                ? new Bim360Project { BimProjectType = (Bim360ProjectType)Enum.Parse(typeof(Bim360ProjectType), (string)attributes.SelectToken("extension.data.projectType") ?? "BIM360", true) }
                : new Project();
            project.Id = (string)resource["id"];
            project.Name = (string)attributes["name"];
            project.Scopes = attributes["scopes"]?.ToObject<List<string>>();
            return project;
        }

        private static Folder ToFolder(JObject resource)
        {
            var attributes = (JObject)resource["attributes"] ?? new JObject();
            var extensionType = (string)attributes.SelectToken("extension.type") ?? string.Empty;
            var folder = extensionType.Contains("bim360")
                ? new Bim360Folder { AllowedTypes = attributes.SelectToken("extension.data.allowedTypes")?.ToObject<List<string>>() }
                : new Folder();
            folder.Id = (string)resource["id"];
            folder.Name = (string)attributes["name"];
            folder.DisplayName = (string)attributes["displayName"];
            folder.Hidden = (bool?)attributes["hidden"] ?? false;
            folder.ParentFolderUrn = (string)resource.SelectToken("relationships.parent.data.id");
            return folder;
        }

        public async Task<GetHubProjectResponse> GetHubProject(GetHubProjectRequest request, CancellationToken ctx = default)
        {
            var answer = await GetAsync(nameof(GetHubProject), $"project/v1/hubs/{Uri.EscapeDataString(request.HubId)}/projects/{Uri.EscapeDataString(request.ProjectId)}", null, ctx).ConfigureAwait(false);
            return new GetHubProjectResponse { Project = ToProject((JObject)answer["data"]) };
        }

        public async Task<GetHubProjectsResponse> GetHubProjects(GetHubProjectsRequest request, CancellationToken ctx = default)
        {
            var query = $"?page%5Bnumber%5D={request.PageNumber}" + (request.PageLimit > 0 ? $"&page%5Blimit%5D={request.PageLimit}" : string.Empty);
            var answer = await GetAsync(nameof(GetHubProjects), $"project/v1/hubs/{Uri.EscapeDataString(request.HubId)}/projects{query}", request.ImpersonatedUserId, ctx).ConfigureAwait(false);
            return new GetHubProjectsResponse
            {
                Projects = ((JArray)answer["data"]).OfType<JObject>().Select(ToProject).ToList(),
                Document = JsonConvert.DeserializeObject<ApiDocument>(answer.ToString()),
            };
        }

        public async Task<GetHubProjectTopFoldersResponse> GetHubProjectTopFolders(GetHubProjectTopFoldersRequest request, CancellationToken ctx = default)
        {
            var url = $"project/v1/hubs/{Uri.EscapeDataString(request.HubId)}/projects/{Uri.EscapeDataString(request.ProjectId)}/topFolders" + (request.ExcludeDeleted ? "?excludeDeleted=true" : string.Empty);
            var answer = await GetAsync(nameof(GetHubProjectTopFolders), url, request.ImpersonatedUserId, ctx).ConfigureAwait(false);
            return new GetHubProjectTopFoldersResponse { Folders = ((JArray)answer["data"]).OfType<JObject>().Select(ToFolder).ToList() };
        }
    }

    public static class ForgeDmServiceCollectionExtensions
    {
        // One IForgeDmClient for the container, signed with the desktop token of ForgeDmThreeLeggedOptions.
        public static IServiceCollection AddForgeDmClientThreeLegged(this IServiceCollection services)
        {
            services.AddRestClient();
            services.TryAddSingleton<IForgeDmClient>(sp =>
            {
                var options = sp.GetRequiredService<IOptions<ForgeDmThreeLeggedOptions>>().Value;
                var builder = new RestClientPipelineBuilder(sp.GetService<Microsoft.Extensions.Logging.ILoggerFactory>())
                    .WithName(nameof(IForgeDmClient))
                    .WithSigner(new DesktopRequestSigner(options.DesktopTokenProvider, options.DesktopTokenInvalidate));
                return new ForgeDmClient(sp.GetRequiredService<IFluentRestClientFactory>().Create(builder, options.RestClientOptions));
            });
            return services;
        }
    }
}
