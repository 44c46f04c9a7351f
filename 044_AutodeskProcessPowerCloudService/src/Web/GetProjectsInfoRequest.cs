using Autodesk.ProcessPower.P360.Data;
using Autodesk.WebServicesMgd;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.CloudService.Web
{
    // request a list of all projects or request projects info for the specified project ids
    public class GetProjectsInfoRequest : P360Request
    {
        private List<string> m_projectIds = new List<string>();

        internal GetProjectsInfoRequest(List<string> projectIds)
        {
            if(projectIds != null)
            {
                m_projectIds.AddRange(projectIds);
            }
        }

        public override async Task<P360Response> GetResponseAsync(string region, CancellationToken ct = default)
        {
            string filter = null;
            if (m_projectIds.Count > 0)
            {
                // add hub Ids into the project id list because a.LINK is hub Id in this version but hub id since version 13.0.6. So one project might be found twice because of hub id and project id. 
                List<string> combinedProjectIdList = new List<string>(m_projectIds);
                // Each "a."-prefixed id also matches by its bare form. Example: "a.123" adds
                // "123", so the filter tests both.
                combinedProjectIdList.AddRange(m_projectIds.Where(p => p.StartsWith("a.")).Select(x => x.Substring(2)));
                StringBuilder sb = new StringBuilder();
                foreach (var projectId in combinedProjectIdList)
                {
                    if (sb.Length > 0)
                        sb.Append(" or ");
                    // Single quotes are doubled so an id cannot end the OData string literal
                    // early; a null id becomes an empty literal.
                    sb.Append("A360_Link/Link eq '").Append(projectId?.Replace("'", "''")).Append("'");
                }
                filter = sb.ToString();
            }

            // With no ids, no filter is added and every project is requested.
            var uri = MakeDataRequestUri("Projects", null/*expand*/);
            if (filter != null)
                uri += "?$filter=" + filter;

            using (var client = AdWebServices.CreateSignedClientRetry(region, Autodesk.WebServicesMgd.HttpMethod.Get, uri))
            {
                var response = await client.GetAsync(uri, ct).ConfigureAwait(false);
                EnsureSuccess(response);
                var json = await response.Content.ReadAsStringAsync();
                string nextLink;
                List<ProjectInfo> projects = GetODataListFromString<ProjectInfo>(json, out nextLink);
                // The service pages results; follow each next link until none is returned,
                // appending pages in order.
                while (!String.IsNullOrEmpty(nextLink))
                {
                    response = await client.GetAsync(nextLink, ct);
                    EnsureSuccess(response);
                    json = await response.Content.ReadAsStringAsync();
                    projects.AddRange(GetODataListFromString<ProjectInfo>(json, out nextLink));
                }

                // For backwards compatibility, UploadProject methods create projects with a.<a360projId>
                // links instead of the full A360 URNs. If we change how we handle the no-prefixed links in
                // other methods, we should update this.
                foreach (ProjectInfo item in projects)
                {
                    // Bare links get an "a." prefix so callers always see a prefixed id. Example:
                    // "123" becomes "a.123", while "b.456" is kept.
                    if (!item.A360_Link.Link.StartsWith("a.") && !item.A360_Link.Link.StartsWith("b."))
                    {
                        item.A360_Link.Link = "a." + item.A360_Link.Link;
                    }

                    // Same normalisation for the hub id; a null Link or ProjectHubId here throws.
                    if (!item.ProjectHubId.StartsWith("a.") && !item.ProjectHubId.StartsWith("b."))
                    {
                        item.ProjectHubId = "a." + item.ProjectHubId;
                    }
                }

                return new GetProjectsInfoResponse() { ProjectsInfo = projects.ToList() };
            }
        }
    }

    internal class GetProjectsInfoResponse : P360Response
    {
        public List<ProjectInfo> ProjectsInfo { get; internal set; }
    }
}
