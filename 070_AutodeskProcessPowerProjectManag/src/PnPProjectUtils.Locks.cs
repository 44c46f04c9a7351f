using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.ProcessPower.ProjectManager
{
  public static partial class PnPProjectUtils
  {
    /// <summary>The file whose lock guards the plant project's settings: Project.lock beside its Project.xml; empty when it has no folder.</summary>
    public static string GetProjectLockPath(PlantProject project)
    {
      if (project == null || string.IsNullOrEmpty(project.ProjectFolderPath))
      {
        return string.Empty;
      }
      return Path.Combine(project.ProjectFolderPath, "Project.lock");
    }

    /// <summary>
    /// Whether the drawing can't be written: open read-only in the host, a read-only file, or a file another holds.
    /// doc is the host's open document of the file, or null.
    /// </summary>
    public static bool IsDrawingReadOnly(string fileName, out Document doc)
    {
      doc = null;
      foreach (Document open in Application.DocumentManager)
      {
        if (string.Equals(Path.GetFullPath(open.Name), Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase))
        {
          doc = open;
          return open.IsReadOnly;
        }
      }
      if (!File.Exists(fileName))
      {
        return false;
      }
      if ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0)
      {
        return true;
      }
      try
      {
        using (new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
        {
          return false;
        }
      }
      catch (IOException)
      {
        return true;
      }
    }
  }
}
