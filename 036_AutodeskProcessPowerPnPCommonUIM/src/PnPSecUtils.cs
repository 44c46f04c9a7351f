/*
 * Reports cloud features as disabled when internet connections are not allowed or download-only
 * mode is on; either condition alone is enough.
 */
using Autodesk.AutoCAD.Internal;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class PnPSecUtils
    {
        public static bool IsCloudFeatureDisabled()
        {
            var isInternetConnectionAllowed = SecUtil.IsInternetConnectionAllowed();
            var isDownloadOnlyEnabled = SecUtil.IsDownloadOnlyEnabled();

            return !isInternetConnectionAllowed || isDownloadOnlyEnabled;
        }
    }
}
