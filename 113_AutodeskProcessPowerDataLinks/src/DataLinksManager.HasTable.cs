namespace Autodesk.ProcessPower.DataLinks
{
  /// <summary>Whether the project database holds a table (081's spec UI asks before using a part table).</summary>
  public partial class DataLinksManager
  {
    public bool HasTable(string tableName)
    {
      return !string.IsNullOrEmpty(tableName) && GetPnPDatabase() != null && GetPnPDatabase().Tables.Contains(tableName);
    }
  }
}
