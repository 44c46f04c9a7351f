using System.Collections.Generic;

namespace Autodesk.ProcessPower.ProjectManager
{
  public enum ConflictType
  {
    Added,
    Modified,
    Deleted,
    Updated = Modified,
    Unchanged = Deleted + 1,
    SourceMismatch,
    Unique,
    cfMissingInTarget = Added,
    cfMissingInSource = Deleted,
    cfGeneralConflict = Modified,
    cfIdentical = Unchanged,
    // the names the compare window's pages (015) read the kinds by
    Missing = Added,
    MISSING = Added,
    New = Added,
    Conflict = Modified,
    Different = Modified,
    MODIFIED = Modified,
    SettingDifferent = Modified,
    OldOnly = Deleted,
    Identical = Unchanged,
    IDENTICAL = Unchanged,
    None = Unchanged,
    // a difference that can't be merged (Error) or is only reported (Warning); a heading of others (Parent, General);
    // a difference of a whole object or of one of its properties; a value neither project holds
    Warning = 20,
    Error,
    Parent,
    General,
    OBJECT,
    PROPERTY,
    MissingInBoth
  }

  public enum ConflictCategory
  {
    Block,
    Template,
    OrthoStyle,
    SupportFile,
    All,
    AttributeAssociationScheme,
    ColorSetting,
    ColorSettingsTable,
    GeneralSetting,
    Misc,
    PainterStyle,
    PainterStyleProperty,
    cgAnnotation,
    cgSymbols,
    cgTable,
    Picklist,
    PipingVariables,
    PnPColorSettings,
    PnPDataLinks,
    PnPPiping,
    ProjectSettings,
    ProjectSettingsFileFormat,
    ProjectSettingsWorkHistoryPromptType,
    SpecLevel
  }

  public enum ProjectDiffsLogLevel
  {
    Info,
    Debug,
    Debug1
  }

  /// <summary>
  /// One difference found when a project is compared with another (the source): what is added, changed or
  /// deleted, whether the user chose to merge it (Selected) and whether the merge is done (Fixed).
  /// </summary>
  public partial class Conflict
  {
    public string Name { get; set; }

    public ConflictType Type { get; set; }

    public ConflictCategory Category { get; set; }

    public bool Selected { get; set; } = true;

    public bool Fixed { get; set; }

    public Dictionary<string, Conflict> ChildConflicts { get; set; }
  }

  /// <summary>A difference of a file: the source's copy and this project's copy.</summary>
  public class FileConflict : Conflict
  {
    public string SourceName { get; set; }

    public string TargetName { get; set; }
  }

  /// <summary>The differences of a project compare, by kind, and the log of the merge that follows.</summary>
  public partial class ProjectDiffs
  {
    private readonly List<string> m_log = new List<string>();
    private int m_depth;

    /// <summary>When set, what only this project holds is not listed as deleted.</summary>
    public bool IgnoreDeleted { get; set; }

    public Dictionary<string, Conflict> BlockConflicts { get; } = new Dictionary<string, Conflict>();

    public Dictionary<string, Conflict> StyleConflicts { get; } = new Dictionary<string, Conflict>();

    public Dictionary<string, Conflict> OrthocubeConflicts { get; } = new Dictionary<string, Conflict>();

    public Dictionary<string, Conflict> SupportFileConflicts { get; } = new Dictionary<string, Conflict>();

    /// <summary>The lines written so far, indented by the loggers open.</summary>
    public IList<string> Log
    {
      get { return m_log; }
    }

    public void WriteToLog(string message, ProjectDiffsLogLevel level = ProjectDiffsLogLevel.Info)
    {
      m_log.Add(new string(' ', 2 * m_depth) + message);
    }

    /// <summary>Logs the merge of a conflict: its name now, whether it was fixed when disposed.</summary>
    public Logger NewLogger(Conflict conflict, ProjectDiffsLogLevel level = ProjectDiffsLogLevel.Debug)
    {
      return new Logger(this, conflict, level);
    }

    public class Logger : IDisposable
    {
      private readonly ProjectDiffs m_diffs;
      private readonly Conflict m_conflict;
      private readonly ProjectDiffsLogLevel m_level;

      public Logger(ProjectDiffs diffs, Conflict conflict, ProjectDiffsLogLevel level)
      {
        m_diffs = diffs;
        m_conflict = conflict;
        m_level = level;
        m_diffs.WriteToLog(conflict.Type + " " + conflict.Name, level);
        m_diffs.m_depth++;
      }

      public void Dispose()
      {
        m_diffs.m_depth--;
        m_diffs.WriteToLog(m_conflict.Name + (m_conflict.Fixed ? ": merged" : ": not merged"), m_level);
      }
    }
  }

  /// <summary>The files of a part that differ between its folder and its document service folder.</summary>
  public partial class ChangedFiles
  {
    /// <summary>Local files the server lacks (paths below the project folder).</summary>
    public List<string> Added { get; } = new List<string>();

    /// <summary>Server files the project folder lacks.</summary>
    public List<DocFile> Removed { get; } = new List<DocFile>();

    /// <summary>Files both hold.</summary>
    public List<DocFile> Common { get; } = new List<DocFile>();
  }

  [Flags]
  public enum CollectChangedSettingFilesSetting
  {
    None = 0,
    /// <summary>Local files the server does not hold are left out (they were deleted there).</summary>
    CheckDeleted = 1,
    CollectSchemaFile = 2,
    CollectAllFiles = 4,
    /// <summary>Collected for the vault document server.</summary>
    Vault = 8,
    /// <summary>Collected for the plant project's own files.</summary>
    ProcessPower = 16
  }
}
