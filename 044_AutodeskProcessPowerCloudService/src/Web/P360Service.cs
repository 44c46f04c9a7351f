/*
 * Wraps the P360 client library in one lazily created, process-wide service that the static
 * helpers below use for storage, upload URLs, projects, items, dependencies, check-in/out, audit
 * and tag calls. Instance builds the service once and runs Initialize before publishing it, so
 * config-bound option templates exist before any client is made. GetClient turns those templates
 * into per-region, per-session clients with their own default headers and token callbacks, and
 * caches them only when a channel name is set. Most static methods are thin forwarders, but a few
 * build OData filters, normalize returned project ids, stamp check-in times or reshape results.
 * Failures in the storage and upload calls are logged with context and then rethrown unchanged.
 */
using Autodesk.Plant.P360.Client;

using Microsoft.Extensions.Configuration;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService.Web
{
    using System.Text;
    using Http;
    using DataLinks;
    using P360;
    using P360.Data;
    using Plant.Common.Entities.P360;
    using Microsoft.Extensions.DependencyInjection;
    using Common;
    using WebServicesManager = WebServicesMgd.WebServicesManager;
    using ProcessPower.P360.Data;

    /// <summary>
    /// P360Service.
    /// </summary>
    public class P360Service : Core.PlantService
    {
        /// <summary>
        /// Cache of built clients keyed by the pair (region, sessionId); filled only inside
        /// GetClient's lock and emptied per pair by ReleaseClient.
        /// </summary>
        private MultiKeyDictionary<string, string, IPlantP360Client> m_p360Clients = new MultiKeyDictionary<string, string, IPlantP360Client>();

        /// <summary>
        /// Created lazily by Instance. Creation is locked, and the instance is published only after
        /// it has been initialized.
        /// </summary>
        private static volatile P360Service s_service;

        /// <summary>
        /// Guards only the creation of s_service; client creation uses the separate _locker so
        /// building a client never blocks on instance creation.
        /// </summary>
        private static readonly object s_instanceLocker = new object();

        /// <summary>
        /// Template for the project client and template for the OData client, filled by Initialize;
        /// GetClient copies Host, Timeout, UseProxy and Authorization out of them for each new
        /// client.
        /// </summary>
        private Autodesk.Http.RestClientOptions m_p360Options;
        private Autodesk.Http.RestClientOptions m_p360ODataOptions;

        public static P360Service Instance
        {
            get
            {
                // Fast path: once the instance is published, readers return it without taking the
                // lock.
                if (s_service == null)
                {
                    lock (s_instanceLocker)
                    {
                        // Checked again under the lock so two threads that both saw null do not
                        // each build and initialize a service.
                        if (s_service == null)
                        {
                            P360Service service = new P360Service();
                            // Initialize runs on the local variable before assignment, so no other
                            // thread can obtain an instance whose option templates are still
                            // unset.
                            service.Initialize();
                            s_service = service;
                        }
                    }
                }

                return s_service;
            }
        }

        /// <summary>
        /// Serializes client construction in GetClient so one (region, sessionId) pair is built at
        /// most once while it is being cached.
        /// </summary>
        private readonly object _locker = new object();

        public P360Service()
        {
        }

        /// <summary>
        /// Built configuration root; kept only for the section binding done in Initialize.
        /// </summary>
        private IConfigurationRoot m_config;

        /// <summary>
        /// Reads PnPCloudConfig.json from the vertical's path and builds the two option templates
        /// that GetClient copies for each client. A missing or unreadable file makes this throw,
        /// and Instance then tries again on the next call because s_service is not yet assigned.
        /// </summary>
        internal void Initialize()
        {
            using (Timer timer = new Timer("P360Service Initialize"))
            {
                string filePath = RegUtils.GetAcadVerticalPath("PnPCloudConfig.json");
                string dirPath = Path.GetDirectoryName(filePath);

                // The builder's base path is the file's own directory and the JSON file is added
                // by name, so the resolved path decides both where and what is read.
                IConfigurationBuilder builder = new ConfigurationBuilder().SetBasePath(Path.GetDirectoryName(filePath)).AddJsonFile(Path.GetFileName(filePath));
                m_config = builder.Build();

                // Defaults are set before binding: a timeout of -1 ms is the infinite timeout, and
                // RS256 signing is used unless the config section overrides it.
                m_p360Options = new RestClientOptions()
                {
                    Timeout = TimeSpan.FromMilliseconds(-1),
                    UseProxy = true,
                    Authorization = new AuthorizationOptions()
                    {
                        SignerType = RequestSignerType.RS256
                    }
                };

                m_p360ODataOptions = new RestClientOptions()
                {
                    Timeout = TimeSpan.FromMilliseconds(-1),
                    UseProxy = true,
                    Authorization = new AuthorizationOptions()
                    {
                        SignerType = RequestSignerType.RS256
                    }
                };

                // Bind overwrites only properties whose keys appear in the "p360" and "p360data"
                // sections; anything absent keeps the defaults set above.
                m_config.GetSection("p360").Bind(m_p360Options);
                m_config.GetSection("p360data").Bind(m_p360ODataOptions);
            }
        }

        public Autodesk.Plant.P360.Client.IPlantP360Client GetClient(string region, string sessionId)
        {
            // A null or empty region falls back to US, so ("", s) and (US, s) map to the same
            // cache entry.
            if (string.IsNullOrEmpty(region))
            {
                region = US;
            }

            // Unlocked lookup for the common case of an already cached client; the second lookup
            // under _locker covers a client added by another thread in between.
            if (m_p360Clients.ContainsKey(region, sessionId))
            {
                return m_p360Clients[region, sessionId];
            }

            lock (_locker)
            {
                if (m_p360Clients.ContainsKey(region, sessionId))
                {
                    return m_p360Clients[region, sessionId];
                }

                // One header set is shared by both option objects below; the request id is created
                // here once, so it stays the same for every request made through this client's
                // options.
                Dictionary<string, string> defaultHeaders = new Dictionary<string, string>
                {
                    { x_ads_region, region },
                    { session_id_key, GetSessionId(sessionId) },
                    { product_name, ProductInformation.ProductName },
                    { product_version, ProductInformation.ProductVersion },
                    { local_client_id, GenerateLocalClientId() },
                    { x_request_id, $"plant-da-{Guid.NewGuid()}" },
                    { "S3", "true"}
                };

                // A channel name, when present, is sent as a header and also decides whether the
                // new client is cached further down.
                string channelName = CloudDocumentService.GetChannelName();
                if (!string.IsNullOrEmpty(channelName))
                {
                    defaultHeaders.Add("ChannelName", channelName);
                }

                // Fresh option objects are made per client so each gets its own DefaultHeaders;
                // Authorization is assigned from the template object rather than rebuilt.
                Autodesk.Http.RestClientOptions p360Options = new RestClientOptions()
                {
                    Host = m_p360Options.Host,
                    Timeout = m_p360Options.Timeout,
                    UseProxy = m_p360Options.UseProxy,
                    Authorization = m_p360Options.Authorization,
                    DefaultHeaders = defaultHeaders
                };

                Autodesk.Http.RestClientOptions p360ODataOptions = new RestClientOptions()
                {
                    Host = m_p360ODataOptions.Host,
                    Timeout = m_p360ODataOptions.Timeout,
                    UseProxy = m_p360ODataOptions.UseProxy,
                    Authorization = m_p360ODataOptions.Authorization,
                    DefaultHeaders = defaultHeaders
                };

                // Each client gets its own service collection and provider, so its options and
                // token callbacks do not mix with those of other regions or sessions.
                IServiceCollection services = new ServiceCollection();
                services.Configure<PlantP360ThreeLeggedOptions>(options =>
                {
                    options.ProjectThreeLeggedOptions = new PlantP360ProjectThreeLeggedOptions()
                    {
                        RestClientOptions = p360Options,
                        DesktopTokenProvider = (ctx) =>
                        {
                            // The token is fetched synchronously from WebServicesManager and
                            // wrapped in a completed task; invalidation does nothing, so every
                            // refresh goes back to that call.
                            return Task.FromResult<string>(WebServicesManager.Instance.GetOAuth2AccessToken(true));
                        },
                        DesktopTokenInvalidate = () => { }
                    };
                    options.ODataThreeLeggedOptions = new PlantP360ODataThreeLeggedOptions()
                    {
                        RestClientOptions = p360ODataOptions,
                        DesktopTokenProvider = (ctx) =>
                        {
                            return Task.FromResult<string>(WebServicesManager.Instance.GetOAuth2AccessToken(true));
                        },
                        DesktopTokenInvalidate = () => { }
                    };
                });

                // The client registration must come after Configure so the resolved
                // IPlantP360Client sees the three-legged options set above.
                services.AddPlantP360ClientThreeLegged();
                var serviceProvider = services.BuildServiceProvider();

                IPlantP360Client p360Client = serviceProvider.GetService<IPlantP360Client>();

                // Only clients built with a channel name are cached; without one, every call
                // builds and returns a new client.
                if (!string.IsNullOrEmpty(channelName))
                {
                    m_p360Clients.Add(region, sessionId, p360Client);
                }

                return p360Client;
            }
        }

        /// <summary>
        /// Release client associated with given region + session id combination
        /// </summary>
        public void ReleaseClient(string region, string sessionId)
        {
            // Drops the cached client for the pair so the next GetClient call builds a new one
            // with fresh headers.
            m_p360Clients.Remove(region, sessionId);
        }

        /// <summary>
        /// Every static helper goes through Instance, so the first call of any of them triggers
        /// configuration loading and can throw if that fails.
        /// </summary>
        public static async Task<IEnumerable<string>> GetStorageIds(string region, string sessionId, int qty)
        {
            try
            {
                return await Instance.GetClient(region, sessionId).GetSignedStorageIds(qty).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Logs a wrapping exception carrying context, then `throw;` rethrows the original
                // with its stack trace, so callers still see the client's exception type.
                LogUtils.AddExceptionInformationIntoLog(new Exception("Failed to create storage", e));

                throw;
            }
        }

        public static async Task<string> GetStorageId(string region, string sessionId)
        {
            // Requests a single id; yields null if the service returns an empty sequence.
            return (await GetStorageIds(region, sessionId, 1).ConfigureAwait(false)).FirstOrDefault();
        }

        public static async Task<string> RecreateDownloadStorageId(string bucket, string objectKey, string region, string sessionId)
        {
            try
            {
                return await Instance.GetClient(region, sessionId).RecreateDownloadStorageId(bucket, objectKey).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LogUtils.AddExceptionInformationIntoLog(new Exception("Failed to recreate storage", e));
                throw;
            }
        }

        /// <summary>
        /// Returns upload url
        /// </summary>
        public static async Task<string> CreateUploadUrl(
            int parts,
            string region,
            string sessionId)
        {
            try
            {
                // The parts count is passed through unchanged and also written into the log
                // message on failure to help match errors to requests.
                return await Instance.GetClient(region, sessionId).CreateUploadUrl(parts).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LogUtils.AddExceptionInformationIntoLog(new Exception($"Failed to create upload url, parts={parts}", e));

                throw;
            }
        }

        /// <summary>
        /// Same log-and-rethrow pattern as CreateUploadUrl, reusing the existing upload key, bucket
        /// and object key.
        /// </summary>
        public static async Task<string> RecreateUploadUrl(string uploadKey, string bucket, string objectKey, int parts, string region, string sessionId)
        {
            try
            {
                return await Instance.GetClient(region, sessionId).RecreateUploadUrl(uploadKey, bucket, objectKey, parts).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LogUtils.AddExceptionInformationIntoLog(new Exception($"Failed to recreate upload url, parts={parts}", e));

                throw;
            }
        }

        /// <summary>
        /// Get project information.
        /// </summary>
        /// <returns>List of project information.</returns>
        public static async Task<IList<ProjectInfo>> GetProjectsInfo(string region, string sessionId, IEnumerable<string> projectIds, CancellationToken ct = default)
        {
            string queryExpression = null;
            // With no ids the filter stays null, and concatenation below turns it into the bare
            // "?$filter=" string.
            if (projectIds.Count() > 0)
            {
                var prjIds = new List<string>(projectIds);
                // Ids with an "a." prefix are also queried without it, so a link stored either way
                // matches; ["a.12","x"] becomes ["a.12","x","12"].
                prjIds.AddRange(projectIds.Where(p => p.StartsWith("a.", StringComparison.Ordinal)).Select(x=>x.Substring(2)));

                StringBuilder sb = new StringBuilder();
                foreach (string prjId in prjIds)
                {
                    if (sb.Length > 0)
                        sb.Append(" or ");

                    // Single quotes are doubled for OData string literals; the example above
                    // yields "A360_Link/Link eq 'a.12' or A360_Link/Link eq 'x' or A360_Link/Link
                    // eq '12'".
                    sb.Append("A360_Link/Link eq '")
                      .Append(prjId?.Replace("'", "''"))
                      .Append("'");
                }

                queryExpression = sb.ToString();
            }

            IQueryable<ProjectInfo> projects = await Instance.GetClient(region, sessionId).GetProjects(true, "?$filter=" + queryExpression, ct).ConfigureAwait(false);
            foreach (ProjectInfo project in projects)
            {
                // Results are normalized to carry a prefix: a link or hub id starting with neither
                // "a." nor "b." gets "a." added, so "12" becomes "a.12" while "b.7" stays as is.
                if (!project.A360_Link.Link.StartsWith("a.", StringComparison.Ordinal) &&
                    !project.A360_Link.Link.StartsWith("b.", StringComparison.Ordinal))
                {
                    project.A360_Link.Link = "a." + project.A360_Link.Link;
                }
                if (!project.ProjectHubId.StartsWith("a.", StringComparison.Ordinal) &&
                    !project.ProjectHubId.StartsWith("b.", StringComparison.Ordinal))
                {
                    project.ProjectHubId = "a." + project.ProjectHubId;
                }
            }
            return projects.ToList();
        }

        public static async Task<ProjectInfo> GetProjectInfo(string region, string sessionId, string prjid, string bimProjectType = null, CancellationToken ct = default)
        {
            return await Instance.GetClient(region, sessionId).GetProject(prjid, bimProjectType, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Get list of projects item information.
        /// </summary>
        /// <param name="projectId">Project ID</param>
        /// <param name="itemType">Filter by item type</param>
        /// <param name="namePrefix">Filter by items starting name</param>
        /// <returns>List of items information.</returns>
        public static async Task<IList<ProjectItemInfo>> GetProjectItemsInfo(string region, string sessionId, string projectId, string itemType, string namePrefix, CancellationToken ct = default)
        {
            string queryExpression = string.Empty;
            bool hasFilteringType = !string.IsNullOrEmpty(itemType);
            bool hasFilteringName = !string.IsNullOrEmpty(namePrefix);
            if (hasFilteringType || hasFilteringName)
            {
                // The filter is built only when at least one criterion is given; with neither, the
                // empty string is passed and no filter is sent.
                queryExpression += "?$filter=";

                if (hasFilteringType)
                {
                    // Both parts are prefix matches joined by " and "; itemType "Dwg" with
                    // namePrefix "P'1" gives "?$filter=startswith(Type,'Dwg') and
                    // startswith(Name,'P''1')".
                    queryExpression += string.Format("startswith(Type,'{0}')", itemType.Replace("'", "''"));
                    if (hasFilteringName)
                    {
                        queryExpression += " and ";
                    }
                }

                if (hasFilteringName)
                {
                    queryExpression += string.Format("startswith(Name,'{0}')", namePrefix.Replace("'", "''"));
                }
            }

            IQueryable<Document> documents = await Instance.GetClient(region, "GetProjectItemsInfo").GetDocuments(projectId, true, queryExpression, ct).ConfigureAwait(false);
            var info = new List<ProjectItemInfo>();

            foreach (Document document in documents)
            {
                // Copies the service's Document into the caller-facing ProjectItemInfo; lock
                // fields come from document.Lock and Length is narrowed to int by the cast.
                var item = new ProjectItemInfo();
                item.Id = document.Id;
                item.ProjectId = document.ProjectId;
                item.A360Link = document.A360Link;
                item.A360Id = document.StorageUrn;
                item.VersionId = document.VersionUrn;
                item.Type = document.Type;
                item.Name = document.Name;
                item.Length = (int)document.Length;
                item.Sequence = document.Sequence;
                item.Deleted = document.Deleted;
                item.CheckedOutClient = document.Lock.Client;
                item.CheckedOutAt = document.Lock.Date;
                item.CheckedOutBy = document.Lock.User.Name;

                // First revision
                if (document.Revisions.Count > 0)
                {
                    // With any revisions, the first one fills creator, creation, modification,
                    // check-in and comment fields; with a single revision these all describe that
                    // one.
                    Revision firstRevision = document.Revisions.FirstOrDefault();
                    item.Creator = firstRevision.User.Name;
                    item.CreatedAt = (DateTimeOffset)firstRevision.DateModified;
                    item.ModifiedBy = firstRevision.User.Name;
                    item.ModifiedAt = firstRevision.DateModified;
                    item.CheckedInBy = firstRevision.User.Name;
                    item.CheckedInAt = firstRevision.DateSubmitted;
                    item.Comments = firstRevision.Comments;
                }

                // Last revision
                if (document.Revisions.Count > 1)
                {
                    // With two or more revisions the last one overwrites the modification,
                    // check-in and comment fields, while Creator and CreatedAt keep the first
                    // revision's values.
                    Revision lastRevision = document.Revisions.LastOrDefault();
                    item.ModifiedBy = lastRevision.User.Name;
                    item.ModifiedAt = lastRevision.DateModified;
                    item.CheckedInBy = lastRevision.User.Name;
                    item.CheckedInAt = lastRevision.DateSubmitted;
                    item.Comments = lastRevision.Comments;
                }

                info.Add(item);
            }

            return info;
        }

        /// <summary>
        /// Get all dependent/dependency of specific item
        /// </summary>
        /// <param name="itemId">Query item id</param>
        /// <param name="dependsOn">Flag to indicate query "Depends on" or "Dependencies" dataset</param>
        /// <returns>List of project item dependency</returns>
        public static async Task<IList<ProjectItemDependencyInfo>> GetProjectItemDependency(string region, string sessionId, string itemId, bool dependsOn = false, CancellationToken ct = default)
        {
            // dependsOn selects which direction of the dependency relation the client queries for
            // itemId.
            return await Instance.GetClient(region, sessionId).SelectDependency(itemId, dependsOn, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Get list of projects item information from database.
        /// </summary>
        /// <param name="projectId">Project ID</param>
        /// <param name="partName">Project part name</param>
        /// <param name="folderId">Folder ID</param>
        /// <returns>List of items information.</returns>
        public static async Task<IList<ProjectItemDbEntry>> GetProjectDbItemsInfo(string region, string sessionId, string projectId, string partName, string folderId, CancellationToken ct = default)
        {
            return await Instance.GetClient(region, sessionId).GetProjectDbItems(projectId, partName, folderId, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Get list of datasets for the project
        /// </summary>
        /// <returns>list of datasets (name and id) for a project.</returns>
        public static async Task<IEnumerable<DataSetInfo>> GetDataSetsInfo(string region, string sessionId, string projectid, CancellationToken ct = default)
        {
            // Passes null as the second client argument, so no extra dataset selection is applied
            // beyond the project id.
            return await Instance.GetClient(region, sessionId).GetDataSets(projectid, null, ct).ConfigureAwait(false);
        }

        public static async Task<ProjectInfo> DeleteProject(string region, string sessionId, string projectid, CancellationToken ct = default)
        {
            return await Instance.GetClient(region, sessionId).DeleteProject(projectid, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Delete project item dependency.
        /// </summary>
        /// <param name="itemId">Project item id</param>
        /// <param name="ct">Cancel token</param>
        /// <returns>Task awaiter.</returns>
        public static async Task DeleteProjectItemDependency(string region, string sessionId, string itemId, CancellationToken ct = default)
        {
            await Instance.GetClient(region, sessionId).DeleteDependency(itemId, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks out project.
        /// </summary>
        /// <param name="projectId">Project ID</param>
        /// <returns>Checkout results.</returns>
        public static async Task<CheckOutProjectItemsInfo> CheckOutProjectV2(string region, string sessionId, string projectId, Autodesk.ProcessPower.P360.Data.SyncMetadataV2 syncInfo, CancellationToken ct = default)
        {
            return await Instance.GetClient(region, sessionId).CheckOutProject(projectId, syncInfo, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks out project items.
        /// </summary>
        /// <param name="projectId">Project ID</param>
        /// <returns>Checkout results.</returns>
        public static async Task<CheckOutProjectItemsInfo> CheckOutProjectItemsV2(string region, string sessionId, string projectId, Autodesk.ProcessPower.P360.Data.SyncMetadataV2 syncInfo, CancellationToken ct = default)
        {
            return await Instance.GetClient(region, sessionId).CheckOutProjectItemsV2(projectId, syncInfo, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Checks in project.
        /// </summary>
        /// <returns>Task with process results.</returns>
        public static async Task<P360Response> CheckInProjectV2(string region, string sessionId, Autodesk.ProcessPower.P360.Data.SyncMetadataV2 syncInfo, CancellationToken ct = default)
        {
            // Stamps the caller's syncInfo in place with local time in round-trip "o" format
            // before sending, so the same object carries that time afterwards.
            syncInfo.HeliumEventTime = DateTime.Now.ToString("o");
            CheckInResultV2 result = await Instance.GetClient(region, sessionId).CheckInProject(syncInfo, ct).ConfigureAwait(false);
            // Repackages the client's CheckInResultV2 into the response type callers expect,
            // taking items and conflicts from result.Result and the id from result.
            return new CheckInProjectV2Response()
            {
                ProjectItemsInfo = result.Result.ItemsInfo,
                ConflictsInfo = result.Result.ConflictsInfo,
                Id = result.Id
            };
        }

        /// <summary>
        /// Check in project items.
        /// </summary>
        /// <returns>List of project items information.</returns>
        public static async Task<P360Response> CheckInProjectItemsV2(string region, string sessionId, Autodesk.ProcessPower.P360.Data.SyncMetadataV2 syncInfo, CancellationToken ct = default)
        {
            // Same stamping and repackaging as CheckInProjectV2, but through the item-level
            // check-in call.
            syncInfo.HeliumEventTime = DateTime.Now.ToString("o");
            CheckInResultV2 result = await Instance.GetClient(region, sessionId).CheckInProjectItemsV2(syncInfo, ct).ConfigureAwait(false);
            return new CheckInProjectItemsV2Response()
            {
                ProjectItemsInfo = result.Result.ItemsInfo,
                ConflictsInfo = result.Result.ConflictsInfo,
                Id = result.Id
            };
        }

        /// <summary>
        /// Audit the project.
        /// </summary>
        /// <returns>List of problem items.</returns>
        public static async Task<ProjectServiceJob> AuditProject(string region, string sessionId, string projectId, string projectPart, bool bFix, bool bUpload, CancellationToken ct = default)
        {
            ProjectServiceJob job;
            // With no part name the whole project is audited and bUpload is used; with a part name
            // only that part is audited and bUpload is not passed.
            if (string.IsNullOrEmpty(projectPart))
                job = await Instance.GetClient(region, sessionId).AuditProject(projectId, bFix, bUpload, ct).ConfigureAwait(false);
            else
                job = await Instance.GetClient(region, sessionId).AuditProjectPart(projectId, projectPart, bFix, ct).ConfigureAwait(false);

            return job;
        }


        /// <summary>
        /// Upload project and get job ID.
        /// </summary>
        /// <returns>Job information.</returns>
        public static async Task<ProjectServiceJob> UploadProjectV2(string region, string sessionId, CreateProjectMetadataV2 createData, CancellationToken ct = default)
        {
            return await Instance.GetClient(region, sessionId).UploadProject(createData, ct).ConfigureAwait(false);
        }

        /// <summary>
        /// Add project item dependencies.
        /// </summary>
        /// <param name="itemId">Project item id</param>
        /// <param name="dependencies">Project item dependencies</param>
        /// <returns>Response</returns>
        public static async Task<P360Response> AddProjectItemDependency(string region, string sessionId, string itemId, List<ProjectItemDependencyInfo> dependencies, CancellationToken ct = default)
        {
            // The client call's result is not used; callers receive an empty
            // AddProjectItemDependencyResponse once the call completes without throwing.
            await Instance.GetClient(region, sessionId).AddItemDependency(itemId, dependencies, ct).ConfigureAwait(false);
            return new AddProjectItemDependencyResponse();
        }

        /// <summary>
        /// Get project data.
        /// </summary>
        /// <returns>Project data.</returns>
        public static async Task<ProjectDataResponse> GetProjectData(string region, string sessionId, string projectId, CancellationToken ct = default)
        {
            return await Instance.GetClient(region, sessionId).GetProjectData(projectId, ct).ConfigureAwait(false);
        }

        public static async Task<Tuple<int, int>> GetAutogenValue(string region, string sessionId, string projectId, string partName, string propertyName, string drawingGuid, CancellationToken ct = default)
        {
            var response = await Instance.GetClient(region, sessionId).GetAutogenValue(projectId, partName, propertyName, drawingGuid, ct);
            // Returns the current autogen value and its increment as (Value, Increment).
            return new Tuple<int, int>(response.Value, response.Increment);
        }

        public static async Task<Tuple<int, int, long>> GetAutogenNextValue(string region, string sessionId, string projectId, string partName, string propertyName, string drawingGuid, int currentValue, CancellationToken ct = default)
        {
            var response = await Instance.GetClient(region, sessionId).GetAutogenNextValue(projectId, partName, propertyName, drawingGuid, currentValue, ct);
            // Sends the caller's current value and returns (Value, Increment, Timestamp) from the
            // service's answer.
            return new Tuple<int, int, long>(response.Value, response.Increment, response.Timestamp);
        }

        public static async Task<bool> IsTagUnique(string region, string sessionId, string projectId, string partName, string tag, CancellationToken ct = default)
        {
            var response = await Instance.GetClient(region, sessionId).IsTagUnique(projectId, partName, tag, ct);
            // IsTagUnique, ReserveTag and UpdateReservedTag all report the service's IsUnique flag
            // as their result.
            return response.IsUnique;
        }

        public static async Task<bool> ReserveTag(string region, string sessionId, string projectId, string partName, string tag, CancellationToken ct = default)
        {
            var response = await Instance.GetClient(region, sessionId).ReserveTag(projectId, partName, tag, ct);
            return response.IsUnique;
        }

        public static async Task<bool> UpdateReservedTag(string region, string sessionId, string projectId, string partName, string tag, string oldTag, CancellationToken ct = default)
        {
            // Passes both the new tag and oldTag so the service can replace the earlier
            // reservation with the new one.
            var response = await Instance.GetClient(region, sessionId).UpdateReservedTag(projectId, partName, tag, oldTag, ct);
            return response.IsUnique;
        }

        public static async Task DeleteReservedTag(string region, string sessionId, string projectId, string partName, string tag, CancellationToken ct = default)
        {
            await Instance.GetClient(region, sessionId).DeleteReservedTag(projectId, partName, tag, ct);
        }

        internal static void EnsureSuccess(HttpResponseMessage message)
        {
            // Any non-2xx status becomes a P360WebResponseException that keeps the whole response
            // for callers to inspect.
            if (!message.IsSuccessStatusCode)
            {
                throw new P360WebResponseException(message);
            }
        }
    }

    /// <summary>
    /// P360 Web response exception
    /// </summary>
    public class P360WebResponseException : Exception
    {

        /// <summary>
        /// The base constructor gets no message; Message is overridden below to read the response's
        /// reason phrase.
        /// </summary>
        public P360WebResponseException(HttpResponseMessage message)
        {
            this.Response = message;
        }

        /// <summary>
        /// Message is read from the stored response each time, so replacing Response changes the
        /// reported message.
        /// </summary>
        public override string Message => this.Response.ReasonPhrase;

        /// <summary>
        /// Web response
        /// </summary>
        public HttpResponseMessage Response { get; set; }
    }

}
