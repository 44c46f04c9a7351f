// Stands in for the maker's JSON:API request extensions (Autodesk.Http.JsonApi): fluent requests that send and read JSON:API documents.
using System.IO;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Http.Fluent;
using Autodesk.JsonApi.Model;
using Newtonsoft.Json;

namespace Autodesk.Http.JsonApi
{
    // The answer to a JSON:API request: its status and the document it held (empty when it held none).
    public class JsonApiResponse
    {
        public JsonApiResponse(StringResponse response, ApiDocument document)
        {
            StatusCode = response.StatusCode;
            IsSuccessStatusCode = response.IsSuccessStatusCode;
            Document = document ?? new ApiDocument();
        }

        public System.Net.HttpStatusCode StatusCode { get; }

        public bool IsSuccessStatusCode { get; }

        public ApiDocument Document { get; }
    }

    public static class JsonApiRequestExtensions
    {
        public const string MediaType = "application/vnd.api+json";

        // Sends the request with no body and reads the document it answers with.
        public static Task<JsonApiResponse> GetJsonApi(this IBuildRequest request, JsonSerializerSettings settings = null, CancellationToken cancellationToken = default) =>
            ReadAsync(request.WithHeader("Accept", MediaType).SendingNoBody, settings, cancellationToken);

        // Sends the document and reads the one it answers with.
        public static Task<JsonApiResponse> SendAsJsonApi(this IBuildRequest request, ApiDocument document, JsonSerializerSettings settings = null, CancellationToken cancellationToken = default) =>
            ReadAsync(request.WithHeader("Accept", MediaType).SendingJsonApiBody(document, settings), settings, cancellationToken);

        public static ISendRequest SendingJsonApiBody(this IBuildRequest request, ApiDocument document, JsonSerializerSettings settings = null)
        {
            var json = JsonConvert.SerializeObject(document, settings ?? new JsonSerializerSettings());
            return request.SendingStreamBody(new MemoryStream(Encoding.UTF8.GetBytes(json)), new MediaTypeHeaderValue(MediaType));
        }

        private static async Task<JsonApiResponse> ReadAsync(ISendRequest request, JsonSerializerSettings settings, CancellationToken cancellationToken)
        {
            var response = await request.GetResponseAsStringAsync(cancellationToken).ConfigureAwait(false);
            var document = response.IsSuccessStatusCode && !string.IsNullOrWhiteSpace(response.Body)
                ? JsonConvert.DeserializeObject<ApiDocument>(response.Body, settings ?? new JsonSerializerSettings())
                : null;
            return new JsonApiResponse(response, document);
        }
    }
}
