/*
 * Publish request that names its recipients in the Who array and carries the message as text.
 */
using Autodesk.Http;

namespace Autodesk.Plant.PubNub.Entities
{
    public class PublishMessageRequest : RestRequest
    {
        public string[] Who { get; set; }
        public string Message { get; set; }
    }
}
