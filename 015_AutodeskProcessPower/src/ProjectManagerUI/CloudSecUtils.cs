/*
 * Reports cloud features as disabled exactly when SecUtil.HasCADManagerSubsetCmds returns true.
 */
using Autodesk.AutoCAD.Internal;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    public class CloudSecUtils
    {
        public static bool IsCloudFeatureDisabled()
        {
            return SecUtil.HasCADManagerSubsetCmds();
        }
    }
}
