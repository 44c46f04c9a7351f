/*
 * Result holder for a list of ProjectItemInfo, settable only inside this assembly.
 */
using Autodesk.ProcessPower.P360.Data;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class GetProjectItemsInfoResponse : P360Response
    {
        public List<ProjectItemInfo> ProjectItemsInfo { get; internal set; }
    }
}
