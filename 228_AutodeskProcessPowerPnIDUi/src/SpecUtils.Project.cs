using System.Linq;

namespace Autodesk.ProcessPower.PnIDUi
{
    // Members the P&ID line list (063) and the P&ID-to-spec size mapping call.
    public static partial class SpecUtils
    {
        /// <summary>Whether the current project's P&amp;ID part is spec driven.</summary>
        public static bool IsSpecDrivenProject()
        {
            ProjectManager.Project pid = PlantInstance.PlantApplication.ProjectPart("PnId");
            return pid != null && pid.IsSpecDrivenProject();
        }

        /// <summary>
        /// Drops every open spec: the specs are read with the P&amp;ID-to-spec mapping in force, so after the mapping
        /// file changed the next use reads them anew.
        /// </summary>
        public static void ResetClassMap()
        {
            foreach (string specName in s_specs.Keys.ToList())
                ReloadSpec(specName);
        }
    }
}
