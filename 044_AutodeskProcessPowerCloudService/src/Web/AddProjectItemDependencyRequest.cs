/*
 * Posts a list of dependency records for one project item to the service and returns an empty
 * AddProjectItemDependencyResponse once the call succeeds. ItemId goes into the URL path and
 * Dependencies becomes the JSON body, so both must be set before GetResponseAsync is called.
 */
using Autodesk.ProcessPower.P360.Data;
using System.Collections.Generic;
using Autodesk.WebServicesMgd;
using System.Net.Http;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class AddProjectItemDependencyRequest : P360Request
    {
        static string uri = "ProjectItemDependency";
        internal AddProjectItemDependencyRequest()
        {

        }

        public List<ProjectItemDependencyInfo> Dependencies
        {
            get; set;
        }

        public string ItemId
        {
            get; set;
        }

        public async override Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default( CancellationToken ))
        {


            // ItemId "42" gives MakeRequestUri("ProjectItemDependency/42"); a null ItemId leaves
            // the path ending in a bare slash.
            string urlString = MakeRequestUri($"{uri}/{ItemId}");

            using (var client = AdWebServices.CreateSignedClientRetry(region, WebServicesMgd.HttpMethod.Post, urlString)) 
            {
                // Json.NET writes a null Dependencies list as the literal null, so the post still
                // goes out.
                var valuesstring = Newtonsoft.Json.JsonConvert.SerializeObject(Dependencies);
                var content = new StringContent(valuesstring, Encoding.UTF8, "application/json");
                var resp = await client.PostAsync(urlString, content, ct).ConfigureAwait(false);
                EnsureSuccess(resp);
                // Reached only after EnsureSuccess returns, and the reply body is never read.
                return new AddProjectItemDependencyResponse();
            }
        }
    }
}
