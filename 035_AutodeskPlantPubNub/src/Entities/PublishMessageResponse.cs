/*
 * Publish result adding nothing beyond what RestResponse already carries.
 */
using Autodesk.Http;

namespace Autodesk.Plant.PubNub.Entities
{
    public class PublishMessageResponse : RestResponse
    {
    }
}
