using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.Common
{
  /// <summary>
  /// The localized names of a plant project's classes, properties and runtime strings, by string
  /// table. A key not in the table is not found (the caller keeps its own name); no string table
  /// is read in yet, so none is found.
  /// </summary>
  public class AppStringTableReader
  {
    public enum StringTableType
    {
      RuntimeSTB,
      STT_Class,
      PID_CLASS_USER_NAME,
      BASIC_USER_CLASS_NAME,
      DISPLAY,
      STT_REPORT,
      TableColumnName,
      CustomLocStringTable,
      PID,
      // Tables 006 reads (annotation styles, property names, application/user data, 2D/3D class configuration,
      // table aliases, data link classes).
      AnnotationStyle,
      PropertyName,
      // The class properties' display names the P&ID line list (063) reads.
      PROPERTIES,
      ApplicationData,
      UserData,
      P2PConfiguration,
      P3PConfiguration,
      TableAlias,
      DataLinks,
      // Tables 036's tagging dialog reads.
      PnPBaseProject,
      PnPProject,
      PARAM_NAME,
      PIDFORMATNAME,
      TAGFORMAT,
      eStyles,
      // The part (class) table display names the 3D data manager (019) reads.
      kPartTables,
      // The class and table display names the ortho drawings UI (022) reads.
      Class = STT_Class,
      DisplayName = DISPLAY,
      ScopeTableDef
    }

    private readonly Dictionary<StringTableType, Dictionary<string, string>> m_tables = new Dictionary<StringTableType, Dictionary<string, string>>();

    /// <summary>The file of the localized display names (per UI culture) and the user's customization file; kept, not yet read.</summary>
    public string TranslationFile { get; set; }

    public string CustomizationFile { get; set; }

    public bool FindLocalizedString(StringTableType type, string key, ref string value)
    {
      Dictionary<string, string> table;
      string found;
      if (null == key || !m_tables.TryGetValue(type, out table) || !table.TryGetValue(key, out found))
      {
        return false;
      }
      value = found;
      return true;
    }

    public bool FindLocalizedString(StringTableType type, string tableName, string columnName, ref string value)
    {
      return FindLocalizedString(type, tableName + "|" + columnName, ref value);
    }
  }

  /// <summary>Helpers shared by the P&amp;ID parts.</summary>
  public static partial class PnPCommonMgdHelper
  {
    /// <summary>A nozzle's tag made unique by its owner: "N1" on owner 42 gives "N1_42".</summary>
    public static string BuildNozzleTag(string tag, int ownerId)
    {
      return string.Format("{0}_{1}", tag, ownerId);
    }
  }
}
