/*
 * Data holder whose public fields describe an uploaded object: its bucket, object ID and key,
 * SHA-1 hash, size, content type and location.
 */
using System.Net.Http;
using System.Web;
using Autodesk.WebServicesMgd;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class OSSUploadResponse
    {
        public string bucketKey;
        public string objectId;
        public string objectKey;
        public string sha1;
        public long size;
        public string contentType;
        public string location;
    }
}
