/*
 * Asks the service to audit a whole project or one named part of it, and turns the JSON reply into
 * a ProjectServiceJob wrapped in AuditProjectResponse. All inputs travel in the URL; the POST body
 * is empty. GetJobResponse is a second holder for a ProjectServiceJob, with an internal
 * constructor.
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
    internal class AuditProjectRequest : P360Request
    {
        public string ProjectId { get; set; }
        public string ProjectPart { get; set; }
        public bool Fix { get; set; }
        public bool Upload { get; set; }

        public AuditProjectRequest(string projectId, string projectPart, bool bFix, bool bUpload)
        {
            ProjectId = projectId;
            ProjectPart = projectPart;
            Fix = bFix;
            Upload = bUpload;
        }

        public async override Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default( CancellationToken ))
        {


            // An empty or null ProjectPart selects the whole-project route, which carries both
            // flags. A named part uses its own route, where Upload is ignored. bool.ToString
            // yields "True" or "False", so ProjectId "p1", no part, Fix true and Upload false give
            // "Projects/p1/Audit/True/False".
            string urlString = string.IsNullOrEmpty(ProjectPart) ?
                                    MakeRequestUri($"Projects/{ProjectId}/Audit/{Fix.ToString()}/{Upload.ToString()}") : 
                                    MakeRequestUri($"Projects/{ProjectId}/ProjectPart/{ProjectPart}/Audit/{Fix.ToString()}");

            using (var client = AdWebServices.CreateSignedClientRetry(region, WebServicesMgd.HttpMethod.Post, urlString)) 
            {
                // The body is an empty string sent as JSON, because the route already holds every
                // parameter.
                var content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
                var resp = await client.PostAsync(urlString, content, ct).ConfigureAwait(false);
                EnsureSuccess(resp);
                string strresp = await resp.Content.ReadAsStringAsync();
                // The job is read from the reply body only after EnsureSuccess has returned.
                ProjectServiceJob job = GetObjectFromString<ProjectServiceJob>(strresp);
                return new AuditProjectResponse { Job = job };
            }
            
        }
    }

    internal class AuditProjectResponse : P360Response
    {
        public P360.Data.ProjectServiceJob Job
        {
            get;
            set;
        }
    }

    internal class GetJobResponse : P360Response
    {
        internal GetJobResponse()
        {

        }
        public P360.Data.ProjectServiceJob Job
        {
            get;set;
        }
    }
}
