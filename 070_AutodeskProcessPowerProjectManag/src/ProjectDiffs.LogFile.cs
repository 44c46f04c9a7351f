namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class ProjectDiffs
  {
    /// <summary>The file the merge log was written to (015's compare window writes it), or null.</summary>
    public string LogFile { get; set; }
  }
}
