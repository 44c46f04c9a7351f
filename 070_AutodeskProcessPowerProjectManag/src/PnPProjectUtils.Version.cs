using System.Globalization;

namespace Autodesk.ProcessPower.ProjectManager
{
  public static partial class PnPProjectUtils
  {
    /// <summary>
    /// Whether a project file's version is 2009 or older: only the older versions carry the
    /// product year ("2009"), the later ones a year-less format number ("10"); false when the
    /// version is not a number.
    /// </summary>
    public static bool IsProjectVersion2009OrOlder(string version)
    {
      double number;
      return double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number >= 1000 && number <= 2009;
    }

    /// <summary>The project format this release writes; its minor versions are migrated in place.</summary>
    public const string PRJ_VERSION_CURRENT = "10";

    /// <summary>Whether a project file's version is the one this release writes (no migration needed).</summary>
    public static bool IsProjectVersionCurrent(string version)
    {
      return string.Equals(version, PRJ_VERSION_CURRENT, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The release a project version is shown as to the user: the product year the older
    /// versions carry ("2009"), or the format number of the later ones ("10"); empty for none.
    /// </summary>
    public static string GetProjectNameVersionString(string version)
    {
      return string.IsNullOrEmpty(version) ? string.Empty : version.Trim();
    }
  }
}
