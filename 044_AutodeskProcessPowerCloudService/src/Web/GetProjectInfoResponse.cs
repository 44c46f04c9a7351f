/*
 * Holder for one ProjectInfo; unlike most responses here, it has a public constructor.
 */
using Autodesk.ProcessPower.P360.Data;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class GetProjectInfoResponse : P360Response
    {
        public GetProjectInfoResponse()
        {

        }
        public ProjectInfo Project
        {
            get; set;
        }
    }
}
