using System.Collections.Specialized;
using System.Xml;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The names of a part's reports; callers take them as a StringCollection or as a string array.</summary>
  public class PnPReportNames : StringCollection
  {
    public static implicit operator string[](PnPReportNames names)
    {
      return null == names ? null : names.Cast<string>().ToArray();
    }
  }

  public partial class Project
  {
    /// <summary>The reports the part's settings list (Reports/Report Name), in order.</summary>
    public PnPReportNames GetReportNames()
    {
      PnPReportNames names = new PnPReportNames();
      if (null != this.DocumentElement)
      {
        foreach (XmlElement report in this.DocumentElement.SelectNodes("Reports/Report"))
        {
          names.Add(report.GetAttribute("Name"));
        }
      }
      return names;
    }

    /// <summary>Whether the part is running its rules (validation) now; the Data Manager does not rebuild its grid meanwhile.</summary>
    public bool IsProcessingRules { get; set; }
  }

  /// <summary>The product the host runs.</summary>
  public static class ProductInfo
  {
    /// <summary>Whether the host runs the 3D plant product: a factory for 3D piping parts ("Piping") is registered.</summary>
    public static bool isProductPlant3D()
    {
      return null != PlantInstance.PnPProjectPartFactoryRegistry.GetFactory("Piping");
    }
  }
}
