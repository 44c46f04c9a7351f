namespace Autodesk.ProcessPower.ProjectManager
{
  public abstract partial class Project
  {
    /// <summary>
    /// A value of the part by kind: for CategoryType.Project the setting category/name (empty when not set). False for
    /// the other kinds (value unchanged).
    /// </summary>
    public bool GetPropertyValue(CategoryType type, string category, string name, ref string value)
    {
      if (type != CategoryType.Project || string.IsNullOrEmpty(category) || string.IsNullOrEmpty(name))
        return false;
      value = GetProjectPropertyValue(new ProjectProperty(category, name));
      return true;
    }
  }
}
