using System.Collections.Specialized;
using System.Xml;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// A plant project's own files on its document service (its string tables, *.stb, and its cross-database
  /// reference file, *.xdb, in the project folder beside the parts' folders), its format version, the SQL login its parts' server databases use, and reading
  /// it part by part.
  /// </summary>
  public partial class PlantProject
  {
    /// <summary>The project format (ProjectVersion in Project.xml; this release's when it names none).</summary>
    public string Version
    {
      get { return string.IsNullOrEmpty(ElementText("ProjectVersion")) ? PnPProjectUtils.PRJ_VERSION_CURRENT : ElementText("ProjectVersion"); }
    }

    public string VersionMinor
    {
      get { return ElementText("ProjectVersionMinor"); }
    }

    /// <summary>Names the format version and minor version in Project.xml (saved by Save).</summary>
    public void SetVersion(string version, string versionMinor)
    {
      SetElementText("ProjectVersion", version);
      SetElementText("ProjectVersionMinor", versionMinor);
    }

    private void SetElementText(string name, string text)
    {
      XmlElement element = m_document.DocumentElement[name] ?? (XmlElement)m_document.DocumentElement.AppendChild(m_document.CreateElement(name));
      element.InnerText = text;
    }

    /// <summary>The SQL login of the parts' server databases (ProjectUser/ProjectPassword in Project.xml).</summary>
    public string Username
    {
      get { return ElementText("ProjectUser"); }
    }

    public string Password
    {
      get { return ElementText("ProjectPassword"); }
    }

    /// <summary>The name of a part's server database: the project's base name and the part's.</summary>
    public static string MakeSQLServerDatabaseName(string dbname, string partname)
    {
      return dbname + "_" + partname;
    }

    /// <summary>Reads Project.xml and the parts it lists (names and settings files), loading no part.</summary>
    public static PlantProject LoadProjectPartial(string projectXmlPath)
    {
      PlantProject project = LoadProject(projectXmlPath, false);
      foreach (XmlElement element in project.m_document.SelectNodes("/Project/ProjectParts/ProjectPart"))
        project.m_parts.SetPartRelativePath(element.GetAttribute("name"), element.GetAttribute("relativeFileName"));
      return project;
    }

    /// <summary>Reads Project.xml again and reopens the parts from their settings files.</summary>
    public void ReloadProject()
    {
      m_document.Load(FileName);
      foreach (Project part in m_parts.ToList())
      {
        string xml = part.ProjectXmlFile;
        part.Close();
        part.Open(xml, null);
      }
    }

    private static readonly string[] ContentPatterns = { "*.stb", "*.xdb" };

    /// <summary>The project's own files in its folder (not the parts') that go to the document service.</summary>
    private IEnumerable<string> ProjectFolderFiles()
    {
      return ContentPatterns.SelectMany(p => Directory.GetFiles(ProjectFolderPath, p));
    }

    /// <summary>Stores the project's own files in the service's project folder (those it lacks).</summary>
    public void UploadFilesContentToDocumentServer(DocumentServer server)
    {
      DocFolder folder = server.GetProjectFolder();
      HashSet<string> held = new HashSet<string>(server.GetDocItems(folder).Select(i => i.Name), StringComparer.OrdinalIgnoreCase);
      foreach (string file in ProjectFolderFiles())
      {
        if (!held.Contains(Path.GetFileName(file)))
          server.AddFile(folder, Path.GetFileName(file), file, string.Empty);
      }
    }

    /// <summary>Fetches the project's own files from the service's project folder into the project folder.</summary>
    public void DownloadFilesContentFromDocumentServer(DocumentServer server)
    {
      foreach (DocFile file in server.GetDocItems(server.GetProjectFolder()).OfType<DocFile>())
      {
        if (ContentPatterns.Any(p => PatternMatches(file.Name, p)))
          server.DownloadDocVersion(file, server.GetLatestDocumentVersion(file), Path.Combine(ProjectFolderPath, file.Name));
      }
    }

    /// <summary>Lists the project's string table files (*.stb in the project folder) that differ from the service's.</summary>
    public void CollectStringTables(ChangedFiles changes)
    {
      CollectProjectFolderFiles(changes, "*.stb");
    }

    /// <summary>Lists the project's cross-database reference file (*.xdb in the project folder) where it differs from the service's.</summary>
    public void CollectXDBFile(ChangedFiles changes)
    {
      CollectProjectFolderFiles(changes, "*.xdb");
    }

    private void CollectProjectFolderFiles(ChangedFiles changes, string pattern)
    {
      if (null == DocumentService)
        return;
      DocFolder folder = DocumentService.GetProjectFolder();
      DocFile[] docFiles = DocumentService.GetDocItems(folder).OfType<DocFile>().Where(f => PatternMatches(f.Name, pattern)).ToArray();
      StringCollection localFiles = new StringCollection();
      localFiles.AddRange(Directory.GetFiles(ProjectFolderPath, pattern).Select(Path.GetFileName).ToArray());
      CollectChangedFiles(folder, docFiles, string.Empty, localFiles, changes);
    }

    private static bool PatternMatches(string name, string pattern)
    {
      return string.Equals(Path.GetExtension(name), Path.GetExtension(pattern), StringComparison.OrdinalIgnoreCase);
    }
  }

  public partial class ProjectPartCollection
  {
    private readonly Dictionary<string, string> m_paths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>The names of the parts the project lists (loaded or not).</summary>
    public IEnumerable<string> Names
    {
      get { return m_paths.Keys.Union(m_parts.Keys, StringComparer.OrdinalIgnoreCase).ToList(); }
    }

    /// <summary>The part's settings file relative to the project folder, as Project.xml lists it.</summary>
    public string GetPartRelativePath(string partName)
    {
      string path;
      return m_paths.TryGetValue(partName, out path) ? path : null;
    }

    internal void SetPartRelativePath(string partName, string relativePath)
    {
      m_paths[partName] = relativePath;
    }
  }
}
