/*
 * Plain data shapes for the JSON that PlantMiscClient exchanges with the account listing and
 * object storage direct S3 endpoints. Account pages are read into Bim360AccountHQResponse, and
 * signed URLs are read into the download and upload resources. The upload resource is also
 * serialized back out as the upload result.
 */
using System.Collections.Generic;

namespace Autodesk.Plant.MiscClient
{
    public class Bim360AccountHQResponse
    {
        public Pagination Pagination { get; set; }
        public IEnumerable<Account> Results { get; set; }
    }

    public class Pagination
    {
        public int Limit { get; set; }
        public int Offset { get; set; }
        public int TotalResults { get; set; }
        /// <summary>
        /// An empty or null value here ends the paging loop in GetBim360AccountsHQ.
        /// </summary>
        public string NextUrl { get; set; }
        public string PreviousUrl { get; set; }
    }

    public class Account
    {
        public string Id { get; set; }
    }

    public class OSSDirectS3DownloadResource
    {
        public string bucket;
        public string objectKey;
        public string urlExpiration;
        public string url;
    }

    public class OSSDirectS3UploadResource
    {
        public string bucket;
        public string objectKey;
        public string uploadKey;
        public string uploadExpiration;
        public string urlExpiration;
        public List<string> urls;
        public int size;
        public List<string> eTags;
    }
}
