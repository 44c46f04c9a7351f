using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Plant.Common.Entities;
using Autodesk.ProcessPower.P360.Data;

namespace Autodesk.Plant.P360.Client
{
  public interface IPlantP360ProjectClient : IDisposable
  {
    Task<List<ProjectItemDbEntry>> GetProjectDbItems(string projectId, string part = null, string folderId = null, CancellationToken ctx = default);

    Task<ProjectServiceJob> UploadProject(CreateProjectMetadataV2 projectMetaData, CancellationToken ctx = default);
    
    Task<ProjectDataResponse> GetProjectData(string projectId, CancellationToken ctx = default);
    
    Task<ProjectInfo> DeleteProject(string projectId, CancellationToken ctx = default);

    Task<CheckInResultV2> CheckInProject(SyncMetadataV2 syncInfo, CancellationToken ctx = default);
    
    Task<CheckOutProjectItemsInfo> CheckOutProject(string projectId, SyncMetadataV2 syncInfo, CancellationToken ctx = default);

    Task<CheckInResultV2> CheckInProjectItemsV2(SyncMetadataV2 syncInfo, CancellationToken ctx = default);

    Task<CheckOutProjectItemsInfo> CheckOutProjectItemsV2(string projectId, SyncMetadataV2 syncInfo, CancellationToken ctx = default);

    /// <summary>
    /// dependsOn defaults to false. The dependency methods are keyed by item id alone, and
    /// DeleteDependency returns no value.
    /// </summary>
    Task<List<ProjectItemDependencyInfo>> SelectDependency(string itemId, bool dependsOn = false, CancellationToken ctx = default);

    Task<List<ProjectItemDependencyInfo>> AddItemDependency(string itemId, List<ProjectItemDependencyInfo> dependencyInfo, CancellationToken ctx = default);

    Task DeleteDependency(string itemId,CancellationToken ctx = default);

    /// <summary>
    /// qty defaults to 1, so a call without it asks for a single id.
    /// </summary>
    Task<List<string>> GetSignedStorageIds(int qty = 1, CancellationToken ctx = default);

    Task<string> RecreateDownloadStorageId(string bucket, string objectKey, CancellationToken ctx = default);

    Task<string> CreateUploadUrl(int parts, CancellationToken ctx = default);

    /// <summary>
    /// Like the download variant, this takes the bucket and object key of an existing object, plus
    /// the upload key and a part count as CreateUploadUrl does.
    /// </summary>
    Task<string> RecreateUploadUrl(string uploadKey, string bucket, string objectKey, int parts, CancellationToken ctx = default);

    Task<ProjectServiceJob> AuditProject(string pid, bool bFix, bool bUpload, CancellationToken ctx = default);

    Task<ProjectServiceJob> AuditProjectPart(string pid, string part, bool bFix, CancellationToken ctx = default);

    Task<AutogenValueResponse> GetAutogenValue(string projectId, string partName, string propertyName, string drawingGuid, CancellationToken ctx = default);
    /// <summary>
    /// Takes the current value on top of the GetAutogenValue arguments.
    /// </summary>
    Task<AutogenValueResponse> GetAutogenNextValue(string projectId, string partName, string propertyName, string drawingGuid, int currentValue, CancellationToken ctx = default);
    Task<TagResponse> IsTagUnique(string projectId, string partName, string tag, CancellationToken ctx = default);
    /// <summary>
    /// Tag calls are keyed by project, part name and tag; UpdateReservedTag also takes the previous
    /// tag, and DeleteReservedTag returns no value.
    /// </summary>
    Task<TagResponse> ReserveTag(string projectId, string partName, string tag, CancellationToken ctx = default);
    Task<TagResponse> UpdateReservedTag(string projectId, string partName, string tag, string oldTag, CancellationToken ctx = default);
    Task DeleteReservedTag(string projectId, string partName, string tag, CancellationToken ctx = default);
  }
}
