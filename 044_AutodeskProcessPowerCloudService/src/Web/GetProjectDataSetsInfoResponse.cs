/*
 * Result holder for a list of DataSetInfo, settable only inside this assembly.
 */
using Autodesk.ProcessPower.P360.Data;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class GetProjectDataSetsInfoResponse : P360Response
    {
        public List<DataSetInfo> DataSetsInfo { get; internal set; }
    }
}
