using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.CloudService.Web
{
    /// <summary>
    /// Response object for direct s3 upload
    /// </summary>
    public class OSSDirectS3UploadResource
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
        /// Upload key used as query param while calling upload complete api
        /// </summary>
        public string uploadKey;

        /// <summary>
        /// Upload expiration timestamp
        /// </summary>
        public string uploadExpiration;

        /// <summary>
        /// Urls list expiration timestamp
        /// </summary>
        public string urlExpiration;

        /// <summary>
        /// Urls list
        /// </summary>
        public List<string> urls;

        /// <summary>
        /// File size
        /// </summary>
        public int size;

        /// <summary>
        /// E-Tags list for the uploaded parts
        /// </summary>
        public List<string> eTags = null;
    }
}
