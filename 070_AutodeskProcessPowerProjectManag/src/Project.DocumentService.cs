using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// A part's files on the plant project's document service: the part keeps its settings file and the files its
  /// settings name in its folder in a folder named like its folder below the plant project folder; parts with more
  /// files add them in their overrides.
  /// </summary>
  public abstract partial class Project
  {
    /// <summary>The part's folder relative to the plant project folder ("PnId"; empty for a part kept in the project folder itself).</summary>
    protected string PartRelativeFolder
    {
      get
      {
        string root = Path.GetFullPath(this.OwnerPlantProject.ProjectFolderPath).TrimEnd(Path.DirectorySeparatorChar);
        string dir = Path.GetFullPath(this.ProjectDirectory).TrimEnd(Path.DirectorySeparatorChar);
        if (string.Equals(dir, root, StringComparison.OrdinalIgnoreCase))
          return string.Empty;
        return dir.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) ? dir.Substring(root.Length + 1) : this.PartName;
      }
    }

    /// <summary>The part's folder on the server (the project folder for a part kept there), or null.</summary>
    private DocFolder PartDocFolder(DocumentServer srv)
    {
      return PartRelativeFolder.Length == 0 ? srv.GetProjectFolder() : srv.GetDocFolder(PartRelativeFolder);
    }

    /// <summary>The folder of that name in a folder of the server, made when it is not there.</summary>
    protected static DocFolder CreateFolderCheck(DocumentServer srv, DocFolder parent, string name)
    {
      DocFolder folder = null == parent ? srv.GetDocFolder(name)
        : srv.GetDocFolders(parent).FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
      return folder ?? srv.CreateFolder(parent, name);
    }

    /// <summary>
    /// The part's settings file and the files in its folder its settings name (ProjectFiles: the symbol and style
    /// drawing, the substitution palettes ...), but its cache database, which the service keeps by the master database
    /// link; with bExisting only the files there.
    /// </summary>
    private List<string> PartFolderFiles(bool bExisting)
    {
      List<string> files = new List<string> { this.ProjectXmlFile };
      XmlElement section = null == this.DocumentElement ? null : this.DocumentElement["ProjectFiles"];
      string dir = Path.GetFullPath(this.ProjectDirectory).TrimEnd(Path.DirectorySeparatorChar);
      foreach (XmlElement element in null == section ? new XmlElement[0] : section.ChildNodes.OfType<XmlElement>())
      {
        string file = GetSectionFile("ProjectFiles/" + element.Name);
        if (element.Name != "DataCacheFile" && string.Equals(Path.GetDirectoryName(Path.GetFullPath(file)), dir, StringComparison.OrdinalIgnoreCase))
          files.Add(file);
      }
      return files.Where(f => !string.IsNullOrEmpty(f) && (!bExisting || File.Exists(f))).ToList();
    }

    /// <summary>
    /// Puts the part under the document service: its folder is made in the project folder and its settings file and
    /// the files its settings name stored; parts store their other files in their overrides.
    /// </summary>
    public virtual void EnableDocumentManagement(DocumentServer srv, DocFolder prjfolder)
    {
      DocFolder partFolder = PartRelativeFolder.Length == 0 ? prjfolder : CreateFolderCheck(srv, prjfolder, PartRelativeFolder);
      foreach (string file in PartFolderFiles(true))
        srv.AddFile(partFolder, Path.GetFileName(file), file, string.Empty);
    }

    /// <summary>The part's local files to store on the document service (full paths).</summary>
    public virtual List<string> CollectProjectFilesForDocUpload()
    {
      return PartFolderFiles(true);
    }

    /// <summary>
    /// Fetches the part's files from the document service into its folder: its settings file and the files its
    /// settings name, every file of its server folder when bDownloadFiles.
    /// </summary>
    public virtual void DownloadFromDocumentServer(DocumentServer srv, bool bDownloadFiles)
    {
      DocFolder partFolder = PartDocFolder(srv);
      if (null == partFolder)
        return;
      List<string> names = PartFolderFiles(false).Select(Path.GetFileName).ToList();
      Directory.CreateDirectory(this.ProjectDirectory);
      foreach (DocItem item in srv.GetDocItems(partFolder))
      {
        DocFile docFile = item as DocFile;
        if (null != docFile && (bDownloadFiles || names.Contains(docFile.Name, StringComparer.OrdinalIgnoreCase)))
          srv.DownloadDocVersion(docFile, srv.GetLatestDocumentVersion(docFile), Path.Combine(this.ProjectDirectory, docFile.Name));
      }
    }

    /// <summary>Fetches the files a part keeps beside its own (none for a plain part).</summary>
    public virtual void DownloadAssociatedFilesFromDocumentServer(DocumentServer srv)
    {
    }

    /// <summary>Lists the part's settings files that differ between its folder and the document service.</summary>
    public virtual void CollectChangedSettingFiles(ChangedFiles changes, CollectChangedSettingFilesSetting setting)
    {
      DocumentServer server = this.OwnerPlantProject.DocumentService;
      if (null == server || string.IsNullOrEmpty(this.ProjectXmlFile))
        return;
      DocFolder partFolder = PartDocFolder(server);
      List<DocFile> docFiles = new List<DocFile>();
      if (null != partFolder)
      {
        foreach (DocItem item in server.GetDocItems(partFolder))
        {
          if (item is DocFile)
            docFiles.Add((DocFile)item);
        }
      }
      StringCollection localFiles = new StringCollection();
      foreach (string file in PartFolderFiles(true))
        localFiles.Add(Path.GetFileName(file));
      this.OwnerPlantProject.CollectChangedFiles(partFolder, docFiles.ToArray(), PartRelativeFolder, localFiles, changes);
    }
  }

  public partial class PlantProject
  {
    /// <summary>
    /// Compares the files of a server folder with local files of the same folder (names relative to
    /// relativeFolder below the project folder): local ones the server lacks are added, server ones
    /// not local are removed, the others are common.
    /// </summary>
    public void CollectChangedFiles(DocFolder serverFolder, DocFile[] docFiles, string relativeFolder, StringCollection localFiles, ChangedFiles changes)
    {
      HashSet<string> onServer = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      foreach (DocFile docFile in docFiles)
      {
        onServer.Add(docFile.Name);
        if (localFiles.Contains(docFile.Name))
          changes.Common.Add(docFile);
        else
          changes.Removed.Add(docFile);
      }
      foreach (string file in localFiles)
      {
        if (!onServer.Contains(file))
          changes.Added.Add(Path.Combine(relativeFolder, file));
      }
    }
  }
}
