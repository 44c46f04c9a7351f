// Written for the entities a caller of the first commit (052's PlantMiscClient) sends: asking for a URL an object is downloaded from.
using Autodesk.Http.DevPortal;

namespace Autodesk.Storage.Client.Entities
{
    public class GetDownloadUrlRequest
    {
        public string BucketKey { get; set; }

        public ObjectInformation ObjectInformation { get; set; }

        public AcmSession AcmSession { get; set; }

        // Whether the URL may point at a content delivery network.
        public bool UseCdn { get; set; }

        // Whether the service may hand back a URL of its own when no direct one can be made.
        public bool UseFallback { get; set; }
    }

    public class ObjectInformation
    {
        public string ObjectKey { get; set; }
    }
}
