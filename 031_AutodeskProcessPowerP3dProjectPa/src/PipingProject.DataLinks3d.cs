using Autodesk.ProcessPower.PnP3dDataLinks;

namespace Autodesk.ProcessPower.P3dProjectParts
{
    public partial class PipingProject
    {
        /// <summary>The 3D side of the part's data links manager (its parts repository).</summary>
        public DataLinksManager3d DataLinksManager3d => DataLinksManager3d.Get3dManager(DataLinksManager);
    }
}
