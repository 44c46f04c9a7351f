using System.IO;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PnPProjectSetup
{
    // The style folders a piping part's project gets from the installed templates (the migrations call them).
    public partial class Util
    {
        /// <summary>
        /// Copies the installed iso style templates of the part's units (resourceDir\ISOProjectTemplates\Imperial or Metric)
        /// into the project's folder named isoFolderName; a style the project has already is kept.
        /// </summary>
        public static void CreateIsometricDirectories(string projectDir, string resourceDir, PipingProject prj, string isoFolderName)
        {
            CopyMissingStyles(Path.Combine(resourceDir, "ISOProjectTemplates", UnitsFolder(prj)), Path.Combine(projectDir, isoFolderName));
        }

        /// <summary>
        /// Copies the installed ortho style templates of the part's units (templateDir\OrthoProjectTemplates\Imperial or
        /// Metric) into the project's Orthos\Styles folder; a style the project has already is kept.
        /// </summary>
        public static void CreateOrthosDirectories(string projectDir, string templateDir, PipingProject prj)
        {
            CopyMissingStyles(Path.Combine(templateDir, OrthoProject.ORTHOPROJECTTEMPLATESDIR, UnitsFolder(prj)),
                Path.Combine(projectDir, "Orthos", "Styles"));
        }

        private static string UnitsFolder(Project prj)
        {
            return prj != null && (prj.ProjectUnitsType == ProjectUnitsType.Metric || prj.ProjectUnitsType == ProjectUnitsType.MetricMeter) ? "Metric" : "Imperial";
        }

        private static void CopyMissingStyles(string templatesDir, string stylesDir)
        {
            Directory.CreateDirectory(stylesDir);
            if (!Directory.Exists(templatesDir))
                return;
            foreach (string styleDir in Directory.GetDirectories(templatesDir))
            {
                string target = Path.Combine(stylesDir, Path.GetFileName(styleDir));
                if (!Directory.Exists(target))
                    CopyDirectory(styleDir, target);
            }
        }

        private static void CopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(source))
                CopyDirectory(dir, Path.Combine(target, Path.GetFileName(dir)));
        }
    }
}
