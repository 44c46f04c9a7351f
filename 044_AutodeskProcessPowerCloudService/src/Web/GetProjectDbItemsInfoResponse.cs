/*
 * Result holder for a list of ProjectItemDbEntry, settable only inside this assembly.
 */
using Autodesk.ProcessPower.P360.Data;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class GetProjectDbItemsInfoResponse : P360Response
    {
        public List<ProjectItemDbEntry> ProjectItemsInfo { get; internal set; }
    }
}
