/*
 * Asynchronous queries over P360 data: projects, documents, datasets with their tables and rows,
 * and P&ID line groups, lines and their parts. Entities are addressed by a chain of ids: project,
 * then dataset, then table or line group, then row or line. The list methods therefore supply the
 * ids that the single-item methods need. Every method accepts a cancellation token that defaults
 * to none, and most take an optional OData query-options string that defaults to null. The
 * interface extends IDisposable, so holders dispose the client when done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.ProcessPower.P360.Data;

namespace Autodesk.Plant.P360.Client
{
  public interface IPlantP360ODataClient : IDisposable
  {
    Task<IQueryable<DataSetInfo>> GetDataSets(string projectId, string oDataQueryOptions = null, CancellationToken ctx = default);

    Task<DataSetInfo> GetDataSet(string projectId, string dataSetId, string oDataQueryOptions = null, CancellationToken ctx = default);

    /// <summary>
    /// Unlike most of their siblings, the table methods take no OData query-options string.
    /// </summary>
    Task<IQueryable<Table>> GetTables(string projectId, string dataSetId, CancellationToken ctx = default);

    Task<Table> GetTable(string projectId, string dataSetId, string tableId, CancellationToken ctx = default);

    Task<IQueryable<Row>> GetRows(string projectId, string dataSetId, string tableId, string oDataQueryOptions = null,
      CancellationToken ctx = default);

    Task<Row> GetRow(string projectId, string dataSetId, string tableId, string rowId, string oDataQueryOptions = null,
      CancellationToken ctx = default);
    
    Task<IQueryable<Document>> GetDocuments(string projectId, bool isGetAll = false, string oDataQueryOptions = null, CancellationToken ctx = default);
    
    Task<Document> GetDocument(string projectId, string documentId, CancellationToken ctx = default);

    Task<PnIdDataSetInfo> GetPnIdDataSetInfo(string projectId, string dataSetId, string oDataQueryOptions = null, CancellationToken ctx = default);

    Task<IQueryable<PnIdLineGroup>> GetLineGroups(string projectId, string dataSetId, string oDataQueryOptions = null, CancellationToken ctx = default);

    Task<PnIdLineGroup> GetLineGroup(string projectId, string dataSetId, string lineGroupId, string oDataQueryOptions = null, CancellationToken ctx = default);

    Task<IQueryable<PnIdLine>> GetLines(string projectId, string dataSetId, string lineGroupId, string oDataQueryOptions = null, CancellationToken ctx = default);

    Task<PnIdLine> GetLine(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default);

    /// <summary>
    /// The start, inline and end part queries share one signature; the method chosen alone decides
    /// which part position is requested.
    /// </summary>
    Task<IQueryable<PnIdPart>> GetStartParts(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default);

    Task<IQueryable<PnIdPart>> GetInlineParts(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default);

    Task<IQueryable<PnIdPart>> GetEndParts(string projectId, string dataSetId, string lineGroupId, string lineId, string oDataQueryOptions = null, CancellationToken ctx = default);

    /// <summary>
    /// Returns an ICollection rather than an IQueryable, and takes no query options.
    /// </summary>
    Task<ICollection<Row>> GetPartIdsOfPnIDLineGroups(string projectId, string dataSetId, CancellationToken ctx = default);

    Task<IQueryable<ProjectInfo>> GetProjects(bool isGetAll = false, string oDataQueryOptions = null, CancellationToken ctx = default);

    Task<ProjectInfo> GetProject(string projectId, string bimProjType = null, CancellationToken ctx = default);
  }
}
