using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class Project
  {
    /// <summary>The name the class (table) is shown under: its DisplayName table attribute, else its name.</summary>
    public virtual string GetClassDisplayName(string className)
    {
      PnPDatabase db = DataLinksManager == null ? null : DataLinksManager.GetPnPDatabase();
      if (db == null || string.IsNullOrEmpty(className) || !db.Tables.Contains(className))
      {
        return className;
      }
      string displayName = db.Tables[className].GetTableAttributeValue(PnPDatabase.DisplayNameAttribute);
      return string.IsNullOrEmpty(displayName) ? className : displayName;
    }
  }
}
