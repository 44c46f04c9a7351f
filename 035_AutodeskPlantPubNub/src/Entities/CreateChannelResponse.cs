/*
 * Result of creating a channel: RestResponse plus the channel and presence channel identifiers.
 */
using Autodesk.Http;

namespace Autodesk.Plant.PubNub.Entities
{
    public class CreateChannelResponse : RestResponse
    {
        public string ChannelId { get; set; }
        public string PresenceChannelId { get; set; }
    }
}
