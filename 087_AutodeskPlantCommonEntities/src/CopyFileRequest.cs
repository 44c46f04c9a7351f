/*
 * Plain holder for copying one stored object to another object key within one bucket and
 * namespace; none of its properties has a JSON attribute.
 */
namespace Autodesk.Plant.Common.Entities
{
    public class CopyFileRequest
    {
        public string BucketKey { get; set; }
        public string SourceObjectKey { get; set; }
        public string TargetObjectKey { get; set; }
        public string AcmNamespace { get; set; }
    }
}
