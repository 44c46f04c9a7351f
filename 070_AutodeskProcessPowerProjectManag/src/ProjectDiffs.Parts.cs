namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The depth of a line in the merge log.</summary>
  public enum LogLevel
  {
    ll0,
    ll1,
    ll2,
    ll3,
    ll4
  }

  /// <summary>Why a conflict cannot be merged (a style whose class differs between the projects, ...).</summary>
  public class FatalError
  {
    public enum ErrorType
    {
      etStyleError,
      etStyleTypesError,
      TableInBaseClassMissing
    }

    public ErrorType Type { get; set; }

    public string Message { get; set; }

    public string TableName { get; set; }

    public string SourceProjectName { get; set; }

    public string TargetProjectName { get; set; }

    public string SourceTableName { get; set; }

    public string TargetTableName { get; set; }
  }

  public partial class Conflict
  {
    /// <summary>Why the conflict cannot be merged, or null.</summary>
    public FatalError Error { get; set; }

    /// <summary>Selects the conflict and every child conflict below it.</summary>
    public void SelectWithChildren()
    {
      Selected = true;
      if (null != ChildConflicts)
      {
        foreach (Conflict child in ChildConflicts.Values)
        {
          child.SelectWithChildren();
        }
      }
    }
  }

  /// <summary>A difference of an object (a style, setting, picklist, ...): its value in the source and here.</summary>
  public class ObjectConflict : Conflict
  {
    public object SourceObject { get; set; }

    public object TargetObject { get; set; }

    public string PropertyName { get; set; }
  }

  /// <summary>A difference of a column attribute, with the picklist conflicts that come with it.</summary>
  public class AttributeConflict : Conflict
  {
    public List<Conflict> PicklistConflicts { get; } = new List<Conflict>();

    /// <summary>The differences of the graphical styles, annotation styles and tag formats the attribute names.</summary>
    public List<Conflict> GraphStyleConflicts { get; } = new List<Conflict>();

    public List<Conflict> AnnoStyleConflicts { get; } = new List<Conflict>();

    public List<Conflict> TagConflicts { get; } = new List<Conflict>();
  }

  /// <summary>A difference of a table column, by its attributes.</summary>
  public class ColumnConflict : Conflict
  {
    public List<AttributeConflict> AttributeConflicts { get; } = new List<AttributeConflict>();

    /// <summary>The differences of the column's acquisitions.</summary>
    public List<Conflict> AcqConflicts { get; } = new List<Conflict>();
  }

  /// <summary>A difference of a table (class), by its columns.</summary>
  public class TableConflict : Conflict
  {
    public Dictionary<string, ColumnConflict> ColumnConflicts { get; } = new Dictionary<string, ColumnConflict>(StringComparer.OrdinalIgnoreCase);

    /// <summary>The differences of the table's own attributes and acquisitions.</summary>
    public List<AttributeConflict> AttributeConflicts { get; } = new List<AttributeConflict>();

    public List<Conflict> AcqConflicts { get; } = new List<Conflict>();

    /// <summary>Whether the table, or one of its columns, can't be merged as it stands.</summary>
    public bool HasErrors
    {
      get { return Error != null || Type == ConflictType.Error || ColumnConflicts.Values.Any(x => x.Error != null || x.Type == ConflictType.Error || x.Type == ConflictType.Warning); }
    }
  }

  /// <summary>A difference of a picklist: its values, the values the merge leaves in the target, and the list's shared setting.</summary>
  public class PickListConflict : ObjectConflict
  {
    public SortedList<string, PnPPicklistItem> MergedTargetItems { get; set; }

    /// <summary>The difference of the list's shared setting, or null.</summary>
    public Conflict ListSettingConflict { get; set; }
  }

  public partial class ProjectDiffs
  {
    /// <summary>The name of the part compared ("PnId", ...).</summary>
    public string PartName { get; set; }

    /// <summary>Set when the merge changed the part's symbol and style drawing.</summary>
    public bool PSSChanged { get; set; }

    /// <summary>Set when the merge changed the part's settings.</summary>
    public bool XmlChanged { get; set; }

    public Dictionary<string, Conflict> AnnoStyleConflicts { get; } = new Dictionary<string, Conflict>(StringComparer.OrdinalIgnoreCase);

    public List<Conflict> ColorSettingConflicts { get; } = new List<Conflict>();

    public Dictionary<string, Conflict> GeneralSettingConflicts { get; } = new Dictionary<string, Conflict>(StringComparer.OrdinalIgnoreCase);

    public Dictionary<string, Conflict> PiklistConflicts { get; } = new Dictionary<string, Conflict>(StringComparer.OrdinalIgnoreCase);

    public Dictionary<string, Conflict> ReportConflicts { get; } = new Dictionary<string, Conflict>(StringComparer.OrdinalIgnoreCase);

    public Dictionary<string, Conflict> TableConflicts { get; } = new Dictionary<string, Conflict>(StringComparer.OrdinalIgnoreCase);

    /// <summary>The custom data views that differ, by view id.</summary>
    public Dictionary<string, Conflict> DataViewConflicts { get; } = new Dictionary<string, Conflict>(StringComparer.OrdinalIgnoreCase);

    public void WriteToLog(string message, LogLevel level)
    {
      WriteToLog(message);
    }

    /// <summary>Logs a conflict: its kind and name.</summary>
    public void WriteToLog(Conflict conflict)
    {
      WriteToLog(conflict.Type + " " + conflict.Name);
    }

    public Logger NewLogger(Conflict conflict, LogLevel level)
    {
      return NewLogger(conflict);
    }

    public Logger NewLogger(Conflict conflict, int level)
    {
      return NewLogger(conflict);
    }
  }

  /// <summary>A file that differs between the part's folder and its document service folder.</summary>
  public class ChangedFile
  {
    public ChangedFile(string relativePath, DocFile file)
    {
      RelativePath = relativePath;
      File = file;
    }

    /// <summary>The file's path below the project folder.</summary>
    public string RelativePath { get; private set; }

    /// <summary>The server's file, or null when the server lacks it.</summary>
    public DocFile File { get; private set; }

    /// <summary>The file's path below the project folder (RelativePath).</summary>
    public string LocalPath
    {
      get { return RelativePath; }
    }

    /// <summary>The folder of LocalPath below the project folder.</summary>
    public string LocalDir
    {
      get { return Path.GetDirectoryName(RelativePath) ?? string.Empty; }
    }

    /// <summary>The server folder the file is (or goes) in, where known.</summary>
    public DocFolder Folder { get; set; }

    /// <summary>Whether the difference is to be carried over (the user's choice).</summary>
    public bool Resolve { get; set; }

    /// <summary>The local file's full path (set by whoever compares against a project folder).</summary>
    public string AbsolutePath { get; set; }
  }

  public partial class ChangedFiles
  {
    public List<ChangedFile> NoServerFiles { get; } = new List<ChangedFile>();

    public List<ChangedFile> NoLocalFiles { get; } = new List<ChangedFile>();

    public List<ChangedFile> UpdatedFiles { get; } = new List<ChangedFile>();

    public void AddNoServerFile(ChangedFile file)
    {
      NoServerFiles.Add(file);
    }

    public void AddNoLocalFile(ChangedFile file)
    {
      NoLocalFiles.Add(file);
    }

    public void AddUpdatedFile(ChangedFile file)
    {
      UpdatedFiles.Add(file);
    }
  }
}
