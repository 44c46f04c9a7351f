/*
 * Channel lookup result holding the channel as one string on RestResponse.
 */
using Autodesk.Http;

namespace Autodesk.Plant.PubNub.Entities
{
    public class GetChannelResponse : RestResponse
    {
        public string Channel { get; set; }
    }
}
