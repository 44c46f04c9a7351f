/*
 * Combines a project client and an OData client behind one IPlantP360Client. Each public member
 * forwards its arguments and cancellation token unchanged to one of the two inner clients and
 * returns that client's task directly, without awaiting, so results and exceptions are exactly
 * those of the inner call. The instance owns both inner clients, and disposing it disposes each of
 * them once. A static Newtonsoft serializer, configured to swallow errors, is also held at type
 * level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Autodesk.ProcessPower.P360.Data;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Common.JsonHelpers;
using Autodesk.Plant.Common.OdataHelpers;
using System.IO;
using Autodesk.Http;
using System.Text.Json.Nodes;

namespace Autodesk.Plant.P360.Client
{
    /// <summary>
    /// Apart from the disposed flag it keeps no state, and it adds no caching, validation or retry
    /// of its own around the forwarded calls.
    /// </summary>
    public class PlantP360Client: IPlantP360Client
    {

        private readonly IPlantP360ProjectClient _projectClient;
        private readonly IPlantP360ODataClient _oDataClient;
        private readonly ILogger<PlantP360Client> _logger;
        private bool _disposedValue;

        /// <summary>
        /// Stores the three dependencies without null checks. A null client surfaces as a
        /// NullReferenceException only when a member that uses it, or Dispose, is called.
        /// </summary>
        public PlantP360Client(IPlantP360ProjectClient projectClient, IPlantP360ODataClient oDataClient, ILogger<PlantP360Client> logger)
        {
            this._projectClient = projectClient;
            this._oDataClient = oDataClient;
            this._logger = logger;
        }

        /// <summary>
        /// The flag makes repeated calls no-ops, and the inner clients are disposed only when
        /// disposing is true. If the project client's Dispose throws, the OData client is not
        /// disposed and the flag stays false, so a later call tries both again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _projectClient.Dispose();
                    _oDataClient.Dispose();
                }

                _disposedValue = true;
            }
        }

        /// <summary>
        /// Passes true so that both owned clients are released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }


        #region IPlantProjectClient

        /// <summary>
        /// GetProjectDbItems - List all files in a project.
        /// </summary>
        /// <param name="projectId">identifier of the project.</param>
        /// <param name="part">the RelPath upto (not including) the last forward/backslash.</param>
        /// <param name="folderId">id of the folder that we are interested in</param>
        /// <returns>an array of ProjectItemDbEntry.</returns>
        /// <exception cref="RestException"></exception>
        public Task<List<ProjectItemDbEntry>> GetProjectDbItems(string projectId, string part = null, string folderId = null, CancellationToken ctx = default) => 
            _projectClient.GetProjectDbItems(projectId, part, folderId, ctx);

        /// <summary>
        /// Hands the metadata to the project client and returns its job object unchanged; no job
        /// tracking happens here.
        /// </summary>
        public Task<ProjectServiceJob> UploadProject(CreateProjectMetadataV2 projectMetaData, CancellationToken ctx = default) =>
             _projectClient.UploadProject(projectMetaData, ctx);

        public Task<ProjectDataResponse> GetProjectData(string projectId, CancellationToken ctx = default) =>
            _projectClient.GetProjectData(projectId, ctx);

        public Task<ProjectInfo> DeleteProject(string projectId, CancellationToken ctx = default) =>
            _projectClient.DeleteProject(projectId, ctx);

        /// <summary>
        /// CheckInProject and CheckInProjectItemsV2 take the same SyncMetadataV2 and return the
        /// same type but call different inner methods. Choosing one over the other selects the
        /// inner client's operation, not anything decided in this class.
        /// </summary>
        public Task<CheckInResultV2> CheckInProject(SyncMetadataV2 syncInfo, CancellationToken ctx = default) =>
            _projectClient.CheckInProject(syncInfo, ctx);

        /// <summary>
        /// The checkout pair mirrors the check-in pair: the same inputs and result type, but a
        /// different inner method is called.
        /// </summary>
        public Task<CheckOutProjectItemsInfo> CheckOutProject(string projectId, SyncMetadataV2 syncInfo, CancellationToken ctx = default) =>
            _projectClient.CheckOutProject(projectId, syncInfo, ctx);

        public Task<CheckInResultV2> CheckInProjectItemsV2(SyncMetadataV2 syncInfo, CancellationToken ctx = default) =>
            _projectClient.CheckInProjectItemsV2(syncInfo, ctx);

        public Task<CheckOutProjectItemsInfo> CheckOutProjectItemsV2(string projectId, SyncMetadataV2 syncInfo, CancellationToken ctx = default) =>
            _projectClient.CheckOutProjectItemsV2(projectId,syncInfo, ctx);

        /// <summary>
        /// dependsOn defaults to false and is passed through as given; what each value selects is
        /// decided by the project client.
        /// </summary>
        public Task<List<ProjectItemDependencyInfo>> SelectDependency(string itemId, bool dependsOn = false, CancellationToken ctx = default) =>
            _projectClient.SelectDependency(itemId, dependsOn, ctx);

        public Task<List<ProjectItemDependencyInfo>> AddItemDependency(string itemId, List<ProjectItemDependencyInfo> dependencyInfo, CancellationToken ctx = default) =>
            _projectClient.AddItemDependency(itemId, dependencyInfo, ctx);

        /// <summary>
        /// Returns a bare Task, so completion without an exception is the only success signal.
        /// </summary>
        public Task DeleteDependency(string itemId, CancellationToken ctx = default) =>
            _projectClient.DeleteDependency(itemId, ctx);

        /// <summary>
        /// qty defaults to 1 and is forwarded without a range check, so zero or negative values
        /// reach the project client as they are.
        /// </summary>
        public Task<List<string>> GetSignedStorageIds(int qty = 1, CancellationToken ctx = default) =>
            _projectClient.GetSignedStorageIds(qty, ctx);

        public Task<string> RecreateDownloadStorageId(string bucket, string objectKey, CancellationToken ctx = default) =>
            _projectClient.RecreateDownloadStorageId(bucket, objectKey, ctx);

        /// <summary>
        /// parts is forwarded unchecked, as in RecreateUploadUrl, which also carries the upload
        /// key, bucket and object key.
        /// </summary>
        public Task<string> CreateUploadUrl(int parts, CancellationToken ctx = default) =>
            _projectClient.CreateUploadUrl(parts, ctx);

        public Task<string> RecreateUploadUrl(string uploadKey, string bucket, string objectKey, int parts, CancellationToken ctx = default) =>
            _projectClient.RecreateUploadUrl(uploadKey, bucket, objectKey, parts, ctx);

        /// <summary>
        /// bFix and bUpload are forwarded as given. AuditProjectPart takes a part name in place of
        /// bUpload.
        /// </summary>
        public Task<ProjectServiceJob> AuditProject(string pid, bool bFix, bool bUpload, CancellationToken ctx = default) =>
            _projectClient.AuditProject(pid, bFix, bUpload, ctx);

        public Task<ProjectServiceJob> AuditProjectPart(string pid, string part, bool bFix, CancellationToken ctx = default) =>
            _projectClient.AuditProjectPart(pid, part, bFix, ctx);

        public Task<AutogenValueResponse> GetAutogenValue(string projectId, string partName, string propertyName, string drawingGuid, CancellationToken ctx = default) =>
            _projectClient.GetAutogenValue(projectId, partName, propertyName, drawingGuid, ctx);

        /// <summary>
        /// currentValue is passed along unchanged; any computation of the next value happens in the
        /// project client.
        /// </summary>
        public Task<AutogenValueResponse> GetAutogenNextValue(string projectId, string partName, string propertyName, string drawingGuid, int currentValue, CancellationToken ctx = default) =>
            _projectClient.GetAutogenNextValue(projectId, partName, propertyName, drawingGuid, currentValue, ctx);

        /// <summary>
        /// The tag methods all take project, part and tag and return the project client's response
        /// as is.
        /// </summary>
        public Task<TagResponse> IsTagUnique(string projectId, string partName, string tag, CancellationToken ctx = default) =>
            _projectClient.IsTagUnique(projectId, partName, tag, ctx);

        public Task<TagResponse> ReserveTag(string projectId, string partName, string tag, CancellationToken ctx = default) =>
            _projectClient.ReserveTag(projectId, partName, tag, ctx);

        public Task<TagResponse> UpdateReservedTag(string projectId, string partName, string tag, string oldTag, CancellationToken ctx = default) =>
            _projectClient.UpdateReservedTag(projectId, partName, tag, oldTag, ctx);

        /// <summary>
        /// Like DeleteDependency, this returns a bare Task with no result to inspect.
        /// </summary>
        public Task DeleteReservedTag(string projectId, string partName, string tag, CancellationToken ctx = default) =>
            _projectClient.DeleteReservedTag(projectId, partName, tag, ctx);

        #endregion

        /// <summary>
        /// The error handler marks every serialization error as handled, so Newtonsoft skips the
        /// member or item that failed and carries on instead of throwing. Malformed input therefore
        /// yields partly populated objects rather than an exception.
        /// </summary>
        private static JsonSerializerSettings json_setting = new JsonSerializerSettings()
        {
            Error = (o, arg) =>
            {
                arg.ErrorContext.Handled = true;
            }
        };

        /// <summary>
        /// Built once per type from json_setting, so it shares that error-swallowing behavior.
        /// </summary>
        private static JsonSerializer jsonSerializer = JsonSerializer.Create(json_setting);

        #region IPlantODataClient

        /// <summary>
        /// List all dataSets
        /// </summary>
        /// <param name="projectId">identifier of the project</param>
        /// <exception cref="RestException"></exception>
        public Task<IQueryable<DataSetInfo>> GetDataSets(string projectId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetDataSets(projectId, oDataQueryOptions, ctx);


        /// <summary>
        /// oDataQueryOptions defaults to null and is forwarded as given; how a query string is
        /// applied is up to the OData client.
        /// </summary>
        public Task<DataSetInfo> GetDataSet(string projectId, string dataSetId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetDataSet(projectId, dataSetId, oDataQueryOptions, ctx);

        /// <summary>
        /// GetTables and GetTable take no query options, unlike the data set and row calls.
        /// </summary>
        public Task<IQueryable<Table>> GetTables(string projectId, string dataSetId, CancellationToken ctx = default) =>
            _oDataClient.GetTables(projectId, dataSetId, ctx);
        
        public Task<Table> GetTable(string projectId, string dataSetId, string tableId, CancellationToken ctx = default) =>
            _oDataClient.GetTable(projectId, dataSetId, tableId, ctx);

        /// <summary>
        /// Returns the inner client's IQueryable without enumerating it, so any further LINQ a
        /// caller applies runs against whatever backs that queryable.
        /// </summary>
        public Task<IQueryable<Row>> GetRows(string projectId, string dataSetId, string tableId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetRows(projectId, dataSetId, tableId, oDataQueryOptions, ctx);
        
        public Task<Row> GetRow(string projectId, string dataSetId, string tableId, string rowId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetRow(projectId, dataSetId, tableId, rowId, oDataQueryOptions, ctx);

        /// <summary>
        /// isGetAll defaults to false and is forwarded unchanged, as in GetProjects.
        /// </summary>
        public Task<IQueryable<Document>> GetDocuments(string projectId, bool isGetAll = false, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetDocuments(projectId, isGetAll, oDataQueryOptions, ctx);
        
        public Task<Document> GetDocument(string projectId, string documentId, CancellationToken ctx = default) =>
            _oDataClient.GetDocument(projectId, documentId, ctx);

        public Task<PnIdDataSetInfo> GetPnIdDataSetInfo(string projectId, string dataSetId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetPnIdDataSetInfo(projectId, dataSetId, oDataQueryOptions, ctx);

        public Task<IQueryable<PnIdLineGroup>> GetLineGroups(string projectId, string dataSetId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetLineGroups(projectId, dataSetId, oDataQueryOptions, ctx);

        public Task<PnIdLineGroup> GetLineGroup(string projectId, string dataSetId, string lineGroupId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetLineGroup(projectId, dataSetId, lineGroupId, oDataQueryOptions, ctx);

        public Task<IQueryable<PnIdLine>> GetLines(string projectId, string dataSetId, string lineGroupId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetLines(projectId, dataSetId, lineGroupId, oDataQueryOptions, ctx);

        public Task<PnIdLine> GetLine(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetLine(projectId, dataSetId, lineGroupId, lineId, oDataQueryOptions, ctx);

        /// <summary>
        /// The start, inline and end part lookups take the same four identifiers and differ only in
        /// which inner method they call.
        /// </summary>
        public Task<IQueryable<PnIdPart>> GetStartParts(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetStartParts(projectId, dataSetId, lineGroupId, lineId, oDataQueryOptions, ctx);

        public Task<IQueryable<PnIdPart>> GetInlineParts(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetInlineParts(projectId, dataSetId, lineGroupId, lineId, oDataQueryOptions, ctx);

        public Task<IQueryable<PnIdPart>> GetEndParts(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetEndParts(projectId, dataSetId, lineGroupId, lineId, oDataQueryOptions, ctx);

        /// <summary>
        /// Returns an ICollection rather than the IQueryable used by the other list calls, and
        /// takes no query options.
        /// </summary>
        public Task<ICollection<Row>> GetPartIdsOfPnIDLineGroups(string projectId, string dataSetId, CancellationToken ctx = default) =>
            _oDataClient.GetPartIdsOfPnIDLineGroups(projectId, dataSetId, ctx);

        public Task<IQueryable<ProjectInfo>> GetProjects(bool isGetAll = false, string oDataQueryOptions = null, CancellationToken ctx = default) =>
            _oDataClient.GetProjects(isGetAll, oDataQueryOptions, ctx);

        /// <summary>
        /// bimProjType defaults to null and is forwarded. This call goes to the OData client, while
        /// DeleteProject, which also returns ProjectInfo, goes to the project client.
        /// </summary>
        public Task<ProjectInfo> GetProject(string projectId, string bimProjType = null, CancellationToken ctx = default) =>
            _oDataClient.GetProject(projectId, bimProjType, ctx);
        #endregion
    }
}
