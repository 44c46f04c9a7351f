/*
 * Delete result that adds no fields, only what RestResponse carries.
 */
using Autodesk.Http;

namespace Autodesk.Plant.PubNub.Entities
{
    public class DeleteChannelResponse : RestResponse
    {
    }
}
