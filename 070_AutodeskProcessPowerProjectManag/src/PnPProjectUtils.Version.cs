using System.Globalization;

namespace Autodesk.ProcessPower.ProjectManager
{
  public static partial class PnPProjectUtils
  {
    /// <summary>
    /// Whether a project file's version (its ProjectVersion, the product year, e.g. "2009")
    /// is 2009 or older; false when the version is not a number.
    /// </summary>
    public static bool IsProjectVersion2009OrOlder(string version)
    {
      double number;
      return double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && number <= 2009;
    }
  }
}
