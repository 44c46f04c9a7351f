/*
 * A P360Response that adds a settable DocA360Project, so a project description can travel back
 * with the response.
 */
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class GetA360ProjectInfoResponse : P360Response
    {
        public GetA360ProjectInfoResponse()
        {
        }

        public DocA360Project Project
        {
            get; set;
        }
    }
}
