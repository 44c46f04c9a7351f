using System.Xml;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class Project
  {
    /// <summary>The section of the part's settings that lists its import/export settings.</summary>
    public const string ImportExportMapsSection = "ImportExportMaps";

    private PnPImportExportMapCollection m_importExportMaps;

    /// <summary>
    /// The part's import/export settings (maps of classes to sheets), by name: the PnPMap files its settings list as
    /// &lt;ImportExportMaps&gt;&lt;Map File="..."/&gt;..., a relative file name taken from the part's folder. Read once.
    /// </summary>
    public PnPImportExportMapCollection ImportExportMaps
    {
      get
      {
        if (null == m_importExportMaps)
        {
          m_importExportMaps = new PnPImportExportMapCollection();
          XmlElement section = DocumentElement == null ? null : DocumentElement.SelectSingleNode(ImportExportMapsSection) as XmlElement;
          if (null != section)
          {
            foreach (XmlElement map in section.SelectNodes("Map"))
            {
              string file = map.GetAttribute("File");
              string path = Path.IsPathRooted(file) || string.IsNullOrEmpty(ProjectDirectory) ? file : Path.Combine(ProjectDirectory, file);
              if (File.Exists(path))
              {
                m_importExportMaps.Add(PnPMap.FromXmlFile(path));
              }
            }
          }
        }
        return m_importExportMaps;
      }
    }
  }
}
