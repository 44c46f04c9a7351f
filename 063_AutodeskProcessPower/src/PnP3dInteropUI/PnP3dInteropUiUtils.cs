using System.Collections.Generic;
using Autodesk.ProcessPower.PnP3dInteropUI.Properties;

namespace Autodesk.ProcessPower.PnP3dInteropUI
{
    internal static class PnP3dInteropUiUtils
    {
        /// <summary>The placeholder specs (imperial and metric): listed last, and a part missing from one is reported without the part's suffix.</summary>
        public static IEnumerable<string> PlaceHolders
        {
            get { return new[] { Resources.IDS_PLACEHOLDER_IMPERIAL, Resources.IDS_PLACEHOLDER_METRIC }; }
        }
    }
}
