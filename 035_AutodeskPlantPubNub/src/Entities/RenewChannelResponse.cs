/*
 * Renewal result with the same two identifier fields as CreateChannelResponse.
 */
using Autodesk.Http;

namespace Autodesk.Plant.PubNub.Entities
{
    public class RenewChannelResponse : RestResponse
    {
        public string ChannelId { get; set; }
        public string PresenceChannelId { get; set; }
    }
}
