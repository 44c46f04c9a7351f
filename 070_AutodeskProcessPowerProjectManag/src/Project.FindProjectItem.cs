namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class Project
  {
    /// <summary>The part's item whose row in the drawings table has the id, or null.</summary>
    public PnPProjectItem FindProjectItem(int rowId)
    {
      return GetProjectItem(rowId);
    }
  }
}
