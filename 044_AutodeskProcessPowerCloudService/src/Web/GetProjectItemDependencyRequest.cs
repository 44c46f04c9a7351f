/*
 * Reads the dependency records of one project item with a GET to ProjectItemDependency/{ItemId}.
 * It parses the JSON reply into a list of ProjectItemDependencyInfo and returns that list in
 * GetProjectItemDependencyResponse. ItemId must be set first.
 */
using Autodesk.ProcessPower.P360.Data;
using Autodesk.WebServicesMgd;
using System.Net.Http;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class GetProjectItemDependencyRequest : P360Request
    {
        string uri = "ProjectItemDependency";
        internal GetProjectItemDependencyRequest()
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

            using (var client = AdWebServices.CreateSignedClientRetry(region, WebServicesMgd.HttpMethod.Get, urlString)) 
            {
                var resp = await client.GetAsync(urlString, ct).ConfigureAwait(false);
                EnsureSuccess(resp);
                string strupresp = await resp.Content.ReadAsStringAsync();
                // The body is expected to be a JSON array; it is parsed only after EnsureSuccess
                // has returned.
                List<ProjectItemDependencyInfo> deps = GetObjectFromString<List<ProjectItemDependencyInfo>>(strupresp);
                return new GetProjectItemDependencyResponse {Dependency = deps };
            }
        }
    }
}
