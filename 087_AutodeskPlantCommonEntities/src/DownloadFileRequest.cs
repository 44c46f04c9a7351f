/*
 * Parameters for fetching one stored object: bucket, object key, file name, namespace and scopes,
 * none of which has a JSON attribute.
 */
using Newtonsoft.Json;

namespace Autodesk.Plant.Common.Entities
{
    public class DownloadFileRequest
    {
        public string BucketKey { get; set; }
        public string ObjectKey { get; set; }
        public string FileName { get; set; }
        public string AcmNamespace { get; set; }
        public string Scopes { get; set; }
    }

}
