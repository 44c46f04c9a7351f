namespace Autodesk.ProcessPower.ProjectManager
{
  public partial class PlantProject
  {
    /// <summary>The project file (Project.xml) of the first plant project open; null when none is.</summary>
    public static string DefaultProject
    {
      get
      {
        PlantProject project = OpenProjects.FirstOrDefault();
        return project == null ? null : Path.Combine(project.ProjectFolderPath, ProjectFileName);
      }
    }
  }
}
