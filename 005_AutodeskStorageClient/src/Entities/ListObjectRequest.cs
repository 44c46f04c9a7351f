/*
 * Bucket, page size, BeginsWith filter and paging cursor for ListObjectsAsync.
 */
namespace Autodesk.Storage.Client.Entities
{
    public class ListObjectRequest
    {
        public string BucketKey { get; set; }
        public int? Limit { get; set; }
        public string BeginsWith { get; set; }
        public string StartAt { get; set; }
    }
}
