namespace Autodesk.ProcessPower.ProjectManager
{
   /// <summary>
   /// Helper class which maps standards enum values to project template file names.
   /// Project template files follow this convention:
   /// - The first two standard values have no prefix: Project.xml
   /// - The other standards prefix the file name: ISA_Project.xml, ISO_Project.xml, DIN_Project.xml, etc.
   /// Also maps project file types to their names (Project.xml, projSymbolStyle.dwg, SubstitutionPalettes.xml).
   /// </summary>
   [System.ComponentModel.Browsable(false)]
   [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
   public class PnIdProjectTemplateHelper
   {
      /// <summary>
      /// Values index PROJECT_FILE_NAMES directly, so the order here must match that array's order.
      /// </summary>
      public enum ProjectFileType
      {
         Project = 0,
         ProjSymbolStyle = 1,
         SubstitutionPalettes = 2
      }

      // Standard-specific prefixes of project template file names, indexed by standard value.
      private static readonly string[] STANDARD_TEMPLATE_PREFIXES =
      {
         "",
         "",
         "ISA_",
         "ISO_",
         "DIN_",
         "PIP_Metric_",
         "JIS_"
      };

      // Known names of project template files.
      private static readonly string[] PROJECT_FILE_NAMES =
      {
         "Project.xml",
         "projSymbolStyle.dwg",
         "SubstitutionPalettes.xml"
      };

      /// <summary>
      /// Gets the project template file name for the Imperial PIP standard
      /// </summary>
      public static string PIP_Imperial
      {
         // The same name that GetTemplateFileName builds for the first two standard values, which
         // carry no prefix.
         get { return "Project.xml"; }
      }

      /// <summary>
      /// Gets the project template file name for the Imperial ISA standard
      /// </summary>
      public static string ISA_Imperial
      {
         get { return "ISA_Project.xml"; }
      }

      /// <summary>
      /// Gets the project template file name for the Iso standard
      /// </summary>
      public static string ISO_Metric
      {
         get { return "ISO_Project.xml"; }
      }

      /// <summary>
      /// Gets the project template file name for the Din standard
      /// </summary>
      public static string DIN_Metric
      {
         get { return "DIN_Project.xml"; }
      }

      /// <summary>
      /// Gets the project template file name for the Pip standard
      /// </summary>
      public static string PIP_Metric
      {
         // Unlike the other prefixes, this one keeps the unit suffix, so the name is not simply
         // the standard abbreviation plus Project.xml.
         get { return "PIP_Metric_Project.xml"; }
      }

      /// <summary>
      /// Gets the project template file name for the Jis standard
      /// </summary>
      public static string JIS_Metric
      {
         get { return "JIS_Project.xml"; }
      }

      /// <summary>
      /// Gets project template file name according to the standard and the file type
      /// </summary>
      /// <param name="standard"></param>
      /// <param name="fileType"></param>
      /// <returns>Project template file name</returns>
      public static string GetTemplateFileName(PnidStandard? standard, ProjectFileType fileType)
      {
         // A null standard falls back to index 0, which has an empty prefix, giving the plain
         // names such as Project.xml.
         int standardIndex = standard.HasValue ? (int)standard.Value : 0;
         int fileTypeIndex = (int)fileType;
         // Any standard or file type outside the two arrays yields an empty string rather than an
         // exception, so callers must check for it.
         if (standardIndex < 0 || standardIndex >= STANDARD_TEMPLATE_PREFIXES.Length ||
             fileTypeIndex < 0 || fileTypeIndex >= PROJECT_FILE_NAMES.Length)
         {
            return string.Empty;
         }
         // Prefix and file name are joined directly, for example index 5 with Project gives
         // "PIP_Metric_Project.xml", and index 1 with ProjSymbolStyle gives "projSymbolStyle.dwg".
         return STANDARD_TEMPLATE_PREFIXES[standardIndex] + PROJECT_FILE_NAMES[fileTypeIndex];

      }
   }
}
