/*
 * Result holder for a ProjectDataResponse; the internal constructor limits creation to this
 * assembly.
 */
using Autodesk.ProcessPower.P360.Data;

namespace Autodesk.ProcessPower.CloudService.Web
{
    internal class GetProjectDataResponse : P360Response
    {
        internal GetProjectDataResponse()
        {
        }

        public ProjectDataResponse ProjectData
        {
            get;
            set;
        }
    }
}
