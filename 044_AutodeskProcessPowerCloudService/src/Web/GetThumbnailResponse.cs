/*
 * Carries a project thumbnail image as a stream, which only this assembly can set.
 */
using System.Net.Http;
using System.Web;
using System.IO;
using Autodesk.WebServicesMgd;

namespace Autodesk.ProcessPower.CloudService.Web
{
    // request for project thumbnail.
    public class GetThumbnailResponse : P360Response
    {
        public Stream Thumbnail { get; internal set; }
    }
}
