using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>
  /// The running product's name, version and release year, read from the program that hosts the plug-ins (the project
  /// manager (015) sends name and version to the cloud service's version check and looks up the vault bundle by year).
  /// </summary>
  public static class ProductInformation
  {
    private static readonly FileVersionInfo s_info =
      FileVersionInfo.GetVersionInfo((Assembly.GetEntryAssembly() ?? typeof(ProductInformation).Assembly).Location);

    public static string ProductName => s_info.ProductName ?? string.Empty;

    public static string ProductVersion => s_info.ProductVersion ?? string.Empty;

    /// <summary>The release year the product name ends with (e.g. "2025"); empty when it names none.</summary>
    public static string ProductYear
    {
      get
      {
        Match year = Regex.Match(ProductName, @"(\d{4})\s*$");
        return year.Success ? year.Groups[1].Value : string.Empty;
      }
    }
  }
}
