#region Namespaces

using System.Collections.Specialized;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using PnPDataObj = Autodesk.ProcessPower.DataObjects;

#endregion

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// The rest of a project part: its settings XML (the document itself, kept in ProjectXmlFile;
  /// its ProjectFiles/DataCacheFile and ProjectDirectories/DwgDirectory name the cache database
  /// and the drawing folder, relative to the settings file's folder), its folders, its cache
  /// database reached through the data links manager, its drawings (the rows of the drawings
  /// table) and its events.
  /// </summary>
  public abstract partial class Project
  {
    public enum CompressAuditError
    {
      eOk,
      eOutstandingChanges,
      eCannotOpenInExclusiveMode,
      eAuditFailed,
      eCancelled,
      NULL,
      DatabaseChanges,
      Failed,
      DuplicateRelationships,
      Cancelled,
      PartNotFound,
      Okay = eOk,
      NoError = eOk,
      SystemError = Failed,
      DataCorruptionHasBeenFixedInDB = DatabaseChanges,
      AuditOK = eOk
    }

    public const string DRAWINGSTABLE = DataLinksManager.DrawingsTable;
    public const string DWGGUIDPROP = DataLinksManager.DrawingGuidColumn;
    public const string DWGPARENTGUIDPROP = "PnPParentGuid";
    public const string DWGNAMECOLUMN = DataLinksManager.DrawingNameColumn;
    public const string DWGENTRYTYPE = "PnPType";
    public const string DWGRELATIVEPATHCOLUMN = "PnPRelativePath";
    public const string DWGAUTOGENTABLENAME = "PnPAutoGenProperties";
    public const string DWGAUTOGENPROPIDXNAME = "PnPAutoGenPropertiesDrawingIndex";
    public const string DWGAUTOGENPROPDISPCOLUMN = "DisplayFormat";
    public const string DWGAUTOGENPROPLASTUSEDCOLUMN = "LastUsed";
    public const string DWGAUTOGENPROPINCCOLUMN = "Increment";
    public const string ACQUISITIONCOLUMN = "PnPAcquisition";
    private const string DataCacheFileSection = "ProjectFiles/DataCacheFile";
    private const string DwgDirectorySection = "ProjectDirectories/DwgDirectory";

    private static PnPProjectAuditionEventHandler s_auditEventHandler;
    private string m_auditTagRegistry = string.Empty;
    private string m_auditDrawingName = string.Empty;
    private int m_auditRowCount;
    protected DataLinksManager m_dataLinkManager;
    private PnPDataObj.PnPDatabaseMode m_mode = PnPDataObj.PnPDatabaseMode.ReadWrite;

    public event ProjectErrorOccurredEventHandler ErrorOccurred;

    /// <summary>The plant project that holds this part.</summary>
    public PlantProject OwnerPlantProject { get; set; }

    /// <summary>The part's name in its plant project ("PnId", "Piping", ...).</summary>
    public string PartName { get; set; }

    /// <summary>The part's settings file.</summary>
    public string ProjectXmlFile { get; set; }

    public string ProjectDirectory { get; set; }

    public string ProjectDwgDirectory { get; set; }

    /// <summary>The part's cache database file.</summary>
    public string DataCacheFile { get; set; }

    public string ProjectName
    {
      get { return GetRootAttribute("Name"); }
      set { SetRootAttribute("Name", value); }
    }

    public string ProjectDescription
    {
      get { return GetRootAttribute("Description"); }
      set { SetRootAttribute("Description", value); }
    }

    /// <summary>The part's data links manager; opened over its cache database when first asked for after a Load without it.</summary>
    public DataLinksManager DataLinksManager
    {
      get
      {
        if (null == m_dataLinkManager && m_bOpenCacheOnDemand && File.Exists(this.DataCacheFile))
          InitializeWithDataLinksManager(new DataLinksManager(PnPDataObj.PnPDatabase.Open(this.DataCacheFile)));
        return m_dataLinkManager;
      }
    }

    public PnPDataObj.PnPDatabase CacheDatabase
    {
      get { return null == m_dataLinkManager ? null : m_dataLinkManager.GetPnPDatabase(); }
    }

    /// <summary>How the part holds its cache database.</summary>
    public PnPDataObj.PnPDatabaseMode Mode
    {
      get { return m_mode; }
      set
      {
        if (value == PnPDataObj.PnPDatabaseMode.ReadWriteExclusive && null != this.CacheDatabase && !this.CacheDatabase.IsOpen)
        {
          throw new InvalidOperationException("The project database is closed.");
        }
        m_mode = value;
      }
    }

    public virtual void InitializeWithDataLinksManager(DataLinksManager dlm)
    {
      m_dataLinkManager = dlm;
      if (dlm != null)
      {
        dlm.DrawingFileResolver = id =>
        {
          PnPProjectDrawing dwg = GetDwgFile(dlm.GetDrawingGuid(id));
          return dwg == null ? null : dwg.AbsoluteFileName;
        };
        dlm.ServerTagCheck = tag =>
        {
          DocumentServer server = OwnerPlantProject == null ? null : OwnerPlantProject.DocumentService;
          try
          {
            return server == null || server.IsTagUnique(PartName, tag);
          }
          catch (DocumentServiceException ex) when (ex.Error == ErrorCode.NotSupported)
          {
            // A server that keeps no project-wide tags (the vault) holds none.
            return true;
          }
        };
      }
    }

    /// <summary>Reads the part's settings file as this document.</summary>
    public virtual bool InitializeNewContent(string projectXmlFile)
    {
      this.Load(projectXmlFile);
      // The parts build their paths with '\': Load reads such a path with the platform's separator,
      // so Save writes there too.
      this.ProjectXmlFile = projectXmlFile.Replace('\\', Path.DirectorySeparatorChar);
      return true;
    }

    /// <summary>
    /// Opens an existing part: its settings file and its cache database (dataCacheFile, or when
    /// null the one the settings name). The drawing folder is the one the settings name, else the
    /// part's folder.
    /// </summary>
    public virtual bool Open(string projectXmlFile, string dataCacheFile)
    {
      if (!ReadLocations(projectXmlFile, dataCacheFile))
      {
        return false;
      }
      InitializeWithDataLinksManager(new DataLinksManager(PnPDataObj.PnPDatabase.Open(this.DataCacheFile)));
      return LoadContent(true);
    }

    /// <summary>Reads the settings file and the part's folders and cache file from it.</summary>
    private bool ReadLocations(string projectXmlFile, string dataCacheFile)
    {
      if (!InitializeNewContent(projectXmlFile))
      {
        return false;
      }
      this.ProjectDirectory = Path.GetDirectoryName(Path.GetFullPath(projectXmlFile));
      XmlElement dwgDirectory = this.DocumentElement.SelectSingleNode(DwgDirectorySection) as XmlElement;
      if (string.IsNullOrEmpty(this.ProjectDwgDirectory))
      {
        this.ProjectDwgDirectory = null == dwgDirectory ? this.ProjectDirectory : ResolveFileAttributes(dwgDirectory, this.ProjectDirectory);
      }
      XmlElement dataCache = this.DocumentElement.SelectSingleNode(DataCacheFileSection) as XmlElement;
      this.DataCacheFile = dataCacheFile ?? (null == dataCache ? null : ResolveFileAttributes(dataCache, this.ProjectDirectory));
      return true;
    }

    /// <summary>Parts read their own sections of the settings here.</summary>
    protected virtual bool LoadContent(bool bFullload)
    {
      return true;
    }

    /// <summary>Writes the settings, with the cache database and drawing folder, back to the part's settings file.</summary>
    public virtual bool Save()
    {
      if (string.IsNullOrEmpty(this.ProjectXmlFile))
      {
        return false;
      }
      string folder = Path.GetDirectoryName(Path.GetFullPath(this.ProjectXmlFile));
      SetSectionFile(DataCacheFileSection, folder, this.DataCacheFile);
      SetSectionFile(DwgDirectorySection, folder, this.ProjectDwgDirectory);
      base.Save(this.ProjectXmlFile);
      return true;
    }

    public virtual void Close()
    {
      PnPDataObj.PnPDatabase db = this.CacheDatabase;
      if (null != db)
      {
        db.Close();
      }
    }

    /// <summary>
    /// What every new part shares: the cache database made where the link points (a copy of the
    /// template's without its drawings, else one holding the drawings and links tables) and the
    /// data links manager on it.
    /// </summary>
    public static void CreateCommonProject(string projectFolder, Project project, PnPDataObj.PnPDatabaseLink link, Project template)
    {
      if (null == project.ProjectDirectory)
      {
        project.ProjectDirectory = projectFolder;
      }
      if (null == link)
      {
        // No link given: the local database at the part's cache file (a '\' in its path read as
        // the platform's separator, as the settings file's path is).
        link = new PnPDataObj.PnPDatabaseLink();
        link.DatabaseEngine = PnPDataObj.PnPDatabase.SQLiteEngineClass;
        link.Add("Data Source", project.DataCacheFile.Replace('\\', Path.DirectorySeparatorChar));
      }
      PnPDataObj.PnPDatabase db;
      if (null != template && null != template.CacheDatabase)
      {
        db = PnPDataObj.PnPDatabase.CreateCopy(link, template.CacheDatabase);
        LeaveOutTemplateDrawings(db);
      }
      else
      {
        db = PnPDataObj.PnPDatabase.Create(link);
      }
      PnPDataObj.PnPTable baseTable = db.Tables[PnPDataObj.PnPDatabase.PnPBase];
      if (!db.Tables.Contains(DRAWINGSTABLE))
      {
        PnPDataObj.PnPTable drawings = new PnPDataObj.PnPTable(DRAWINGSTABLE, baseTable, false);
        drawings.Columns.Add(new PnPDataObj.PnPColumn(DWGNAMECOLUMN, typeof(string), 255));
        drawings.Columns.Add(new PnPDataObj.PnPColumn(DWGGUIDPROP, typeof(string), 255));
        drawings.Columns.Add(new PnPDataObj.PnPColumn(DWGPARENTGUIDPROP, typeof(string), 255));
        drawings.Columns.Add(new PnPDataObj.PnPColumn(DWGENTRYTYPE, typeof(string), 255));
        drawings.Columns.Add(new PnPDataObj.PnPColumn(DWGRELATIVEPATHCOLUMN, typeof(string), 255));
        // The absolute path, the title and the UNC path the report creator reads of each row.
        drawings.Columns.Add(new PnPDataObj.PnPColumn("Path", typeof(string), 255));
        drawings.Columns.Add(new PnPDataObj.PnPColumn(DWGTITLECOLUMN, typeof(string), 255));
        drawings.Columns.Add(new PnPDataObj.PnPColumn("PnPUnc", typeof(string), 255));
        // The drawing number, which the Data Manager's project view and the tagging dialog select as "PnID".
        drawings.Columns.Add(new PnPDataObj.PnPColumn("PnID", typeof(string), 255));
        // The stamp of the drawing's last save through the data links (the drawing carries the same one).
        drawings.Columns.Add(new PnPDataObj.PnPColumn(DataLinksManager.SaveTimestampColumn, typeof(Guid), 0));
        db.Tables.Add(drawings);
      }
      if (!db.Tables.Contains(DataLinksManager.LinksTable))
      {
        PnPDataObj.PnPTable links = new PnPDataObj.PnPTable(DataLinksManager.LinksTable, baseTable, false);
        links.Columns.Add(new PnPDataObj.PnPColumn(DataLinksManager.DrawingIdColumn, typeof(int), -1));
        links.Columns.Add(new PnPDataObj.PnPColumn(DataLinksManager.RowIdColumn, typeof(int), -1));
        links.Columns.Add(new PnPDataObj.PnPColumn(DataLinksManager.HandleColumn, typeof(string), 64));
        db.Tables.Add(links);
      }
      db.AcceptSchemaChanges();
      project.InitializeWithDataLinksManager(new DataLinksManager(db));
    }

    /// <summary>
    /// Takes the template's drawings out of the copy of its cache: the drawings table's rows, the rows naming one
    /// of their guids (a drawing's properties), the links and the rows linked (what the drawings hold).
    /// </summary>
    private static void LeaveOutTemplateDrawings(PnPDataObj.PnPDatabase db)
    {
      PnPDataObj.PnPRow[] items = db.Tables.Contains(DRAWINGSTABLE) ? db.Tables[DRAWINGSTABLE].Select() : new PnPDataObj.PnPRow[0];
      HashSet<string> guids = new HashSet<string>(items.Where(r => !r.IsNull(DWGGUIDPROP)).Select(r => Convert.ToString(r[DWGGUIDPROP])));
      List<PnPDataObj.PnPRow> gone = new List<PnPDataObj.PnPRow>(items);
      foreach (PnPDataObj.PnPTable table in db.Tables.Where(t => t.Columns.Contains(DWGGUIDPROP)))
      {
        gone.AddRange(table.Select().Where(r => !r.IsNull(DWGGUIDPROP) && guids.Contains(Convert.ToString(r[DWGGUIDPROP]))));
      }
      if (db.Tables.Contains(DataLinksManager.LinksTable))
      {
        foreach (PnPDataObj.PnPRow link in db.Tables[DataLinksManager.LinksTable].Select())
        {
          gone.Add(link);
          gone.Add(db.GetRow(Convert.ToInt32(link[DataLinksManager.RowIdColumn])));
        }
      }
      gone.Where(r => null != r).ToList().ForEach(r => r.Delete());
      db.AcceptChanges();
    }

    /// <summary>The part's drawings, as its drawings table lists them.</summary>
    public List<PnPProjectDrawing> GetPnPDrawingFiles()
    {
      List<PnPProjectDrawing> drawings = new List<PnPProjectDrawing>();
      PnPDataObj.PnPDatabase db = this.CacheDatabase;
      if (null == db || !db.Tables.Contains(DRAWINGSTABLE))
      {
        return drawings;
      }
      foreach (PnPDataObj.PnPRow row in db.Tables[DRAWINGSTABLE].Select())
      {
        if (ItemTypeOf(row) == "DWG")
          drawings.Add((PnPProjectDrawing)MakeProjectItem(row));
      }
      return drawings;
    }

    /// <summary>Where the project file lies on this machine: under the part's drawing folder.</summary>
    public string GetLocalResolvedFilePath(PnPProjectFile file)
    {
      string folder = string.IsNullOrEmpty(this.ProjectDwgDirectory) ? this.ProjectDirectory : this.ProjectDwgDirectory;
      return Path.Combine(folder ?? string.Empty, file.RelativeFileName ?? file.Name);
    }

    /// <summary>
    /// The project files the drawing refers to, handed on with a checkin: each external reference
    /// of its xref graph whose file is a drawing of a part of the plant project, as an "XREF" link
    /// from the drawing to that drawing (both paths relative to the plant project's folder).
    /// </summary>
    public virtual List<ProjectFileAssociation> GetAssociations(PnPProjectDrawing dwg, Database db)
    {
      List<ProjectFileAssociation> assocs = new List<ProjectFileAssociation>();
      PlantProject plant = this.OwnerPlantProject;
      if (null == dwg || null == db || null == plant)
      {
        return assocs;
      }
      string host = string.IsNullOrEmpty(db.Filename) ? dwg.AbsoluteFileName : db.Filename;
      XrefGraph graph = db.GetHostDwgXrefGraph(false);
      using (OpenCloseTransaction tr = db.TransactionManager.StartOpenCloseTransaction())
      {
        for (int i = 1; i < graph.NumNodes; i++)
        {
          ObjectId id = graph.GetXrefNode(i).BlockTableRecordId;
          BlockTableRecord xref = id.IsNull ? null : tr.GetObject(id, OpenMode.ForRead, false) as BlockTableRecord;
          if (null == xref || string.IsNullOrEmpty(xref.PathName))
          {
            continue;
          }
          string path = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(host), xref.PathName.Replace('\\', Path.DirectorySeparatorChar)));
          foreach (Project part in plant.ProjectParts)
          {
            PnPProjectDrawing target = part.GetPnPDrawingFiles().FirstOrDefault(d => string.Equals(Path.GetFullPath(d.AbsoluteFileName), path, StringComparison.OrdinalIgnoreCase));
            if (null != target && target.Guid != dwg.Guid)
            {
              assocs.Add(new ProjectFileAssociation(this.PartName, dwg.Guid, null, null, part.PartName, target.Guid, null, null, "XREF")
              {
                RelativeFileName1 = FileHelper.RelativePathTo(plant.ProjectFolderPath, host),
                RelativeFileName2 = FileHelper.RelativePathTo(plant.ProjectFolderPath, path),
                IsXrefAttach = !xref.IsFromOverlayReference,
                DwgHandle = xref.Handle.Value
              });
              break;
            }
          }
        }
      }
      return assocs;
    }

    protected void FireErrorOccurred(ProjectErrorOccurredEventArgs e)
    {
      ProjectErrorOccurredEventHandler handler = this.ErrorOccurred;
      if (null != handler)
      {
        handler(this, e);
      }
    }

    /// <summary>
    /// Puts the settings' autogenerated properties (AutoGenProperty elements: Name, Description,
    /// DisplayFormat, Increment) into the autogen table, as the project's own rows (no drawing).
    /// </summary>
    protected virtual void ConveyAutogenPropertiesToDb()
    {
      PnPDataObj.PnPDatabase cacheDb = this.CacheDatabase;
      PnPDataObj.PnPTable table = cacheDb.Tables[Project.DWGAUTOGENTABLENAME];
      PnPDataObj.PnPRowIdArray rows = new PnPDataObj.PnPRowIdArray();
      foreach (XmlElement element in this.GetElementsByTagName("AutoGenProperty"))
      {
        PnPDataObj.PnPRow row = table.NewRow();
        row["PnPDrawingGuid"] = string.Empty;
        row["Name"] = element.GetAttribute("Name");
        row["Description"] = element.GetAttribute("Description");
        row[DWGAUTOGENPROPDISPCOLUMN] = element.GetAttribute(DWGAUTOGENPROPDISPCOLUMN);
        row[DWGAUTOGENPROPLASTUSEDCOLUMN] = 0;
        int increment;
        row[DWGAUTOGENPROPINCCOLUMN] = int.TryParse(element.GetAttribute(DWGAUTOGENPROPINCCOLUMN), out increment) ? increment : 1;
        table.Rows.Add(row);
        rows.AddLast(row.RowId);
      }
      if (rows.Count > 0)
      {
        cacheDb.AcceptChanges(rows);
      }
    }

    /// <summary>The autogen rows of one drawing.</summary>
    public PnPDataObj.PnPRow[] SelectAutogenRows(string sGuid)
    {
      PnPDataObj.PnPDatabase cacheDb = this.CacheDatabase;
      if (!cacheDb.Tables.Contains(Project.DWGAUTOGENTABLENAME))
      {
        return new PnPDataObj.PnPRow[0];
      }
      return cacheDb.Tables[Project.DWGAUTOGENTABLENAME].Select(
        string.Format("PnPDrawingGuid = {0}", PnPDataObj.PnPDatabase.ToSQLLiteral(sGuid)));
    }

    private string GetRootAttribute(string name)
    {
      return null == this.DocumentElement ? string.Empty : this.DocumentElement.GetAttribute(name);
    }

    private void SetRootAttribute(string name, string value)
    {
      if (null == this.DocumentElement)
      {
        this.AppendChild(this.CreateElement("Project"));
      }
      this.DocumentElement.SetAttribute(name, value ?? string.Empty);
    }

    /// <summary>Names a file or folder in a settings section ("ProjectFiles/DataCacheFile"), made when missing.</summary>
    private void SetSectionFile(string section, string folder, string path)
    {
      if (string.IsNullOrEmpty(path))
      {
        return;
      }
      XmlElement element = this.DocumentElement;
      foreach (string name in section.Split('/'))
      {
        element = element[name] ?? (XmlElement)element.AppendChild(this.CreateElement(name));
      }
      SetFileAttributes(element, folder, path);
    }

    /// <summary>
    /// Names a file in an element as the project files do: relativeFileName below the folder (and
    /// fileName the file's name; "." for the folder itself), else fileName the full path; uncFileName empty.
    /// </summary>
    internal static void SetFileAttributes(XmlElement element, string folder, string path)
    {
      string full = Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar));
      string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
      bool below = full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
      // The folder itself is "." (a copy of the project in another folder finds its own).
      bool same = string.Equals(full.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, root, StringComparison.OrdinalIgnoreCase);
      element.SetAttribute("fileName", same ? "." : below ? Path.GetFileName(full) : full);
      element.SetAttribute("relativeFileName", same ? "." : below ? full.Substring(root.Length) : string.Empty);
      element.SetAttribute("uncFileName", string.Empty);
    }

    /// <summary>
    /// The file an element names: its relativeFileName under the folder, else its fileName (under
    /// the folder when not rooted); '\' (a file written on Windows) read as the platform's separator.
    /// </summary>
    internal static string ResolveFileAttributes(XmlElement element, string folder)
    {
      string relative = element.GetAttribute("relativeFileName");
      if (relative == ".")
        return folder;
      return Path.Combine(folder, string.IsNullOrEmpty(relative) ? element.GetAttribute("fileName") : relative).Replace('\\', Path.DirectorySeparatorChar);
    }
  }
}
