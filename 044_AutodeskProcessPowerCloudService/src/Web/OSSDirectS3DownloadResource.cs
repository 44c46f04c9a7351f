using System;

namespace Autodesk.ProcessPower.CloudService.Web
{
    /// <summary>
    /// Response object for direct s3 download
    /// </summary>
    public class OSSDirectS3DownloadResource
    {
        /// <summary>
        /// Bucket
        /// </summary>
        public string bucket;

        /// <summary>
        /// Object key
        /// </summary>
        public string objectKey;

        /// <summary>
        /// Download expiration timestamp
        /// </summary>
        public string urlExpiration;

        /// <summary>
        /// Url
        /// </summary>
        public string url;
    }
}
