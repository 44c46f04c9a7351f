/*
 * Optional region, page size and paging cursor for ListBucketsAsync.
 */
namespace Autodesk.Storage.Client.Entities
{
    public class ListBucketsRequest
    {
        public BucketRegion? Region { get; set; }
        public int? Limit { get; set; }
        public string StartAt { get; set; }
    }
}
