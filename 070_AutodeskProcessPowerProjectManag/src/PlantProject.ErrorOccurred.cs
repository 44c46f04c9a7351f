using System;

namespace Autodesk.ProcessPower.ProjectManager
{
  public delegate void ProjectErrorEventHandler(object sender, ProjectErrorOccurredEventArgs e);

  public partial class PlantProject
  {
    /// <summary>Raised when an error occurs in one of the project's parts (the handler is given each part's error).</summary>
    public event ProjectErrorEventHandler ErrorOccurred
    {
      add { foreach (Project part in m_parts) part.ErrorOccurred += PartHandler(value); }
      remove { foreach (Project part in m_parts) part.ErrorOccurred -= PartHandler(value); }
    }

    private static ProjectErrorOccurredEventHandler PartHandler(ProjectErrorEventHandler handler)
    {
      return (ProjectErrorOccurredEventHandler)Delegate.CreateDelegate(typeof(ProjectErrorOccurredEventHandler), handler.Target, handler.Method);
    }
  }

  public static partial class PnPProjectUtils
  {
    /// <summary>The drawing format this release stamps in a project drawing's hints (the project format's number).</summary>
    public const string DWG_VERSION_CURRENT = PRJ_VERSION_CURRENT;
  }
}
