/*
 * Posts SyncInfo as JSON to CheckOutProjectItems/{ProjectId} through a client from
 * CreateSignedClientRetry. It deserializes the reply as CheckOutProjectItemsInfo and hands it to
 * CheckOutProjectItemsV2Response. ProjectId and SyncInfo must both be set before GetResponseAsync
 * is called.
 */
using Autodesk.ProcessPower.P360.Data;
using Autodesk.WebServicesMgd;
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class CheckOutProjectItemsV2Request : P360Request
    {
        //This apiname should not be changed.
        string api = "CheckOutProjectItems";
        internal CheckOutProjectItemsV2Request() 
        {
        }
        
        public string ProjectId
        { get; set; }

        public SyncMetadataV2 SyncInfo
        { get; set; }

        public async override Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default( CancellationToken ))
        {

            // ProjectId "p7" gives MakeRequestUri("CheckOutProjectItems/p7").
            string urlString = MakeRequestUri($"{api}/{ProjectId}");
            P360Response resp = null;
            using (var client = AdWebServices.CreateSignedClientRetry(region, WebServicesMgd.HttpMethod.Post, urlString)) 
            {
                var valuesstring = Newtonsoft.Json.JsonConvert.SerializeObject(SyncInfo);
                var content = new StringContent(valuesstring, Encoding.UTF8, "application/json");
                var response =  await client.PostAsync(urlString, content, ct).ConfigureAwait(false);
                EnsureSuccess(response);
                string strupresp = await response.Content.ReadAsStringAsync();
                // The reply is parsed only after EnsureSuccess has returned; the parsed object is
                // passed on unchanged.
                CheckOutProjectItemsInfo coutinfo = GetObjectFromString<CheckOutProjectItemsInfo>(strupresp);

                resp = new CheckOutProjectItemsV2Response(coutinfo);
            }
            
            return resp;
        }

        
    }
}
