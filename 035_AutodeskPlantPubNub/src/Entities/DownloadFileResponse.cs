/*
 * File location given as a bucket plus object key, without a RestResponse base.
 */
namespace Autodesk.Plant.PubNub.Entities
{
    public class DownloadFileResponse
    {
        public string Bucket { get; set; }
        public string ObjectKey { get; set; }
    }
}
