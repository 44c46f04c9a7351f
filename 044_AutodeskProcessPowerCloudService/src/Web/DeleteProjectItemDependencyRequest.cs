/*
 * Sends a DELETE with no body to ProjectItemDependency/{ItemId}. It returns an empty
 * DeleteProjectItemDependencyResponse once EnsureSuccess accepts the reply.
 */
using Autodesk.ProcessPower.P360.Data;
using System;
using Autodesk.WebServicesMgd;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Threading;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class DeleteProjectItemDependencyRequest : P360Request
    {
        string uri = "ProjectItemDependency";
        internal DeleteProjectItemDependencyRequest()
        {

        }

        public string ItemId
        {
            get; set;
        }

        public async override Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default( CancellationToken ))
        {
            // ItemId "42" gives MakeRequestUri("ProjectItemDependency/42").
            string urlString = MakeRequestUri($"{uri}/{ItemId}");

            // The client is signed for the same Delete verb and URL that DeleteAsync then uses.
            using (var client = AdWebServices.CreateSignedClient(region, WebServicesMgd.HttpMethod.Delete, urlString)) 
            {
                var resp = await client.DeleteAsync(urlString, ct).ConfigureAwait(false);
                EnsureSuccess(resp);
                return new DeleteProjectItemDependencyResponse();
            }
        }
    }
}
