using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class Project
  {
    /// <summary>The name the column is shown under: its DisplayName column attribute, else its name.</summary>
    public virtual string GetColumnDisplayName(PnPTable table, string columnName)
    {
      if (table == null || string.IsNullOrEmpty(columnName) || !table.AllColumns.Contains(columnName))
      {
        return columnName;
      }
      string displayName = table.GetColumnAttribute(columnName, PnPDatabase.DisplayNameAttribute);
      return string.IsNullOrEmpty(displayName) ? columnName : displayName;
    }

    /// <summary>The class's display name, followed by the class name in brackets when another class shows the same name.</summary>
    public virtual string GetUniqueClassDisplayName(string className)
    {
      string displayName = GetClassDisplayName(className);
      PnPDatabase db = DataLinksManager == null ? null : DataLinksManager.GetPnPDatabase();
      if (db == null)
      {
        return displayName;
      }
      foreach (PnPTable table in db.Tables)
      {
        if (!string.Equals(table.Name, className, StringComparison.OrdinalIgnoreCase)
          && string.Equals(GetClassDisplayName(table.Name), displayName, StringComparison.OrdinalIgnoreCase))
        {
          return displayName + " (" + className + ")";
        }
      }
      return displayName;
    }

    /// <summary>The column's display name in the class, followed by the column name in brackets when another column shows the same name.</summary>
    public virtual string GetUniqueColumnDisplayName(string className, string columnName)
    {
      PnPDatabase db = DataLinksManager == null ? null : DataLinksManager.GetPnPDatabase();
      PnPTable table = db == null || string.IsNullOrEmpty(className) || !db.Tables.Contains(className) ? null : db.Tables[className];
      string displayName = GetColumnDisplayName(table, columnName);
      if (table == null)
      {
        return displayName;
      }
      foreach (PnPColumn column in table.AllColumns)
      {
        if (!string.Equals(column.Name, columnName, StringComparison.OrdinalIgnoreCase)
          && string.Equals(GetColumnDisplayName(table, column.Name), displayName, StringComparison.OrdinalIgnoreCase))
        {
          return displayName + " (" + columnName + ")";
        }
      }
      return displayName;
    }
  }
}
