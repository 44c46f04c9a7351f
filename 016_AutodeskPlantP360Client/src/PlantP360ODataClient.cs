// Written for the first commit's missing class that PlantP360ODataClientFactory news up: the OData (read) side of the
// project-collaboration service. Entities are addressed by OData keys (Projects('id')/DataSets('id')/...), collections
// come as {"value": [...], "@odata.nextLink": ...} pages, as 044's GetProjectsInfoRequest reads them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http.Fluent;
using Autodesk.Http.Fluent.Implementation;
using Autodesk.Plant.Common.Exceptions;
using Autodesk.Plant.Common.JsonHelpers;
using Autodesk.Plant.Common.OdataHelpers;
using Autodesk.ProcessPower.P360.Data;
using Microsoft.Extensions.Logging;

namespace Autodesk.Plant.P360.Client
{
    /// <summary>
    /// Every public query follows one shape: check the ids, build a path as an array of segments,
    /// then read one entity through GetEntity or a list through GetCollection. Lists are returned
    /// as AsQueryable over an in-memory List, so further LINQ on them runs locally, not on the
    /// service. The client disposes the rest client it is given.
    /// </summary>
    internal class PlantP360ODataClient : IPlantP360ODataClient, IDisposable
    {
        readonly IFluentRestClient _restClient;
        readonly ILogger<PlantP360ODataClient> _logger;
        /// <summary>
        /// Set on the first Dispose so later calls do not dispose the rest client again.
        /// </summary>
        bool _disposedValue;

        public PlantP360ODataClient(IFluentRestClient restClient, ILogger<PlantP360ODataClient> logger)
        {
            _restClient = restClient;
            _logger = logger;
        }

        /// <summary>
        /// Same reading as the project client's: a PlantException body is kept as the inner error,
        /// else the body text (or the reason phrase) is the message.
        /// </summary>
        public async Task<FluentRestException> ExceptionMarshaller(HttpResponseMessage response)
        {
            // Successful responses yield no exception object; only failing ones are turned into
            // one.
            if (response.IsSuccessStatusCode)
                return null;

            var content = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            // With no content, or a body that PlantException.ToObject cannot read as an error, the
            // code falls through to the plain message form below.
            var exception = content == null ? null : PlantException.ToObject(content);
            if (exception != null)
                return new FluentRestException(response.StatusCode, response.ReasonPhrase, exception);
            // An empty body falls back to the reason phrase; for example, a 404 with no body
            // carries whatever reason text the server sent.
            return new FluentRestException(response.StatusCode, string.IsNullOrEmpty(content) ? response.ReasonPhrase : content);
        }

        /// <summary>
        /// In the shown class only Dispose() calls this, always with true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _restClient.Dispose();
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        // An OData key segment: Projects('id'), the quotes in the id doubled.
        static string Key(string entitySet, string id) => $"{entitySet}('{id.Replace("'", "''")}')";

        /// <summary>
        /// Paths are segment arrays that each deeper helper extends: LinePath("p", "d", "g", "l")
        /// gives Projects('p'), PnIdDataSets('d'), LineGroups('g'), Lines('l'), added to the
        /// request one fragment at a time.
        /// </summary>
        static string[] ProjectPath(string projectId) => new[] { Key("Projects", projectId) };

        static string[] DataSetPath(string projectId, string dataSetId) => ProjectPath(projectId).Append(Key("DataSets", dataSetId)).ToArray();

        /// <summary>
        /// Same project prefix as DataSetPath but under the PnIdDataSets entity set, which all
        /// line-group, line and part paths build on.
        /// </summary>
        static string[] PnIdDataSetPath(string projectId, string dataSetId) => ProjectPath(projectId).Append(Key("PnIdDataSets", dataSetId)).ToArray();

        static string[] LineGroupPath(string projectId, string dataSetId, string lineGroupId) =>
            PnIdDataSetPath(projectId, dataSetId).Append(Key("LineGroups", lineGroupId)).ToArray();

        static string[] LinePath(string projectId, string dataSetId, string lineGroupId, string lineId) =>
            LineGroupPath(projectId, dataSetId, lineGroupId).Append(Key("Lines", lineId)).ToArray();

        /// <summary>
        /// Sends a GET for the path fragments in order, appends the query (null sends none) and
        /// returns the body text; a failing status is raised as the exception ExceptionMarshaller
        /// builds. requestName is passed to BuildRequest and used in the debug log.
        /// </summary>
        async Task<string> GetStringAsync(string requestName, IEnumerable<string> path, string query, CancellationToken ctx)
        {
            var request = _restClient.BuildRequest(requestName).GET;
            foreach (var fragment in path)
                request = request.AddPathFragment(fragment);
            var resp = await request.AddRelativeUrl(query ?? string.Empty)
                                    .SendingNoBody
                                    .WithExceptionOnFailure(ExceptionMarshaller)
                                    .GetResponseAsStringAsync(ctx)
                                    .ConfigureAwait(false);
            return resp.Body;
        }

        async Task<T> GetEntity<T>(string requestName, IEnumerable<string> path, string oDataQueryOptions, CancellationToken ctx)
        {
            // ODataHelper combines the query options onto an empty base, then JsonHelper
            // deserializes the whole body as T.
            var json = await GetStringAsync(requestName, path, ODataHelper.WithQueryOptions(string.Empty, oDataQueryOptions), ctx).ConfigureAwait(false);
            return JsonHelper.GetObjectFromString<T>(json);
        }

        /// <summary>
        /// The first page of a collection, or with getAll every page: each next link's query is sent
        /// again on the same path.
        /// </summary>
        async Task<List<T>> GetCollection<T>(string requestName, string[] path, string oDataQueryOptions, bool getAll, CancellationToken ctx)
        {
            var json = await GetStringAsync(requestName, path, ODataHelper.WithQueryOptions(string.Empty, oDataQueryOptions), ctx).ConfigureAwait(false);
            // Reads the first page's items and its next link.
            var items = ODataHelper.GetODataListFromString<T>(json, out var nextLink);
            // Without getAll the next link is ignored and only the first page is returned.
            while (getAll && !string.IsNullOrEmpty(nextLink))
            {
                // Only the part of a next link from '?' on is used, resent on the original path
                // with its host and path ignored: for ...?$skiptoken=50 the next request is the
                // same path plus ?$skiptoken=50. The first call's options only carry over if the
                // link repeats them, and pages are appended in the order received.
                var queryStart = nextLink.IndexOf('?');
                json = await GetStringAsync(requestName, path, queryStart < 0 ? string.Empty : nextLink.Substring(queryStart), ctx).ConfigureAwait(false);
                items.AddRange(ODataHelper.GetODataListFromString<T>(json, out nextLink));
            }

            // The logger may be null; the count is the total over all fetched pages.
            _logger?.LogDebug("{Request}: {Count} items", requestName, items.Count);
            return items;
        }

        /// <summary>
        /// Only the first page is returned; GetTables and GetPartIdsOfPnIDLineGroups always fetch
        /// every page, GetDocuments and GetProjects follow the caller's flag, and the other lists
        /// stop after one page.
        /// </summary>
        public async Task<IQueryable<DataSetInfo>> GetDataSets(string projectId, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            // A bare segment without a key names the whole collection under the project.
            var path = ProjectPath(projectId).Append("DataSets").ToArray();
            return (await GetCollection<DataSetInfo>("GetDataSets", path, oDataQueryOptions, false, ctx).ConfigureAwait(false)).AsQueryable();
        }

        public Task<DataSetInfo> GetDataSet(string projectId, string dataSetId, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            Check.IsNotNullOrWhitespace(dataSetId, nameof(dataSetId));
            return GetEntity<DataSetInfo>("GetDataSet", DataSetPath(projectId, dataSetId), oDataQueryOptions, ctx);
        }

        public async Task<IQueryable<Table>> GetTables(string projectId, string dataSetId, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            Check.IsNotNullOrWhitespace(dataSetId, nameof(dataSetId));
            var path = DataSetPath(projectId, dataSetId).Append("Tables").ToArray();
            // Tables are always fetched in full, with no query options.
            return (await GetCollection<Table>("GetTables", path, null, true, ctx).ConfigureAwait(false)).AsQueryable();
        }

        public Task<Table> GetTable(string projectId, string dataSetId, string tableId, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            Check.IsNotNullOrWhitespace(dataSetId, nameof(dataSetId));
            Check.IsNotNullOrWhitespace(tableId, nameof(tableId));
            // GetEntity accepts any sequence, so the appended path needs no ToArray here, unlike
            // the GetCollection calls.
            return GetEntity<Table>("GetTable", DataSetPath(projectId, dataSetId).Append(Key("Tables", tableId)), null, ctx);
        }

        public async Task<IQueryable<Row>> GetRows(string projectId, string dataSetId, string tableId, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            Check.IsNotNullOrWhitespace(dataSetId, nameof(dataSetId));
            Check.IsNotNullOrWhitespace(tableId, nameof(tableId));
            var path = DataSetPath(projectId, dataSetId).Append(Key("Tables", tableId)).Append("Rows").ToArray();
            return (await GetCollection<Row>("GetRows", path, oDataQueryOptions, false, ctx).ConfigureAwait(false)).AsQueryable();
        }

        public Task<Row> GetRow(string projectId, string dataSetId, string tableId, string rowId, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            Check.IsNotNullOrWhitespace(dataSetId, nameof(dataSetId));
            Check.IsNotNullOrWhitespace(tableId, nameof(tableId));
            Check.IsNotNullOrWhitespace(rowId, nameof(rowId));
            var path = DataSetPath(projectId, dataSetId).Append(Key("Tables", tableId)).Append(Key("Rows", rowId));
            return GetEntity<Row>("GetRow", path, oDataQueryOptions, ctx);
        }

        public async Task<IQueryable<Document>> GetDocuments(string projectId, bool isGetAll = false, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            var path = ProjectPath(projectId).Append("Documents").ToArray();
            return (await GetCollection<Document>("GetDocuments", path, oDataQueryOptions, isGetAll, ctx).ConfigureAwait(false)).AsQueryable();
        }

        public Task<Document> GetDocument(string projectId, string documentId, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            Check.IsNotNullOrWhitespace(documentId, nameof(documentId));
            return GetEntity<Document>("GetDocument", ProjectPath(projectId).Append(Key("Documents", documentId)), null, ctx);
        }

        public Task<PnIdDataSetInfo> GetPnIdDataSetInfo(string projectId, string dataSetId, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            Check.IsNotNullOrWhitespace(dataSetId, nameof(dataSetId));
            return GetEntity<PnIdDataSetInfo>("GetPnIdDataSetInfo", PnIdDataSetPath(projectId, dataSetId), oDataQueryOptions, ctx);
        }

        public async Task<IQueryable<PnIdLineGroup>> GetLineGroups(string projectId, string dataSetId, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            Check.IsNotNullOrWhitespace(dataSetId, nameof(dataSetId));
            var path = PnIdDataSetPath(projectId, dataSetId).Append("LineGroups").ToArray();
            return (await GetCollection<PnIdLineGroup>("GetLineGroups", path, oDataQueryOptions, false, ctx).ConfigureAwait(false)).AsQueryable();
        }

        public Task<PnIdLineGroup> GetLineGroup(string projectId, string dataSetId, string lineGroupId, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(lineGroupId, nameof(lineGroupId));
            return GetEntity<PnIdLineGroup>("GetLineGroup", LineGroupPath(projectId, dataSetId, lineGroupId), oDataQueryOptions, ctx);
        }

        public async Task<IQueryable<PnIdLine>> GetLines(string projectId, string dataSetId, string lineGroupId, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(lineGroupId, nameof(lineGroupId));
            var path = LineGroupPath(projectId, dataSetId, lineGroupId).Append("Lines").ToArray();
            return (await GetCollection<PnIdLine>("GetLines", path, oDataQueryOptions, false, ctx).ConfigureAwait(false)).AsQueryable();
        }

        public Task<PnIdLine> GetLine(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(lineId, nameof(lineId));
            return GetEntity<PnIdLine>("GetLine", LinePath(projectId, dataSetId, lineGroupId, lineId), oDataQueryOptions, ctx);
        }

        /// <summary>
        /// The three part lists differ only in kind, which GetParts uses both as the last path
        /// segment and in the request name; for example, StartParts gives
        /// .../Lines('l')/StartParts, sent as GetStartParts.
        /// </summary>
        public Task<IQueryable<PnIdPart>> GetStartParts(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            GetParts("StartParts", projectId, dataSetId, lineGroupId, lineId, oDataQueryOptions, ctx);

        public Task<IQueryable<PnIdPart>> GetInlineParts(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            GetParts("InlineParts", projectId, dataSetId, lineGroupId, lineId, oDataQueryOptions, ctx);

        public Task<IQueryable<PnIdPart>> GetEndParts(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            GetParts("EndParts", projectId, dataSetId, lineGroupId, lineId, oDataQueryOptions, ctx);

        async Task<IQueryable<PnIdPart>> GetParts(string kind, string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions, CancellationToken ctx)
        {
            Check.IsNotNullOrWhitespace(lineId, nameof(lineId));
            var path = LinePath(projectId, dataSetId, lineGroupId, lineId).Append(kind).ToArray();
            return (await GetCollection<PnIdPart>("Get" + kind, path, oDataQueryOptions, false, ctx).ConfigureAwait(false)).AsQueryable();
        }

        /// <summary>
        /// Unlike the other lists, this returns the List itself, after reading every page of
        /// LineGroupPartIds.
        /// </summary>
        public async Task<ICollection<Row>> GetPartIdsOfPnIDLineGroups(string projectId, string dataSetId, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            Check.IsNotNullOrWhitespace(dataSetId, nameof(dataSetId));
            var path = PnIdDataSetPath(projectId, dataSetId).Append("LineGroupPartIds").ToArray();
            return await GetCollection<Row>("GetPartIdsOfPnIDLineGroups", path, null, true, ctx).ConfigureAwait(false);
        }

        public async Task<IQueryable<ProjectInfo>> GetProjects(bool isGetAll = false, string oDataQueryOptions = null, CancellationToken ctx = default)
        {
            // The top-level collection path is the single segment Projects, with no project key.
            return (await GetCollection<ProjectInfo>("GetProjects", new[] { "Projects" }, oDataQueryOptions, isGetAll, ctx).ConfigureAwait(false)).AsQueryable();
        }

        public Task<ProjectInfo> GetProject(string projectId, string bimProjType = null, CancellationToken ctx = default)
        {
            Check.IsNotNullOrWhitespace(projectId, nameof(projectId));
            // bimProjType is escaped and passed as the query options, so "a b" becomes
            // bimProjType=a%20b; null or empty sends no extra query.
            var query = string.IsNullOrEmpty(bimProjType) ? null : "bimProjType=" + Uri.EscapeDataString(bimProjType);
            return GetEntity<ProjectInfo>("GetProject", ProjectPath(projectId), query, ctx);
        }
    }
}
