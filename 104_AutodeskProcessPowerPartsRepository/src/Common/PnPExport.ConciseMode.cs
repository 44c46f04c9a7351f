using System.Collections.Generic;

namespace Autodesk.ProcessPower.Common
{
    // Export in the form 015's picklist dialog calls it: concise mode leaves out the sheets of sources with no rows.
    public static class PnPExportManagerExtensions
    {
        public static void Export(this PnPExportManager manager, bool conciseMode, Dictionary<string, ISheetDescription> descriptions, bool bProtectSheet)
        {
            manager.Export(!conciseMode, descriptions, bProtectSheet);
        }
    }
}
