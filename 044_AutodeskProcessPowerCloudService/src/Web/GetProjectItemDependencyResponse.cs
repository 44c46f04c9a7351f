/*
 * Holder for the dependency list parsed by GetProjectItemDependencyRequest, created and filled
 * only inside this assembly.
 */
using Autodesk.ProcessPower.P360.Data;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.CloudService.Web
{
    public class GetProjectItemDependencyResponse : P360Response
    {
        internal GetProjectItemDependencyResponse()
        {

        }
        
        public List<ProjectItemDependencyInfo> Dependency { get; internal set; }
    }
}
