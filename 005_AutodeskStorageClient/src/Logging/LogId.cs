/*
 * Identifies each logged storage operation by the string on its LoggingId attribute. That string
 * matches the member name for every member except OneShotUpload and Download.
 */
namespace Autodesk.Storage.Client.Logging
{
    public enum LogId
    {
        [LoggingId("CreateBucket")]
        CreateBucket,
        [LoggingId("DeleteBucket")]
        DeleteBucket,
        [LoggingId("GetBucketDetails")]
        GetBucketDetails,
        [LoggingId("GetObjectDetails")]
        GetObjectDetails,
        /// <summary>
        /// Logged as RawUpload, and the next member as RawDownload, so searching logs by member
        /// name will not find them.
        /// </summary>
        [LoggingId("RawUpload")]
        OneShotUpload,
        [LoggingId("RawDownload")]
        Download,
        [LoggingId("ResumableUpload")]
        ResumableUpload,
        [LoggingId("DeleteObject")]
        DeleteObject,
        [LoggingId("CopyObject")]
        CopyObject,
        [LoggingId("CreateSignedResources")]
        CreateSignedResources,
        [LoggingId("ListObjects")]
        ListObjects,
        [LoggingId("GrantAccess")]
        GrantAccess,
        [LoggingId("RevokeAccess")]
        RevokeAccess,
        [LoggingId("GetSessionStatus")]
        GetSessionStatus
    }
}
