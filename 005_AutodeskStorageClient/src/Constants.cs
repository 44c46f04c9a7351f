namespace Autodesk.Storage.Client
{
    /// <summary>
    /// Constants for object storage service (OSS)
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The recommended part size (5 mib) to be used for both non-seekable and seekable streams.
        /// </summary>
        public static readonly int RecommendedPartSize = 5 * 1024 * 1024;

        /// <summary>
        /// The minimum part size (10 mib) required for using resumable upload for manual upload of non-seekable streams.
        /// </summary>
        public static readonly int RecommendedResumableMinimumPartSize = 10 * 1024 * 1024;

        /// <summary>
        /// The smallest part size (5 mib) a resumable upload takes; a smaller part size asked for is raised to it.
        /// </summary>
        public static readonly int MinimumResumablePartSize = 5 * 1024 * 1024;

        /// <summary>
        /// The name of the retry link for the storage client.
        /// </summary>
        public static readonly string RetryLinkName = "IStorageClient-RetryLink";
    }
}
