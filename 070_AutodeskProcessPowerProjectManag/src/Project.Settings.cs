using System.Collections.Specialized;
using System.Xml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.Common;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>When the user is asked for a work history note.</summary>
  public enum WorkHistoryPromptType
  {
    Unknown = -1,
    Never,
    OnSave,
    Always,
    // the names the project compare window (015) reads them by
    AlwaysOnClose = OnSave,
    AlwaysOnOpen = Always
  }

  /// <summary>A setting of the part: its category (settings section) and name.</summary>
  public class ProjectProperty
  {
    public ProjectProperty(string category, string name)
    {
      Category = category;
      Name = name;
    }

    public string Category { get; private set; }

    public string Name { get; private set; }

    /// <summary>The name the setting is shown by (its element's DisplayName attribute); the name when it has none.</summary>
    public string DisplayName { get; set; }
  }

  public class SpecDrivenPnIdProjectTypeEventArgs : EventArgs
  {
    public SpecDrivenPnIdProjectTypeEventArgs(bool bIsSpecDrivenOn)
    {
      IsSpecDrivenProject = bIsSpecDrivenOn;
    }

    public bool IsSpecDrivenProject { get; private set; }
  }

  public delegate void SpecDrivenPnIdProjectTypeChangedEventHandler(object sender, SpecDrivenPnIdProjectTypeEventArgs args);

  /// <summary>A value of a symbol picklist: the value and the block (symbol) it shows.</summary>
  public class PnPSymbolPicklistItem : PnPPicklistItem
  {
    public string SymbolName { get; set; }
  }

  /// <summary>The part's settings kept in its settings file, the style dictionaries of its symbol drawing and what its compare shares.</summary>
  public abstract partial class Project
  {
    public const string GENERALCATEGORY = "General";
    public const string PROJECTSTANDARDCOLUMN = "ProjectStandard";
    public const string PicklistSymbol = "Symbol";

    public event SpecDrivenPnIdProjectTypeChangedEventHandler SpecDrivenPnIdProjectTypeChanged;

    protected void RaiseSpecDrivenPnIdProjectTypeChangedEvent(SpecDrivenPnIdProjectTypeEventArgs args)
    {
      SpecDrivenPnIdProjectTypeChanged?.Invoke(this, args);
    }

    /// <summary>The part's symbol and style drawing (settings ProjectFiles/SymbolAndStyleCacheFile).</summary>
    public string SymbolAndStyleCacheFile
    {
      get { return GetSectionFile("ProjectFiles/SymbolAndStyleCacheFile"); }
      set { SetSectionPath("ProjectFiles/SymbolAndStyleCacheFile", value); }
    }

    public string ToolPaletteDirectory
    {
      get { return GetSectionFile("ProjectDirectories/ToolPaletteDirectory"); }
      set { SetSectionPath("ProjectDirectories/ToolPaletteDirectory", value); }
    }

    public string SubstitutionPalettesFile
    {
      get { return GetSectionFile("ProjectFiles/SubstitutionPalettesFile"); }
      set { SetSectionPath("ProjectFiles/SubstitutionPalettesFile", value); }
    }

    public string ReportQueriesDirectory
    {
      get { return GetSectionFile("ProjectDirectories/ReportQueriesDirectory"); }
      set { SetSectionPath("ProjectDirectories/ReportQueriesDirectory", value); }
    }

    public WorkHistoryPromptType WorkHistoryPromptType
    {
      get { return GetWorkHistoryPromptTypeEnumFromString(GetProjectPropertyValue(new ProjectProperty(GENERALCATEGORY, "WorkHistoryPromptType"))); }
      set { SetProjectPropertyValue(new ProjectProperty(GENERALCATEGORY, "WorkHistoryPromptType"), GetWorkHistoryPromptTypeStringFromEnum(value)); }
    }

    /// <summary>How far an annotation is placed from its object (0 when not set).</summary>
    public float AnnotationOffsetDistance
    {
      get
      {
        float value;
        return float.TryParse(GetProjectPropertyValue(new ProjectProperty(GENERALCATEGORY, "AnnotationOffsetDistance")), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0.0f;
      }
      set { SetProjectPropertyValue(new ProjectProperty(GENERALCATEGORY, "AnnotationOffsetDistance"), value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    }

    public static string GetWorkHistoryPromptTypeStringFromEnum(WorkHistoryPromptType type)
    {
      return type.ToString();
    }

    public static WorkHistoryPromptType GetWorkHistoryPromptTypeEnumFromString(string value)
    {
      WorkHistoryPromptType type;
      return Enum.TryParse(value, true, out type) ? type : WorkHistoryPromptType.Never;
    }

    /// <summary>A setting's value: the text of the element Category/Name of the settings; empty when not set.</summary>
    public string GetProjectPropertyValue(ProjectProperty property)
    {
      XmlElement element = null == this.DocumentElement ? null : this.DocumentElement.SelectSingleNode(property.Category + "/" + property.Name) as XmlElement;
      return null == element ? string.Empty : element.InnerText;
    }

    public void SetProjectPropertyValue(ProjectProperty property, string value)
    {
      GetSectionElement(property.Category + "/" + property.Name).InnerText = value ?? string.Empty;
    }

    /// <summary>The project item of a row of the drawings table, or null.</summary>
    public PnPProjectItem GetProjectItem(int rowId)
    {
      return GetProjectItems().FirstOrDefault(i => i.Id == rowId);
    }

    /// <summary>The name of a table (class) as the plant project shows it: its localized name, else its own.</summary>
    public string LocalTableName(string partName, PlantProject plantProject, string className)
    {
      string name = className;
      if (null != plantProject)
      {
        plantProject.GetStringTableReader().FindLocalizedString(AppStringTableReader.StringTableType.STT_Class, className, ref name);
      }
      return name;
    }

    /// <summary>Adds the row ids of a metadata table to rowid.</summary>
    protected void CollectMetadataRowIds(string tableName, PnPRowIdArray rowid)
    {
      PnPDatabase db = this.CacheDatabase;
      if (null == db || !db.Tables.Contains(tableName))
      {
        return;
      }
      foreach (PnPRow row in db.Tables[tableName].Select())
      {
        if (!rowid.Contains(row.RowId))
        {
          rowid.AddLast(row.RowId);
        }
      }
    }

    /// <summary>Hands a tag registry event on to the part's handler.</summary>
    protected void TagRegistryEventOccured(TagRegistryEventArgs e)
    {
      TagRegistryEventHandler(this, e);
    }

    /// <summary>Updates the values of the rows of one table that come from outside the drawing.</summary>
    public virtual bool UpdateExternalAcquisitionValues(int dwgId, string tableName, string columnName, PnPRowIdArray rowIds)
    {
      return dwgId > 0;
    }

    public virtual bool UpdateExternalAcquisitionValues(int dwgId, StringCollection tblNames)
    {
      return dwgId > 0;
    }

    #region styles of the symbol and style drawing

    /// <summary>The style of that name in a style dictionary of the drawing, or null id.</summary>
    public static ObjectId GetStyle(Database db, string name, string dictionaryName)
    {
      using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
      {
        DBDictionary styles = GetStyleDictionary(tr, db, dictionaryName, OpenMode.ForRead);
        return null != styles && styles.Contains(name) ? styles.GetAt(name) : ObjectId.Null;
      }
    }

    /// <summary>The styles of a style dictionary of the part's symbol and style drawing, by name.</summary>
    public Dictionary<string, ObjectId> GetAllStyles(string dictionaryName)
    {
      Dictionary<string, ObjectId> styles = new Dictionary<string, ObjectId>(StringComparer.OrdinalIgnoreCase);
      Database db = this.SymbolAndStyleDwg;
      if (null == db)
      {
        return styles;
      }
      using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
      {
        DBDictionary dict = GetStyleDictionary(tr, db, dictionaryName, OpenMode.ForRead);
        if (null != dict)
        {
          foreach (DBDictionaryEntry entry in dict)
          {
            styles[entry.Key] = entry.Value;
          }
        }
      }
      return styles;
    }

    /// <summary>Erases the style of that name from a style dictionary of the drawing; false when it has none.</summary>
    public bool DeleteStyle(Database db, string name, string dictionaryName)
    {
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        DBDictionary dict = GetStyleDictionary(tr, db, dictionaryName, OpenMode.ForWrite);
        if (null == dict || !dict.Contains(name))
        {
          return false;
        }
        DBObject style = tr.GetObject(dict.GetAt(name), OpenMode.ForWrite);
        dict.Remove(name);
        style.Erase();
        tr.Commit();
        return true;
      }
    }

    /// <summary>Whether two styles (of two drawings) hold the same values: same kind and the same public values.</summary>
    public bool CompareStyles(Transaction tSource, DBObject sourceStyle, Transaction tTarget, DBObject targetStyle)
    {
      if (null == sourceStyle || null == targetStyle || sourceStyle.GetType() != targetStyle.GetType())
      {
        return false;
      }
      foreach (System.Reflection.PropertyInfo property in sourceStyle.GetType().GetProperties())
      {
        if (property.DeclaringType == typeof(DBObject) || property.GetIndexParameters().Length > 0 || !property.CanRead
          || !(property.PropertyType.IsPrimitive || property.PropertyType == typeof(string) || property.PropertyType.IsEnum))
        {
          continue;
        }
        if (!Equals(property.GetValue(sourceStyle, null), property.GetValue(targetStyle, null)))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>Whether two annotation styles hold the same values (as CompareStyles).</summary>
    public bool CompareAnnoStyles(Transaction tSource, DBObject sourceStyle, Transaction tTarget, DBObject targetStyle)
    {
      return CompareStyles(tSource, sourceStyle, tTarget, targetStyle);
    }

    /// <summary>A style dictionary of the drawing: named objects dictionary / Autodesk_PNP / dictionaryName; null when missing.</summary>
    private static DBDictionary GetStyleDictionary(Transaction tr, Database db, string dictionaryName, OpenMode mode)
    {
      DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
      DBDictionary root = nod.Contains("Autodesk_PNP") ? tr.GetObject(nod.GetAt("Autodesk_PNP"), OpenMode.ForRead) as DBDictionary : null;
      return null != root && root.Contains(dictionaryName) ? tr.GetObject(root.GetAt(dictionaryName), mode) as DBDictionary : null;
    }

    #endregion

    #region compare: what a style or block conflict takes with it

    /// <summary>Makes each graphical style conflict a child of the conflict of the class (table) the style belongs to (its ClassName).</summary>
    protected void PropagateStylesInClasses(Project tempPrj, ProjectDiffs diffs)
    {
      PropagateInClasses(diffs.StyleConflicts.Values, diffs.TableConflicts);
    }

    /// <summary>Makes each annotation style conflict a child of the conflict of the class it belongs to.</summary>
    protected void PropagateAnnoStylesInClasses(Project tempPrj, ProjectDiffs diffs)
    {
      PropagateInClasses(diffs.AnnoStyleConflicts.Values, diffs.TableConflicts);
    }

    private static void PropagateInClasses(IEnumerable<Conflict> styleConflicts, Dictionary<string, Conflict> tableConflicts)
    {
      foreach (Conflict style in styleConflicts)
      {
        Conflict table;
        string className = StyleValue(style, "ClassName");
        if (!string.IsNullOrEmpty(className) && tableConflicts.TryGetValue(className, out table))
        {
          if (null == table.ChildConflicts)
          {
            table.ChildConflicts = new Dictionary<string, Conflict>();
          }
          table.ChildConflicts[style.Name] = style;
        }
      }
    }

    /// <summary>A text property of the source style of a style conflict (its SourceObject is the style's id), or null.</summary>
    private static string StyleValue(Conflict style, string property)
    {
      ObjectConflict oc = style as ObjectConflict;
      if (null == oc || !(oc.SourceObject is ObjectId))
      {
        return null;
      }
      ObjectId id = (ObjectId)oc.SourceObject;
      using (Transaction tr = id.Database.TransactionManager.StartOpenCloseTransaction())
      {
        DBObject obj = tr.GetObject(id, OpenMode.ForRead);
        System.Reflection.PropertyInfo info = obj.GetType().GetProperty(property);
        return null == info ? null : info.GetValue(obj, null) as string;
      }
    }

    /// <summary>
    /// Makes each block conflict whose block a style names (the style's SymbolName) a child of that
    /// style's conflict, so merging the style takes the block with it.
    /// </summary>
    protected void PropagateBlocksInStyles(Project tempPrj, IEnumerable<Conflict> styleConflicts, Dictionary<string, Conflict> blockConflicts)
    {
      foreach (Conflict style in styleConflicts)
      {
        string block = StyleValue(style, "SymbolName");
        Conflict blockConflict;
        if (!string.IsNullOrEmpty(block) && blockConflicts.TryGetValue(block, out blockConflict))
        {
          if (null == style.ChildConflicts)
          {
            style.ChildConflicts = new Dictionary<string, Conflict>();
          }
          style.ChildConflicts[block] = blockConflict;
        }
      }
    }

    /// <summary>Marks table conflicts whose parent table the other project lacks as not to be merged.</summary>
    protected void VerifyTablesParents(Project tempPrj, ProjectDiffs diffs)
    {
      PnPDatabase target = this.CacheDatabase;
      PnPDatabase source = tempPrj.CacheDatabase;
      if (null == target || null == source)
      {
        return;
      }
      foreach (Conflict c in diffs.TableConflicts.Values)
      {
        if (!source.Tables.Contains(c.Name))
        {
          continue;
        }
        string parent = source.Tables[c.Name].BaseTableName;
        if (!string.IsNullOrEmpty(parent) && !target.Tables.Contains(parent) && !diffs.TableConflicts.ContainsKey(parent))
        {
          c.Selected = false;
        }
      }
    }

    /// <summary>The report configurations of the part (*.atr files in its report folder) that differ from the other's.</summary>
    protected void CompareReports(Project tempPrj, ProjectDiffs diffs)
    {
      CompareFolderFiles(tempPrj.ReportQueriesDirectory, this.ReportQueriesDirectory, diffs.ReportConflicts);
    }

    /// <summary>The support files (the substitution palettes) that differ from the other's.</summary>
    protected void CompareSupportFiles(Project tempPrj, ProjectDiffs diffs)
    {
      string source = tempPrj.SubstitutionPalettesFile;
      if (string.IsNullOrEmpty(source) || !File.Exists(source))
      {
        return;
      }
      string target = this.SubstitutionPalettesFile;
      bool exists = !string.IsNullOrEmpty(target) && File.Exists(target);
      if (!exists || !File.ReadAllBytes(source).SequenceEqual(File.ReadAllBytes(target)))
      {
        string name = Path.GetFileName(source);
        diffs.SupportFileConflicts[name] = new FileConflict
        {
          Name = name,
          Type = exists ? ConflictType.Modified : ConflictType.Added,
          Category = ConflictCategory.SupportFile,
          SourceName = source,
          TargetName = target
        };
      }
    }

    /// <summary>The report file of that name in the part's report folder.</summary>
    public string GetReportResolvedPathName(string name)
    {
      return Path.Combine(this.ReportQueriesDirectory ?? this.ProjectDirectory ?? string.Empty, name);
    }

    /// <summary>Whether the report is one the product ships (named in the settings' Reports section with System="true").</summary>
    public bool IsReportSystem(string name)
    {
      XmlElement report = FindReportElement(name);
      return null != report && string.Equals(report.GetAttribute("System"), "true", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Lists a report in the settings' Reports section; false when it is listed already.</summary>
    public bool AddReport(string name, string file, bool system)
    {
      if (null != FindReportElement(name))
      {
        return false;
      }
      XmlElement report = (XmlElement)GetSectionElement("Reports").AppendChild(this.CreateElement("Report"));
      report.SetAttribute("Name", name);
      report.SetAttribute("System", system ? "true" : "false");
      SetFileAttributes(report, this.ProjectDirectory, file);
      return true;
    }

    /// <summary>
    /// Lists in diffs.DataViewConflicts (by id) each custom data view of tempPrj that this part lacks (Added) or holds
    /// otherwise (Modified), as an ObjectConflict of the two views whose children are what differs: "Name", "Scope"
    /// and each level by its position from "1" (OldOnly for a level only this part's view has); and, unless
    /// diffs.IgnoreDeleted, each view only this part holds (Deleted).
    /// </summary>
    public void CompareDataViews(Project tempPrj, ProjectDiffs diffs)
    {
      List<ProjectDataView> targetViews = this.Views;
      List<ProjectDataView> sourceViews = tempPrj.Views;
      foreach (ProjectDataView source in sourceViews)
      {
        ProjectDataView target = targetViews.FirstOrDefault(v => string.Equals(v.Id, source.Id, StringComparison.OrdinalIgnoreCase));
        Dictionary<string, Conflict> children = new Dictionary<string, Conflict>();
        if (null != target && target.Name != source.Name)
          children["Name"] = new Conflict { Name = "Name", Type = ConflictType.Modified, Category = ConflictCategory.ProjectSettings };
        if (null != target && target.Scope != source.Scope)
          children["Scope"] = new Conflict { Name = "Scope", Type = ConflictType.Modified, Category = ConflictCategory.ProjectSettings };
        int count = Math.Max(source.Levels.Count, null == target ? 0 : target.Levels.Count);
        for (int i = 0; i < count; i++)
        {
          ProjectDataViewLevel from = i < source.Levels.Count ? source.Levels[i] : null;
          ProjectDataViewLevel to = null != target && i < target.Levels.Count ? target.Levels[i] : null;
          if (null != from && null != to && from.Object == to.Object && from.Property == to.Property)
            continue;
          string key = (i + 1).ToString();
          children[key] = new Conflict { Name = key, Type = null == from ? ConflictType.OldOnly : null == to ? ConflictType.Added : ConflictType.Modified, Category = ConflictCategory.ProjectSettings };
        }
        if (null == target || children.Count > 0)
        {
          diffs.DataViewConflicts[source.Id] = new ObjectConflict { Name = source.Name, Type = null == target ? ConflictType.Added : ConflictType.Modified,
            Category = ConflictCategory.ProjectSettings, SourceObject = source, TargetObject = target, ChildConflicts = children };
        }
      }
      if (diffs.IgnoreDeleted)
        return;
      foreach (ProjectDataView target in targetViews.Where(t => !sourceViews.Any(v => string.Equals(v.Id, t.Id, StringComparison.OrdinalIgnoreCase))))
      {
        diffs.DataViewConflicts[target.Id] = new ObjectConflict { Name = target.Name, Type = ConflictType.Deleted, Category = ConflictCategory.ProjectSettings, TargetObject = target };
      }
    }

    /// <summary>
    /// Merges the selected data view conflicts: a view only tempPrj has is added, one only this part has removed, and
    /// a view both hold takes the source's name, scope and levels whose child conflicts are selected (a selected
    /// OldOnly level is dropped). The settings are saved by CommitMerge.
    /// </summary>
    public void MergeDataViews(Project tempPrj, ProjectDiffs diffs)
    {
      if (!SomethingSelected(diffs.DataViewConflicts.Values))
        return;
      diffs.WriteToLog(DataViewsSection);
      foreach (ObjectConflict c in diffs.DataViewConflicts.Values.OfType<ObjectConflict>().Where(x => x.Selected && !x.Fixed))
      {
        using (diffs.NewLogger(c))
        {
          ProjectDataView source = c.SourceObject as ProjectDataView;
          ProjectDataView target = c.TargetObject as ProjectDataView;
          if (null == source)
          {
            RemoveDataView(target.Id);
          }
          else
          {
            ProjectDataView merged = null == target ? new ProjectDataView { Id = source.Id, Name = source.Name, Scope = source.Scope } : (ProjectDataView)target.Clone();
            Func<string, bool> chosen = key => null != c.ChildConflicts && c.ChildConflicts.ContainsKey(key) && c.ChildConflicts[key].Selected;
            if (chosen("Name"))
              merged.Name = source.Name;
            if (chosen("Scope"))
              merged.Scope = source.Scope;
            for (int i = 0; i < source.Levels.Count; i++)
            {
              if (!chosen((i + 1).ToString()))
                continue;
              ProjectDataViewLevel level = new ProjectDataViewLevel(source.Levels[i].Object, source.Levels[i].Property);
              if (i < merged.Levels.Count)
                merged.Levels[i] = level;
              else
                merged.Levels.Add(level);
            }
            for (int i = merged.Levels.Count - 1; i >= source.Levels.Count; i--)
            {
              if (chosen((i + 1).ToString()))
                merged.Levels.RemoveAt(i);
            }
            SetDataView(merged);
          }
          c.Fixed = true;
          diffs.XmlChanged = true;
        }
      }
    }

    private XmlElement FindReportElement(string name)
    {
      if (null == this.DocumentElement)
      {
        return null;
      }
      foreach (XmlElement report in this.DocumentElement.SelectNodes("Reports/Report"))
      {
        if (string.Equals(report.GetAttribute("Name"), name, StringComparison.OrdinalIgnoreCase))
        {
          return report;
        }
      }
      return null;
    }

    private static void CompareFolderFiles(string sourceFolder, string targetFolder, Dictionary<string, Conflict> conflicts)
    {
      if (string.IsNullOrEmpty(sourceFolder) || !Directory.Exists(sourceFolder))
      {
        return;
      }
      foreach (string source in Directory.GetFiles(sourceFolder))
      {
        string name = Path.GetFileName(source);
        string target = string.IsNullOrEmpty(targetFolder) ? null : Path.Combine(targetFolder, name);
        bool exists = null != target && File.Exists(target);
        if (!exists || !File.ReadAllBytes(source).SequenceEqual(File.ReadAllBytes(target)))
        {
          conflicts[name] = new FileConflict { Name = name, Type = exists ? ConflictType.Updated : ConflictType.Added, Category = ConflictCategory.SupportFile, SourceName = source, TargetName = target };
        }
      }
    }

    #endregion

    /// <summary>The file or folder a settings section names (resolved below the part's folder), or null.</summary>
    private string GetSectionFile(string section)
    {
      XmlElement element = null == this.DocumentElement ? null : this.DocumentElement.SelectSingleNode(section) as XmlElement;
      return null == element ? null : ResolveFileAttributes(element, this.ProjectDirectory ?? string.Empty);
    }

    private void SetSectionPath(string section, string path)
    {
      if (string.IsNullOrEmpty(path))
      {
        return;
      }
      SetFileAttributes(GetSectionElement(section), this.ProjectDirectory ?? Path.GetDirectoryName(Path.GetFullPath(path)), path);
    }

    private XmlElement GetSectionElement(string section)
    {
      if (null == this.DocumentElement)
      {
        this.AppendChild(this.CreateElement("Project"));
      }
      XmlElement element = this.DocumentElement;
      foreach (string name in section.Split('/'))
      {
        element = element[name] ?? (XmlElement)element.AppendChild(this.CreateElement(name));
      }
      return element;
    }
  }

  public partial class PlantProject
  {
    private AppStringTableReader m_stringTableReader;

    /// <summary>Whether the plant project mixes metric and imperial parts.</summary>
    public bool MixedMetric { get; set; }

    /// <summary>The plant project's localized names.</summary>
    public AppStringTableReader GetStringTableReader()
    {
      return m_stringTableReader ?? (m_stringTableReader = new AppStringTableReader());
    }
  }
}
