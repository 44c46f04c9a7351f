/*
 * Result holder that exposes one ProjectInfo, set by whoever builds the response.
 */
using Autodesk.ProcessPower.P360.Data;

namespace Autodesk.ProcessPower.CloudService.Web
{
    internal class DeleteProjectResponse : P360Response
    {
        public ProjectInfo Project
        {
            get; set;
        }
    }
}
