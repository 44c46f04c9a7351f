using System.Xml;
using Autodesk.ProcessPower.PlantInstance;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// A plant project: a folder whose Project.xml names the project and lists its parts, each by
  /// its name and its settings file (path relative to the project folder, else the full path in
  /// fileName); a part's factory is the one registered for its name:
  /// &lt;Project&gt;&lt;ProjectName/&gt;&lt;ProjectDescription/&gt;&lt;ProjectParts&gt;&lt;ProjectPart name="PnId" fileName="ProcessPower.xml" relativeFileName="PnId\ProcessPower.xml" uncFileName="" /&gt;&lt;/ProjectParts&gt;&lt;/Project&gt;
  /// </summary>
  public partial class PlantProject
  {
    public const string ProjectFileName = "Project.xml";

    private static readonly List<PlantProject> s_openProjects = new List<PlantProject>();
    private readonly ProjectPartCollection m_parts = new ProjectPartCollection();
    private readonly XmlDocument m_document = new XmlDocument();

    public event DownloadProgressEventHandler ShowDownloadProgress;
    public event DownloadProgressEventHandler HideDownloadProgress;

    private PlantProject(string projectFolderPath)
    {
      ProjectFolderPath = projectFolderPath;
    }

    public string ProjectFolderPath { get; private set; }

    /// <summary>The plant projects loaded and not closed.</summary>
    public static IList<PlantProject> OpenProjects
    {
      get { return s_openProjects.AsReadOnly(); }
    }

    public string Name
    {
      get { return ElementText("ProjectName"); }
    }

    public string Description
    {
      get { return ElementText("ProjectDescription"); }
    }

    /// <summary>
    /// The document service the project's files are kept under; null for a project kept only in its folder. A service
    /// that writes its settings is remembered: Project.xml's DocumentServer element names its kind and its settings file
    /// (DocumentServer.xml beside Project.xml), which LoadProject gives the kind's factory to read back.
    /// </summary>
    public DocumentServer DocumentService
    {
      get { return m_documentService; }
      set
      {
        m_documentService = value;
        if (null == value)
        {
          return;
        }
        string file = Path.Combine(ProjectFolderPath, DocumentServerFileName);
        try
        {
          value.Serialize(file);
        }
        catch (NotSupportedException)
        {
          return;
        }
        XmlElement element = m_document.DocumentElement["DocumentServer"] ?? (XmlElement)m_document.DocumentElement.AppendChild(m_document.CreateElement("DocumentServer"));
        element.SetAttribute("Name", value.Name);
        Project.SetFileAttributes(element, ProjectFolderPath, file);
        Save();
      }
    }

    public const string DocumentServerFileName = "DocumentServer.xml";

    private DocumentServer m_documentService;

    public ProjectPartCollection ProjectParts
    {
      get { return m_parts; }
    }

    /// <summary>The part of that name, or null.</summary>
    public Project ProjectPart(string partName)
    {
      return m_parts[partName];
    }

    /// <summary>Makes an empty plant project of this release's format in the folder (its Project.xml, no parts yet).</summary>
    public static PlantProject CreateProject(string projectFolderPath, string name, string description)
    {
      Directory.CreateDirectory(projectFolderPath);
      PlantProject project = new PlantProject(projectFolderPath);
      XmlElement root = project.m_document.CreateElement("Project");
      root.AppendChild(project.m_document.CreateElement("ProjectName")).InnerText = name;
      root.AppendChild(project.m_document.CreateElement("ProjectDescription")).InnerText = description ?? string.Empty;
      root.AppendChild(project.m_document.CreateElement("ProjectParts"));
      project.m_document.AppendChild(root);
      project.SetVersion(PnPProjectUtils.PRJ_VERSION_CURRENT, PnPProjectUtils.PRJ_MINOR_VERSION_CURRENT);
      project.Save();
      return project;
    }

    /// <summary>
    /// Makes a new part through its factory, in the part's own folder under the project folder,
    /// and lists it in Project.xml. Null when the factory cannot make it.
    /// </summary>
    public Project CreateProjectPart(string partName, PnPProjectPartFactory factory, CreateProjectSettings settings)
    {
      settings.Owner = this;
      Project part = factory.CreateProject(settings);
      if (null == part)
      {
        return null;
      }
      part.PartName = partName;
      part.Save();
      XmlElement element = m_document.CreateElement("ProjectPart");
      element.SetAttribute("name", partName);
      Project.SetFileAttributes(element, ProjectFolderPath, part.ProjectXmlFile);
      m_document.DocumentElement["ProjectParts"].AppendChild(element);
      m_parts[partName] = part;
      Save();
      return part;
    }

    /// <summary>
    /// Opens the plant project whose Project.xml is given, each part through the factory registered
    /// for its name (a part whose name has none is left out). With bLoadParts false only the
    /// project's own settings are read.
    /// </summary>
    public static PlantProject LoadProject(string projectXmlPath, bool bLoadParts)
    {
      string folder = Path.GetDirectoryName(Path.GetFullPath(projectXmlPath));
      PlantProject project = new PlantProject(folder);
      project.m_document.Load(projectXmlPath);
      if (!bLoadParts)
      {
        return project;
      }
      foreach (XmlElement element in project.m_document.SelectNodes("/Project/ProjectParts/ProjectPart"))
      {
        string partName = element.GetAttribute("name");
        PnPProjectPartFactory factory = PnPProjectPartFactoryRegistry.GetFactory(partName);
        if (null == factory)
        {
          continue;
        }
        Project part = factory.CreateInstance();
        part.OwnerPlantProject = project;
        part.PartName = partName;
        if (!part.Open(Project.ResolveFileAttributes(element, folder), null))
        {
          throw new InvalidOperationException("The project part " + part.PartName + " could not be opened.");
        }
        project.m_parts[part.PartName] = part;
      }
      // The document service the project was kept under, read back (not signed in) by the factory of its kind.
      XmlElement server = project.m_document.DocumentElement["DocumentServer"];
      PnPDocumentServerFactory serverFactory = null == server ? null : PnPDocumentServerFactoryRegistry.GetFactory(server.GetAttribute("Name"));
      string serverFile = null == serverFactory ? null : Project.ResolveFileAttributes(server, folder);
      if (null != serverFile && File.Exists(serverFile))
      {
        project.m_documentService = serverFactory.Load(serverFile);
      }
      s_openProjects.Add(project);
      return project;
    }

    public void Save()
    {
      m_document.Save(Path.Combine(ProjectFolderPath, ProjectFileName));
    }

    public void Close()
    {
      foreach (Project part in m_parts)
      {
        part.Close();
      }
      s_openProjects.Remove(this);
    }

    public void FireShowDownloadProgress(DownloadProgressEventArgs e)
    {
      DownloadProgressEventHandler handler = ShowDownloadProgress;
      if (null != handler)
      {
        handler(this, e);
      }
    }

    public void FireHideDownloadProgress(DownloadProgressEventArgs e)
    {
      DownloadProgressEventHandler handler = HideDownloadProgress;
      if (null != handler)
      {
        handler(this, e);
      }
    }

    private string ElementText(string name)
    {
      XmlElement element = m_document.DocumentElement[name];
      return null == element ? string.Empty : element.InnerText;
    }
  }
}
