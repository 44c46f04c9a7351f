/*
 * Fetches a batch of storage IDs from the service with an authenticated GET and wraps the returned
 * JSON list of strings in a GetStorageIdsResponse. The static helpers build the request through
 * the AdWebServices factory, run it, and log any failure before passing it on to the caller.
 * GetStorageId asks for one ID and takes the first entry.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Autodesk.WebServicesMgd;

namespace Autodesk.ProcessPower.CloudService.Web
{
    // request for a set of storage IDs from PUS
    // if the request fails to get the storage ID, an exception will be thrown.
    public class GetStorageIdsRequest : P360Request
    {
        private string suffix = "Storage";

        public GetStorageIdsRequest()
        {
            // Count defaults to 1, so a request sent without setting it asks for a single ID.
            Count = 1;
        }

        public override async Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default)
        {
            // For example, a Count of 3 appends "?qty=3" to the Storage URI.
            var uri = MakeRequestUri(suffix, null) + String.Format("?qty={0}", Count);

            using (var client = AdWebServices.CreateSignedClientRetry(region, Autodesk.WebServicesMgd.HttpMethod.Get, uri))
            {
                var response = await client.GetAsync(uri, ct).ConfigureAwait(false);
                EnsureSuccess(response);
                var json = await response.Content.ReadAsStringAsync();
                // The response body is parsed as a JSON array of strings.
                var r = GetObjectFromString<List<string>>(json);
                return new GetStorageIdsResponse() { StorageIds = r };
            }
        }

        public int Count { get; set; }

        public static async Task<IEnumerable<string>> GetStorageIds(string region, int qty)
        {
            try
            {
                using (var req = AdWebServices.CreateGetStorageIdsRequest(qty))
                {
                    var response = (await req.GetResponseAsync(region).ConfigureAwait(false)) as GetStorageIdsResponse;
                    return response.StorageIds;
                }
            }
            catch (Exception ex)
            {
                // The failure is logged under a "Failed to create storage" wrapper, and the
                // original exception is then rethrown to the caller.
                LogUtils.AddExceptionInformationIntoLog(new Exception("Failed to create storage", ex));
                throw ex;
            }
        }

        public static async Task<string> GetStorageId(string region)
        {
            // FirstOrDefault returns null if the service sends back an empty list.
            return (await GetStorageIds(region, 1).ConfigureAwait(false)).FirstOrDefault();
        }
    }

    public class GetStorageIdsResponse : P360Response
    {
        public IEnumerable<string> StorageIds { get; set; }
    }
}
