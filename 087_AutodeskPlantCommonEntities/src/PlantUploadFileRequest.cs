/*
 * Parameters for storing one file as an object under a bucket, object key and namespace, with a
 * file name and scopes; no JSON attributes are set.
 */
namespace Autodesk.Plant.Common.Entities
{
    public class PlantUploadFileRequest
    {
        public string BucketKey { get; set; }
        public string ObjectKey { get; set; }
        public string FileName { get; set; }
        public string AcmNamespace { get; set; }
        public string Scopes { get; set; }
    }
}
