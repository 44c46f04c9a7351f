/*
 * Channel kinds, each with an explicit, fixed numeric value.
 */
namespace Autodesk.Plant.PubNub.Entities
{
    public enum ChannelType
    {
        Broadcast= 0,
        Group = 1,
        User = 2
    }
}
