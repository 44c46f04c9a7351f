/*
 * Fetches one project's ProjectInfo by id with a GET to the data endpoint and returns it in a
 * GetProjectInfoResponse. The static GetProjectInfo wraps the whole round trip. It builds the
 * request through AdWebServices, awaits it, disposes it, and hands back only the ProjectInfo.
 */
using Autodesk.ProcessPower.P360.Data;
using Autodesk.WebServicesMgd;
using System.Net.Http;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class GetProjectInfoRequest : P360Request
    {
        public GetProjectInfoRequest(string projId)
        {
            ProjectId = projId;
        }
        
        public string ProjectId
        { get; set; }
        
        public async override Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default( CancellationToken ))
        {
            // This uses MakeDataRequestUri, not MakeRequestUri, with the id quoted inside
            // parentheses, so id "abc" gives "Projects('abc')".
            string urlString = MakeDataRequestUri($"Projects('{ProjectId}')");
            using (HttpClient client = AdWebServices.CreateSignedClientRetry(region, WebServicesMgd.HttpMethod.Get, urlString))
            {
                var response = await client.GetAsync(urlString, ct).ConfigureAwait(false);
                EnsureSuccess(response);
                string strupresp = await response.Content.ReadAsStringAsync();
                return new GetProjectInfoResponse { Project = GetObjectFromString<ProjectInfo>(strupresp) };
            }

        }

        public async static Task<ProjectInfo> GetProjectInfo(string region, string prjid, CancellationToken ct = default( CancellationToken ))
        {
            using (GetProjectInfoRequest req = AdWebServices.CreateGetProjectInfoRequest(prjid))
            {
                // The as cast yields null if the response is not a GetProjectInfoResponse, and
                // reading Project then throws NullReferenceException.
                GetProjectInfoResponse resp = (await req.GetResponseAsync(region, ct).ConfigureAwait(false) as GetProjectInfoResponse);
                return resp.Project;
            }
        }
    }
}
