/*
 * Input for creating a channel. ChannelType is a string here rather than the enum, and a null
 * ChannelExpiration means no expiration is given.
 */
using System;

namespace Autodesk.Plant.PubNub.Entities
{
    public class CreateChannelRequest
    {
        public string ChannelName { get; set; }
        public string ChannelType { get; set; }

        public string[] Members { get; set; }
        public TimeSpan? ChannelExpiration { get; set; }
    }
}
