using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The part's items as the cloud document service walks them (044).</summary>
  public abstract partial class Project
  {
    /// <summary>The folder the part's files lie under on this machine.</summary>
    public string Root
    {
      get { return string.IsNullOrEmpty(this.ProjectDwgDirectory) ? this.ProjectDirectory : this.ProjectDwgDirectory; }
    }

    /// <summary>The items at the part's top (in no folder).</summary>
    public List<PnPProjectItem> ProjectItems
    {
      get { return GetProjectItems().Where(i => string.IsNullOrEmpty(i.Folder)).ToList(); }
    }

    /// <summary>The folder at a path relative to the drawing folder, or null.</summary>
    public PnPProjectFolder FindProjectFolderByPath(string relativeFolderPath)
    {
      string path = (relativeFolderPath ?? string.Empty).TrimEnd('\\', '/');
      return GetProjectItems().OfType<PnPProjectFolder>().FirstOrDefault(f => string.Equals(f.RelativeFolderPath, path, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Writes a drawing's name, folder and relative path to its row.</summary>
    public void UpdateProjectDrawing(PnPProjectDrawing drawing, bool bCommit)
    {
      UpdateProjectItem(drawing, bCommit);
    }
  }
}
