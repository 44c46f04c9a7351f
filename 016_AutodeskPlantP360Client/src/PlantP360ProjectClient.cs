using Autodesk.Http.Fluent.Implementation;
using Autodesk.ProcessPower.P360.Data;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Autodesk.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http.Fluent;
using Autodesk.Plant.Common.Entities;
using Autodesk.Plant.Common.Exceptions;

namespace Autodesk.Plant.P360.Client
{
    internal class PlantP360ProjectClient : IPlantP360ProjectClient, IDisposable
    {
        /// <summary>
        /// Shared by every request method. Dispose(bool) disposes it, so this instance takes
        /// ownership of the client passed to the constructor, and the client should not be shared
        /// with another owner.
        /// </summary>
        readonly IFluentRestClient _restClient;
        readonly ILogger<PlantP360ProjectClient> _logger;
        /// <summary>
        /// Set on the first disposal so that later Dispose calls skip disposing the rest client
        /// again.
        /// </summary>
        bool _disposedValue;

        public PlantP360ProjectClient(IFluentRestClient restClient,
                                  ILogger<PlantP360ProjectClient> logger)
        {
            this._restClient = restClient;
            this._logger = logger;
        }

        /// <summary>
        /// Error translator passed to WithExceptionOnFailure by every request. It returns null for
        /// a success status, and otherwise builds a FluentRestException from the richest detail it
        /// can find in the body. It first tries a structured PlantException. Failing that, it tries
        /// the "Message" value of a flat JSON object, then the raw body text, and finally the
        /// response's reason phrase.
        /// </summary>
        public async Task<FluentRestException> ExceptionMarshaller(HttpResponseMessage response)
        {
            // A null result means no exception for a successful status.
            if (response.IsSuccessStatusCode)
                return null;

            var content = default(string);
            // With no content object, content stays null and the final return falls back to
            // ReasonPhrase.
            if (null != response.Content)
            {
                try
                {
                    content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // A body that PlantException.ToObject recognises is wrapped whole, so the
                    // caller gets the structured exception instead of a plain message string.
                    var exception = PlantException.ToObject(content);
                    if (exception != null)
                        return new FluentRestException(response.StatusCode,
                                                       response.ReasonPhrase,
                                                       exception);
                    else
                    {
                        // Fallback for a JSON object of string values. With body {"Message":"Not
                        // found"} the message becomes "Not found". A JSON object without a
                        // "Message" key leaves content as the raw body text. A body that is not
                        // such an object makes DeserializeObject throw, and the catch below
                        // handles it.
                        var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);

                        if (dict != null && dict.TryGetValue("Message", out string message))
                            content = message;
                    }
                }
                catch
                {
                    // Any failure while reading or parsing the body clears content, so the error
                    // still surfaces, carrying the reason phrase instead of a partly parsed body.
                    content = null;
                }
            }

            // Empty or null content falls back to ReasonPhrase. For example, a 500 with an empty
            // body yields an exception whose message is the status reason phrase.
            return new FluentRestException(response.StatusCode,
                                           string.IsNullOrEmpty(content) ?
                                           response.ReasonPhrase :
                                           content);
        }

        /// <summary>
        /// Standard dispose pattern. The flag makes repeated calls harmless, and the managed rest
        /// client is only disposed when called with disposing true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // Only the public Dispose reaches here, and it always passes true.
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

        /// <summary>
        /// Lists the database entries of a project, optionally narrowed by part and folder. The
        /// result is the deserialized list from the response body.
        /// </summary>
        public async Task<List<ProjectItemDbEntry>> GetProjectDbItems(string id,
                                                    string part = null,
                                                    string folderId = null,
                                                    CancellationToken ctx = default)
        {
            // The error label is "projectId", not the parameter name id, so validation messages
            // name the project.
            Check.IsGuid(id, "projectId");
            // QueryItem receives a condition that is false for null, empty or whitespace values.
            // With part "X" and folderId null, only the part flag is true, so only part is sent as
            // a query item.
            var resp = await _restClient.BuildRequest("GetProjectDbItems")
                                  .GET
                                  .AddPathFragment("ProjectDbItemsInfo")
                                  .AddPathFragment(id)
                                  .QueryItem(!String.IsNullOrWhiteSpace(part), "part", part)
                                  .QueryItem(!String.IsNullOrWhiteSpace(folderId), "folderId", folderId)
                                  .SendingNoBody
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<List<ProjectItemDbEntry>>(ctx)
                                  .ConfigureAwait(false);

            // The body is returned as deserialized. The method itself adds no null or empty
            // handling.
            return resp.Body;
        }

        /// <summary>
        /// Its Error handler marks every serialization error as handled, so Newtonsoft skips the
        /// failing member and carries on instead of throwing.
        /// </summary>
        private static JsonSerializerSettings json_setting = new JsonSerializerSettings
        {
            Error = ((object o, Newtonsoft.Json.Serialization.ErrorEventArgs arg) =>
            {
                // Handled = true is what suppresses the exception for the erroring member.
                arg.ErrorContext.Handled = true;
            })
           
        };
        /// <summary>
        /// Built once from json_setting and held in a static field, so every instance shares this
        /// error-tolerant serializer.
        /// </summary>
        static JsonSerializer jsonSerializer = JsonSerializer.Create(json_setting);
  
        /// <summary>
        /// Posts the whole project metadata and returns the job object from the response body.
        /// Validation runs from the outer object inward, so a null metadata or ProjectInfo is
        /// reported before any of their fields are read.
        /// </summary>
        public async Task<ProjectServiceJob> UploadProject(CreateProjectMetadataV2 projectMetaData, CancellationToken ctx = default)
        {
            Check.IsNotNull(projectMetaData, nameof(projectMetaData));
            var projectInfo = projectMetaData.ProjectInfo;
            Check.IsNotNull(projectInfo, nameof(projectInfo));
            // The hub id must have the form "b." followed by a GUID, as enforced by CheckId.
            CheckHubId(projectInfo.ProjectHubId, nameof(projectInfo.ProjectHubId));
            // The linked host project id uses the same "b."+GUID rule, reported under the label
            // "BimProjectId".
            CheckBIMProjectId(projectInfo.A360_Link.Link, "BimProjectId");
            // The folder URN goes through two checks: a URN check, then a non-blank check.
            Check.IsUrn(projectInfo.ProjectFolderUrn, nameof(projectInfo.ProjectFolderUrn), true);
            Check.IsNotNullOrWhitespace(projectInfo.ProjectFolderUrn, nameof(projectInfo.ProjectFolderUrn));

            // The metadata object is serialized as the JSON body of a POST to ProjectData.
            var resp = await _restClient.BuildRequest("UploadProject")
                              .POST
                              .AddPathFragment("ProjectData")
                              .SendingJsonBody(projectMetaData)
                              .WithExceptionOnFailure(ExceptionMarshaller)
                              .GetResponseAsync<ProjectServiceJob>(ctx)
                              .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// Reads one project by GUID from ProjectData/{projectId}.
        /// </summary>
        public async Task<ProjectDataResponse> GetProjectData(string projectId, CancellationToken ctx = default)
        {
            Check.IsGuid(projectId, nameof(projectId));

            var resp = await _restClient.BuildRequest("GetProjectData")
                                  .GET
                                  .AddPathFragment("ProjectData")
                                  .AddPathFragment(projectId)
                                  .SendingNoBody
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<ProjectDataResponse>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// A DELETE on the same ProjectData/{projectId} path. The response body is deserialized as
        /// a ProjectInfo and returned.
        /// </summary>
        public async Task<ProjectInfo> DeleteProject(string projectId, CancellationToken ctx = default)
        {
            Check.IsGuid(projectId, nameof(projectId));

            var resp = await _restClient.BuildRequest("DeleteProject")
                                  .DELETE
                                  .AddPathFragment("ProjectData")
                                  .AddPathFragment(projectId)
                                  .SendingNoBody
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<ProjectInfo>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

       
        /// <summary>
        /// Posts sync metadata to CheckInProject after checking that the project id is a GUID.
        /// </summary>
        public async Task<CheckInResultV2> CheckInProject(SyncMetadataV2 syncInfo, CancellationToken ctx = default)
        {
            Check.IsNotNull(syncInfo, nameof(syncInfo));
            Check.IsGuid(syncInfo.ProjectId, nameof(syncInfo.ProjectId));
            // Each item's CloudId is validated only when it is non-blank, so items with an empty
            // CloudId pass (see CheckCloudMasterId).
            syncInfo.Items.ForEach(i => CheckCloudMasterId(i.CloudId, nameof(i.CloudId)));

            var resp = await _restClient.BuildRequest("CheckInProject")
                                  .POST
                                  .AddPathFragment("CheckInProject")
                                  .SendingJsonBody(syncInfo)
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<CheckInResultV2>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

        

        /// <summary>
        /// Posts sync metadata to CheckOutProject/{projectId} and returns the checked-out item
        /// info.
        /// </summary>
        public async Task<CheckOutProjectItemsInfo> CheckOutProject(string projectId, SyncMetadataV2 syncInfo,
                                                                   CancellationToken ctx = default)
        {
            Check.IsGuid(projectId, nameof(projectId));
            Check.IsNotNull(syncInfo, nameof(syncInfo));
            Check.IsGuid(syncInfo.ProjectId, nameof(projectId));
            // The path id and the body's ProjectId must name the same project. The comparison
            // ignores case, so GUIDs that differ only in letter case match.
            Check.IsTrue(syncInfo.ProjectId.Equals(projectId, StringComparison.OrdinalIgnoreCase), nameof(projectId),
                            syncInfo.ProjectId, new Exception("projectId inconsistent"));

            // Items are checked the same way as for check-in, and only non-blank CloudIds are
            // checked.
            syncInfo.Items.ForEach(i => CheckCloudMasterId(i.CloudId, nameof(i.CloudId)));
         
            var resp = await _restClient.BuildRequest("CheckOutProject")
                                  .POST
                                  .AddPathFragment("CheckOutProject")
                                  .AddPathFragment(projectId)
                                  .SendingJsonBody(syncInfo)
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<CheckOutProjectItemsInfo>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

     



     
        /// <summary>
        /// Item-level check-in. It validates the part type and each item's ids and URNs before
        /// posting to CheckInProjectItems.
        /// </summary>
        public async Task<CheckInResultV2> CheckInProjectItemsV2(SyncMetadataV2 syncInfo, CancellationToken ctx = default)
        {
            Check.IsNotNull(syncInfo, nameof(syncInfo));
            Check.IsGuid(syncInfo.ProjectId, nameof(syncInfo.ProjectId));

            // The part type is optional here and is only validated when non-empty.
            // CheckOutProjectItemsV2 validates it unconditionally.
            if (!String.IsNullOrEmpty(syncInfo.ProjectPartType))
            {
                Check.IsValidPartName(syncInfo.ProjectPartType, nameof(syncInfo.ProjectPartType));
            }

            syncInfo.Items.ForEach(i => {
                CheckCloudMasterId(i.CloudId, nameof(i.CloudId));

                // Items whose ItemType is exactly "DATABASE" skip the storage URN check. The
                // comparison is case-sensitive, so "database" is still checked.
                if (i.ItemType != "DATABASE")
                {
                    Check.IsUrn(i.StorageUrn, nameof(i.StorageUrn), true);
                }
                // Item, version and parent folder URNs are checked for every item, whatever its
                // type.
                Check.IsUrn(i.ItemUrn, nameof(i.ItemUrn), true);
                Check.IsUrn(i.VersionUrn, nameof(i.VersionUrn), true);
                Check.IsUrn(i.ParentFolderUrn, nameof(i.ParentFolderUrn), true);
            });

            var resp = await _restClient.BuildRequest("CheckInProjectItemsV2")
                                  .POST
                                  .AddPathFragment("CheckInProjectItems")
                                  .SendingJsonBody(syncInfo)
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<CheckInResultV2>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// Item-level check-out. It applies the same project id rules as CheckOutProject, plus a
        /// required part type and per-item URN checks, and posts to
        /// CheckOutProjectItems/{projectId}.
        /// </summary>
        public async Task<CheckOutProjectItemsInfo> CheckOutProjectItemsV2(string projectId, SyncMetadataV2 syncInfo,
                                                                   CancellationToken ctx = default)
        {
            Check.IsNotNull(syncInfo, nameof(syncInfo));
            Check.IsGuid(projectId, nameof(projectId));
            Check.IsGuid(syncInfo.ProjectId, nameof(projectId));
            Check.IsTrue(syncInfo.ProjectId.Equals(projectId, StringComparison.OrdinalIgnoreCase), nameof(projectId),
                            syncInfo.ProjectId, new Exception("projectId inconsistent"));

            // Called unconditionally, unlike in check-in, so a null or empty ProjectPartType goes
            // to IsValidPartName.
            Check.IsValidPartName(syncInfo.ProjectPartType, nameof(syncInfo.ProjectPartType));

            // Unlike check-in, StorageUrn is not checked on check-out.
            syncInfo.Items.ForEach(i => { CheckCloudMasterId(i.CloudId, nameof(i.CloudId)); 
                                Check.IsUrn(i.ItemUrn, nameof(i.ItemUrn), true);
                                Check.IsUrn(i.VersionUrn, nameof(i.VersionUrn), true);
                                Check.IsUrn(i.ParentFolderUrn, nameof(i.ParentFolderUrn), true);
            });

            var resp = await _restClient.BuildRequest("CheckOutProjectItemsV2")
                                  .POST
                                  .AddPathFragment("CheckOutProjectItems")
                                  .AddPathFragment(projectId)
                                  .SendingJsonBody(syncInfo)
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<CheckOutProjectItemsInfo>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }


        /// <summary>
        /// Reads dependency records for one item. The dependsOn flag travels as an HTTP header
        /// rather than a query item.
        /// </summary>
        public async Task<List<ProjectItemDependencyInfo>> SelectDependency(string itemId, bool dependsOn = false,
                                                                CancellationToken ctx = default)
        {
            Check.IsGuid(itemId, nameof(itemId));

            // WithHeader sends dependsOn as a header value, so it does not appear in the URL.
            var resp = await _restClient.BuildRequest("SelectDependency")
                                  .GET
                                  .AddPathFragment("ProjectItemDependency")
                                  .AddPathFragment(itemId)
                                  .SendingNoBody
                                  .WithHeader("dependsOn", dependsOn)
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<List<ProjectItemDependencyInfo>>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }


        /// <summary>
        /// Posts dependency records for an item and returns the list from the response body.
        /// </summary>
        public async Task<List<ProjectItemDependencyInfo>> AddItemDependency(string itemId, List<ProjectItemDependencyInfo> dependencyInfo,
                                                               CancellationToken ctx = default)
        {
            Check.IsGuid(itemId, nameof(itemId));
            Check.IsNotNull(dependencyInfo, nameof(dependencyInfo));
            // The list must contain at least one entry.
            Check.IsTrue(dependencyInfo.Any(), nameof(dependencyInfo));

            // Within each record, ItemId, DependsOn and RefId may be blank but must be GUIDs when
            // present, while DependencyType must be non-blank.
            dependencyInfo.ForEach(d => { CheckCloudMasterId(d.ItemId, nameof(d.ItemId));
                                CheckCloudMasterId(d.DependsOn, nameof(d.DependsOn));
                                CheckCloudMasterId(d.RefId, nameof(d.RefId));
                                Check.IsNotNullOrWhitespace(d.DependencyType, nameof(d.DependencyType));
                                });

            var resp = await _restClient.BuildRequest("AddItemDependency")
                                  .POST
                                  .AddPathFragment("ProjectItemDependency")
                                  .AddPathFragment(itemId)
                                  .SendingJsonBody(dependencyInfo)
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<List<ProjectItemDependencyInfo>>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// Removes the dependencies of one item. It uses SendAsync, so no response body is read or
        /// returned.
        /// </summary>
        public async Task DeleteDependency(string itemId,  CancellationToken ctx = default)
        {
            Check.IsGuid(itemId, nameof(itemId));

             // Failure still surfaces through ExceptionMarshaller, since it is registered before
             // SendAsync.
             await _restClient.BuildRequest("DeleteDependency")
                                  .DELETE
                                  .AddPathFragment("ProjectItemDependency")
                                  .AddPathFragment(itemId)
                                  .SendingNoBody
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .SendAsync(ctx)
                                  .ConfigureAwait(false);
        }

        /// <summary>
        /// Asks the service for qty storage ids, 1 by default. No range check is made here, so zero
        /// or negative values are sent as given.
        /// </summary>
        public async Task<List<string>> GetSignedStorageIds(int qty = 1, CancellationToken ctx = default)
        {
            // The count goes out as the qty query item on the Storage path.
            var resp = await _restClient.BuildRequest("GetSignedStorageIds")
                                  .GET
                                  .AddPathFragment("Storage")
                                  .QueryItem("qty",qty)            
                                  .SendingNoBody
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<List<string>>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// Builds Storage/bucket/{bucket}/object/{objectKey} and returns the response body as a raw
        /// string without JSON deserialization. Neither argument is validated before it is used as
        /// a path fragment.
        /// </summary>
        public async Task<string> RecreateDownloadStorageId(string bucket, string objectKey, CancellationToken ctx = default)
        {
            // The literal fragments "bucket" and "object" separate the two values, so they are
            // always sent in that order.
            var resp = await _restClient.BuildRequest("RecreateDownloadStorageId")
                                  .GET
                                  .AddPathFragment("Storage")
                                  .AddPathFragment("bucket")
                                  .AddPathFragment(bucket)
                                  .AddPathFragment("object")
                                  .AddPathFragment(objectKey)
                                  .SendingNoBody
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsStringAsync(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// Requests an upload URL for the given part count from Storage/upload and returns the body
        /// text unparsed.
        /// </summary>
        public async Task<string> CreateUploadUrl(int parts, CancellationToken ctx = default)
        {
            var resp = await _restClient.BuildRequest("CreateUploadUrl")
                                  .GET
                                  .AddPathFragment("Storage")
                                  .AddPathFragment("upload")
                                  .QueryItem("parts", parts)
                                  .SendingNoBody
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsStringAsync(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// Adds uploadKey, then bucket and objectKey, between the literal fragments of the
        /// Storage/upload path, sends parts as a query item, and returns the raw body text.
        /// </summary>
        public async Task<string> RecreateUploadUrl(string uploadKey, string bucket, string objectKey, int parts, CancellationToken ctx = default)
        {
            var resp = await _restClient.BuildRequest("RecreateUploadUrl")
                                  .GET
                                  .AddPathFragment("Storage")
                                  .AddPathFragment("upload")
                                  .AddPathFragment(uploadKey)
                                  .AddPathFragment("bucket")
                                  .AddPathFragment(bucket)
                                  .AddPathFragment("object")
                                  .AddPathFragment(objectKey)
                                  .QueryItem("parts", parts)
                                  .SendingNoBody
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsStringAsync(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// Starts an audit of the whole project and returns the job from the response body.
        /// </summary>
        public async Task<ProjectServiceJob> AuditProject(string pid, bool bFix, bool bUpload, CancellationToken ctx = default)
        {
            Check.IsGuid(pid, "projectId");

            // Both flags become path segments via bool.ToString, so bFix true and bUpload false
            // give Projects/{pid}/Audit/True/False.
            var resp = await _restClient.BuildRequest("AuditProject")
                                  .POST
                                  .AddPathFragment("Projects")
                                  .AddPathFragment(pid)
                                  .AddPathFragment("Audit")
                                  .AddPathFragment(bFix.ToString())
                                  .AddPathFragment(bUpload.ToString())
                                  .SendingNoBody
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<ProjectServiceJob>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// Audits one project part, and its only flag is bFix.
        /// </summary>
        public async Task<ProjectServiceJob> AuditProjectPart(string pid, string part, bool bFix,CancellationToken ctx = default)
        {
            Check.IsGuid(pid, "projectId");
            Check.IsValidPartName(part, nameof(part));
            // Produces Projects/{pid}/ProjectPart/{part}/Audit/{True|False}, with the flag text
            // coming from bool.ToString.
            var resp = await _restClient.BuildRequest("AuditProjectPart")
                                  .POST
                                  .AddPathFragment("Projects")
                                  .AddPathFragment(pid)
                                  .AddPathFragment("ProjectPart")
                                  .AddPathFragment(part)
                                  .AddPathFragment("Audit")
                                  .AddPathFragment(bFix.ToString())
                                  .SendingNoBody
                                  .WithExceptionOnFailure(ExceptionMarshaller)
                                  .GetResponseAsync<ProjectServiceJob>(ctx)
                                  .ConfigureAwait(false);

            return resp.Body;
        }

        #region autogen
        public async Task<AutogenValueResponse> GetAutogenValue(string projectId, string partName, string propertyName, string drawingGuid, CancellationToken ctx = default)
        {
            Check.IsGuid(projectId, nameof(projectId));
            Check.IsValidPartName(partName, nameof(partName));
            Check.IsNotNullOrWhitespace(propertyName, nameof(propertyName));
            Check.IsNotNullOrWhitespace(drawingGuid, nameof(drawingGuid));

            // CurrentValue is fixed at -1 for this read. GetAutogenNextValue sends the caller's
            // value instead.
            var req = new AutogenValueRequest(){ PropertyName = propertyName, DrawingGuid = drawingGuid, CurrentValue = -1};

            // Uses GET with the request object sent as a JSON body.
            var resp = await _restClient.BuildRequest("GetAutogenValue")
                                    .GET
                                    .AddPathFragment("projects")
                                    .AddPathFragment(projectId)
                                    .AddPathFragment("projectpart")
                                    .AddPathFragment(partName)
                                    .AddPathFragment("autogenValue")
                                    .SendingJsonBody(req)
                                    .WithExceptionOnFailure(ExceptionMarshaller)
                                    .GetResponseAsync<AutogenValueResponse>(ctx)
                                    .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// Posts the caller's current value to nextAutogenValue and returns the service's response,
        /// which is built the same way as GetAutogenValue apart from the verb and path.
        /// </summary>
        public async Task<AutogenValueResponse> GetAutogenNextValue(string projectId, string partName, string propertyName, string drawingGuid, int currentValue, CancellationToken ctx = default)
        {
            Check.IsGuid(projectId, nameof(projectId));
            Check.IsValidPartName(partName, nameof(partName));
            Check.IsNotNullOrWhitespace(propertyName, nameof(propertyName));
            Check.IsNotNullOrWhitespace(drawingGuid, nameof(drawingGuid));

            // The caller's currentValue is carried in the body alongside the property and drawing
            // ids.
            var req = new AutogenValueRequest(){ PropertyName = propertyName, DrawingGuid = drawingGuid, CurrentValue = currentValue};

            var resp = await _restClient.BuildRequest("GetAutogenNextValue")
                                    .POST
                                    .AddPathFragment("projects")
                                    .AddPathFragment(projectId)
                                    .AddPathFragment("projectpart")
                                    .AddPathFragment(partName)
                                    .AddPathFragment("nextAutogenValue")
                                    .SendingJsonBody(req)
                                    .WithExceptionOnFailure(ExceptionMarshaller)
                                    .GetResponseAsync<AutogenValueResponse>(ctx)
                                    .ConfigureAwait(false);

            return resp.Body;
        }

        #endregion

        #region tag
        /// <summary>
        /// Checks a tag against the project part. It shares the path
        /// projects/{id}/projectpart/{part}/tag with ReserveTag, UpdateReservedTag and
        /// DeleteReservedTag, and only the HTTP verb distinguishes the four operations.
        /// </summary>
        public async Task<TagResponse> IsTagUnique(string projectId, string partName, string tag, CancellationToken ctx = default)
        {
            Check.IsGuid(projectId, nameof(projectId));
            Check.IsValidPartName( partName, nameof(partName));
            Check.IsNotNullOrWhitespace( tag, nameof(tag));

            // The tag travels in a JSON body even though the verb is GET.
            var req = new TagRequest(){ Value = tag };

            var resp = await _restClient.BuildRequest("IsTagUnique")
                                    .GET
                                    .AddPathFragment("projects")
                                    .AddPathFragment(projectId)
                                    .AddPathFragment("projectpart")
                                    .AddPathFragment(partName)
                                    .AddPathFragment("tag")
                                    .SendingJsonBody(req)
                                    .WithExceptionOnFailure(ExceptionMarshaller)
                                    .GetResponseAsync<TagResponse>(ctx)
                                    .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// POST on the shared tag path with the tag in the body.
        /// </summary>
        public async Task<TagResponse> ReserveTag(string projectId, string partName, string tag, CancellationToken ctx = default)
        {
            Check.IsGuid(projectId, nameof(projectId));
            Check.IsValidPartName( partName, nameof(partName));
            Check.IsNotNullOrWhitespace( tag, nameof(tag));

            var req = new TagRequest(){ Value = tag };

            var resp = await _restClient.BuildRequest("ReserveTag")
                                    .POST
                                    .AddPathFragment("projects")
                                    .AddPathFragment(projectId)
                                    .AddPathFragment("projectpart")
                                    .AddPathFragment(partName)
                                    .AddPathFragment("tag")
                                    .SendingJsonBody(req)
                                    .WithExceptionOnFailure(ExceptionMarshaller)
                                    .GetResponseAsync<TagResponse>(ctx)
                                    .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// PUT on the shared tag path. Both the new and the old tag must be non-blank.
        /// </summary>
        public async Task<TagResponse> UpdateReservedTag(string projectId, string partName, string tag, string oldTag, CancellationToken ctx = default)
        {
            Check.IsGuid(projectId, nameof(projectId));
            Check.IsValidPartName( partName, nameof(partName));
            Check.IsNotNullOrWhitespace( tag, nameof(tag));
            Check.IsNotNullOrWhitespace( oldTag, nameof(oldTag));

            // UpdateTagRequest carries the new value together with OldValue, the tag being
            // replaced.
            var req = new UpdateTagRequest(){ Value = tag, OldValue = oldTag };

            var resp = await _restClient.BuildRequest("UpdateReservedTag")
                                    .PUT
                                    .AddPathFragment("projects")
                                    .AddPathFragment(projectId)
                                    .AddPathFragment("projectpart")
                                    .AddPathFragment(partName)
                                    .AddPathFragment("tag")
                                    .SendingJsonBody(req)
                                    .WithExceptionOnFailure(ExceptionMarshaller)
                                    .GetResponseAsync<TagResponse>(ctx)
                                    .ConfigureAwait(false);

            return resp.Body;
        }

        /// <summary>
        /// DELETE on the shared tag path with the tag in a JSON body. It uses SendAsync, so nothing
        /// is returned.
        /// </summary>
        public async Task DeleteReservedTag(string projectId, string partName, string tag, CancellationToken ctx = default)
        {
            Check.IsGuid(projectId, nameof(projectId));
            Check.IsValidPartName( partName, nameof(partName));
            Check.IsNotNullOrWhitespace( tag, nameof(tag));

            var req = new TagRequest() { Value = tag };

            // Errors still go through ExceptionMarshaller even though no response body is read.
            await _restClient.BuildRequest("DeleteReservedTag")
                                    .DELETE
                                    .AddPathFragment("projects")
                                    .AddPathFragment(projectId)
                                    .AddPathFragment("projectpart")
                                    .AddPathFragment(partName)
                                    .AddPathFragment("tag")
                                    .SendingJsonBody(req)
                                    .WithExceptionOnFailure(ExceptionMarshaller)
                                    .SendAsync(ctx)
                                    .ConfigureAwait(false);
        }
  
        #endregion tag
        /// <summary>
        /// Applies the prefix-plus-GUID rule with prefix "plant.".
        /// </summary>
        void CheckPlantProjectId(string plantProjectId)
        {
            CheckId(plantProjectId, nameof(plantProjectId), "plant.");
        }

        /// <summary>
        /// Hub ids use the "b." prefix.
        /// </summary>
        void CheckHubId(string hubId, string argumentName)
        {
            CheckId(hubId, argumentName, "b.");
        }

        /// <summary>
        /// Host project ids also use the "b." prefix, the same rule as hub ids.
        /// </summary>
        void CheckBIMProjectId(string hostProjectId, string argumentName)
        {
            CheckId(hostProjectId, argumentName, "b.");
        }

        /// <summary>
        /// Shared id rule: a non-blank value that starts with the given prefix (any letter case)
        /// and has exactly one dot, followed by a GUID. For example, "B.&lt;guid&gt;" passes for
        /// prefix "b.", while "b.x.&lt;guid&gt;" splits into three pieces and fails the count
        /// check.
        /// </summary>
        void CheckId(string Id, string argumentName, string prefix)
        {
            // The blank check runs first because StartsWith would throw on a null Id.
            Check.IsNotNullOrWhitespace(Id, argumentName);
            // The comparison ignores case, so "B." satisfies prefix "b.".
            Check.IsTrue(Id.StartsWith(prefix, StringComparison.OrdinalIgnoreCase), argumentName, Id);

            // Splitting on '.' assumes the prefix has exactly one dot and it is at its end, as
            // with "b." and "plant.".
            var items = Id.Split('.');
            // Exactly two pieces means a single dot. This rejects extra dots anywhere in the id.
            Check.IsTrue(items.Count() == 2, argumentName);
            // Only the text after the dot is checked as a GUID.
            Check.IsGuid(items[1], argumentName);
        }

        /// <summary>
        /// Optional-id rule used for cloud and dependency ids. Blank values are accepted as they
        /// are, and only present values must be GUIDs.
        /// </summary>
        void CheckCloudMasterId(string Id, string argumentName)
        {
            // Null, empty and whitespace-only ids skip validation entirely.
            if (!String.IsNullOrWhiteSpace(Id))
            {
                Check.IsGuid(Id, argumentName);
            }
        }
    }
}
