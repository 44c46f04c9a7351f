using System;
using System.Collections.Specialized;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPDataLinks
{
    /// <summary>Checks between the P&amp;ID and the 3D piping parts of the current project.</summary>
    public static class PnP3dInteropService
    {
        /// <summary>
        /// Whether the P&amp;ID line groups (PipeLineGroup) and the 3D line groups (P3dLineGroup) are tagged in the same
        /// format; false, leaving match, when the project lacks one of the two parts.
        /// </summary>
        public static bool LineGroupTagFormatsMatch(ref bool match)
        {
            Project pnid = PlantApplication.ProjectPart("PnId");
            Project piping = PlantApplication.ProjectPart("Piping");
            if (pnid == null || piping == null)
                return false;
            match = string.Equals(TagFormat(pnid, "PipeLineGroup"), TagFormat(piping, "P3dLineGroup"), StringComparison.Ordinal);
            return true;
        }

        private static string TagFormat(Project part, string className)
        {
            StringCollection names = part.GetTagFormats(className, true);
            if (names.Count == 0)
                return null;
            string value, baseClass;
            return part.GetTagFormat(names[0], out value, out baseClass) ? value : null;
        }
    }
}
