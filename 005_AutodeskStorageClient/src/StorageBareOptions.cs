using Autodesk.Http;
using Autodesk.Http.Pipeline;

namespace Autodesk.Storage.Client
{
    /// <summary>Client options for the storage client</summary>
    public class StorageBareOptions
    {
        /// <summary>Rest client options</summary>
        public RestClientOptions RestClientOptions { get; set; } = new RestClientOptions();

        /// <summary>Override the entire pipeline builder with your own</summary>
        public IRestClientPipelineBuilder? Builder { get; set; }
    }
}
