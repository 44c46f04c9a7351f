using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.ProjectManager
{
  public abstract partial class Project
  {
    private bool m_bOpenCacheOnDemand;

    /// <summary>
    /// Reads the part from its settings file: with bFullLoad as Open does; else only the settings, the folders and
    /// where the cache database lies, which is opened when DataLinksManager is first asked for (a document service
    /// fetches it first).
    /// </summary>
    public bool Load(string projectXmlFile, bool bFullLoad)
    {
      if (bFullLoad)
        return Open(projectXmlFile, null);
      if (!ReadLocations(projectXmlFile, null))
        return false;
      m_bOpenCacheOnDemand = true;
      return LoadContent(false);
    }

    /// <summary>A path below the part's drawing folder, as the part keeps its files (a path outside it stays whole).</summary>
    public string GetRelativeFilePath(string absolutePath)
    {
      string folder = string.IsNullOrEmpty(this.ProjectDwgDirectory) ? this.ProjectDirectory : this.ProjectDwgDirectory;
      string root = Path.GetFullPath(folder ?? string.Empty).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string full = Path.GetFullPath(absolutePath);
      return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? full.Substring(root.Length) : full;
    }

    /// <summary>
    /// Brings the part's data for a drawing in line with the drawing read from its file: the drawing is enlisted
    /// and the links to objects the drawing no longer holds are dropped (each reported by the data links manager).
    /// </summary>
    public void UpdatePnPDrawing(Database dwgdb, string dbname, ref PnPSyncConflicts conflicts)
    {
      DataLinksManager dlm = this.DataLinksManager;
      if (null == dlm || null == dwgdb)
        return;
      if (dlm.GetDrawingId(dwgdb) <= 0)
        dlm.EnlistDrawing(dwgdb);
      dlm.AuditDrawing(dwgdb);
    }
  }

  public static partial class PnPProjectUtils
  {
    /// <summary>The format the drawing's file was saved in.</summary>
    public static DwgVersion GetDwgVersion(Database db)
    {
      return db.OriginalFileVersion;
    }

    /// <summary>Whether a drawing of that format is to be migrated (saved in the current format) before the project takes it.</summary>
    public static bool IsDwgVersionRequireMigration(DwgVersion version)
    {
      return version != DwgVersion.Current;
    }

    /// <summary>The node's attribute value, or null when it has none.</summary>
    public static string GetXmlAttributeValue(XmlNode node, string name)
    {
      XmlAttribute attribute = null == node || null == node.Attributes ? null : node.Attributes[name];
      return null == attribute ? null : attribute.Value;
    }

    /// <summary>Sets an attribute of the element (added when missing).</summary>
    public static void SetXmlAttributeValue(XmlDocument doc, XmlElement element, string name, string value)
    {
      XmlAttribute attribute = element.Attributes[name] ?? element.Attributes.Append(doc.CreateAttribute(name));
      attribute.Value = value;
    }

    /// <summary>The drawing's database: the open document's (isDocOpen true) or the file read anew.</summary>
    public static Database GetDatabase(string fileName, FileShare share, ref bool isDocOpen)
    {
      return GetDatabase(fileName, out isDocOpen);
    }
  }
}
