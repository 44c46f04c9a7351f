/*
 * Posts SyncInfo as JSON to CheckOutProject/{ProjectId}, parses the reply as
 * CheckOutProjectItemsInfo, and wraps it in CheckOutProjectV2Response. Parsing and wrapping match
 * the items request; the endpoint and the client factory differ.
 */
using Autodesk.ProcessPower.P360.Data;
using Autodesk.WebServicesMgd;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class CheckOutProjectV2Request : P360Request
    {
        //This apiname should not be changed.
        string api = "CheckOutProject";
        internal CheckOutProjectV2Request()
        {

        }

        public SyncMetadataV2 SyncInfo
        { get; set; }

        public string ProjectId
        { get; set; }
        public async override Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default( CancellationToken ))
        {
           
            // ProjectId "p7" gives MakeRequestUri("CheckOutProject/p7").
            string urlString = MakeRequestUri($"{api}/{ProjectId}");
            P360Response resp = null;
            // Unlike the other check-out and check-in requests, this one gets its client from
            // CreateSignedClient, not CreateSignedClientRetry.
            using (var client = AdWebServices.CreateSignedClient(region, WebServicesMgd.HttpMethod.Post, urlString)) 
            {
                var valuesstring = Newtonsoft.Json.JsonConvert.SerializeObject(SyncInfo);
                var content = new StringContent(valuesstring, Encoding.UTF8, "application/json");
                var response =  await client.PostAsync(urlString, content, ct).ConfigureAwait(false);
                // If this throws, no response object is built and resp stays unreturned.
                EnsureSuccess(response);
                string strupresp = await response.Content.ReadAsStringAsync();
                CheckOutProjectItemsInfo coutinfo = GetObjectFromString<CheckOutProjectItemsInfo>(strupresp);

                resp = new CheckOutProjectV2Response(coutinfo);
            }
            
            return resp;
        }
    }
}
