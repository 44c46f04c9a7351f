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
      ScopeTableDef,
      // The tables the project compare window (015) reads: keywords, picklist values, object and symbol names,
      // file name formats, connection parts.
      GENERAL_KEYWORD,
      PICKLIST_VALUE,
      PnIdObjectName,
      IsoObjectName,
      NameFormat,
      SymbolNames,
      ANODE_PART,
      // The tables project setup (015) reads and writes: seed file, template and general information strings,
      // picklist values (P&ID and piping), report properties, style and tag format names.
      SEEDFILE_STRINGS,
      SEEDFILE_STRINGS_3D,
      DRAWING_TEMPLATE_STRINGS,
      GENERALINFORMATION_CATEGORY_STRINGS,
      GENERALINFORMATION_PROPERTY_STRINGS,
      eValues,
      ePAndIDSelectionSetValues,
      ModifyReportPnIdProperties,
      ModifyReportPipingProperties,
      PROJ_SETUP_REPORTS,
      tagFormat,
      atTAGFORMAT,
      atGRSTYLE,
      atANNOTATIONSTYLE,
      // The tables the 3D project setup pages (074) read and write: context (BOM/table type) descriptions, plant
      // property display names, joint property values, the product's branded names (status values).
      ContextDescription,
      PlantPropertyDisplayStrings,
      JointPropertyValues,
      PHID_AppBrandedProductNames,
      // more tables 074's setup pages read and write: class property, table field, annotation style, project and
      // data object names, tag formats
      Property,
      TableFields,
      StrTableClassProperty,
      AnnStyleName,
      PROJECT,
      PnPDataObjects,
      TagFormat,
      // more names 015's project setup pages read
      atLOGICALSHAPE,
      logicalShape,
      eDisplayName,
      CNSTRINGID,
      IDS_LAYER_NAMES,
      MANAGER_STRING_TABLE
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

    /// <summary>Sets the localized string of a key (a table's and a column's name) in a table.</summary>
    public void SetLocalizedString(StringTableType type, string tableName, string columnName, string value)
    {
      Dictionary<string, string> table;
      if (!m_tables.TryGetValue(type, out table))
      {
        table = new Dictionary<string, string>();
        m_tables.Add(type, table);
      }
      table[tableName + "|" + columnName] = value;
    }

    /// <summary>Sets the localized string of key in a table.</summary>
    public void AddLocalizedString(StringTableType type, string key, string value)
    {
      Dictionary<string, string> table;
      if (!m_tables.TryGetValue(type, out table))
      {
        table = new Dictionary<string, string>();
        m_tables.Add(type, table);
      }
      table[key] = value;
    }

    /// <summary>Removes the localized string of key from a table; false when it had none.</summary>
    public bool RemoveLocalizedString(StringTableType type, string key)
    {
      Dictionary<string, string> table;
      return null != key && m_tables.TryGetValue(type, out table) && table.Remove(key);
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
