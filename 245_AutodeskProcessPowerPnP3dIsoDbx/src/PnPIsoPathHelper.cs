using System.IO;
using System.Linq;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>
    /// Where the current project keeps its iso styles: the project's Isometric folder, one folder per style holding
    /// the style's IsoConfig.xml.
    /// </summary>
    public static class PnPIsoPathHelper
    {
        public const string IsoFolderName = "Isometric";
        public const string IsoConfigFileName = "IsoConfig.xml";

        /// <summary>The iso styles' folder of the current project; null without a project.</summary>
        public static string GetIsoPath()
        {
            PlantProject project = PlantApplication.CurrentProject;
            return project == null ? null : Path.Combine(project.ProjectFolderPath, IsoFolderName);
        }

        /// <summary>The names of the iso styles (folders holding an IsoConfig.xml), sorted; empty when there are none.</summary>
        public static string[] GetIsoTypes()
        {
            string isoPath = GetIsoPath();
            if (string.IsNullOrEmpty(isoPath) || !Directory.Exists(isoPath))
                return new string[0];
            return Directory.GetDirectories(isoPath)
                .Where(d => File.Exists(Path.Combine(d, IsoConfigFileName)))
                .Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }
}
