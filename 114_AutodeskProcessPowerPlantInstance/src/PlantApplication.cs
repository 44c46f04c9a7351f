using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.PlantInstance
{
  /// <summary>
  /// The plant project the application has open (one at a time) and the events that tell the
  /// plug-ins when it opens, changes and closes.
  /// </summary>
  public static class PlantApplication
  {
    public delegate void CurrentProjectOpenedEventHandler();
    public delegate void CurrentProjectToBeClosedEventHandler();
    public delegate void CurrentProjectClosedEventHandler();
    public delegate void CurrentProjectModifiedEventHandler();

    public static event CurrentProjectOpenedEventHandler CurrentProjectOpenedEvent;
    public static event CurrentProjectToBeClosedEventHandler CurrentProjectToBeClosedEvent;
    public static event CurrentProjectClosedEventHandler CurrentProjectClosedEvent;
    public static event CurrentProjectModifiedEventHandler CurrentProjectModifiedEvent;

    /// <summary>The open plant project, or null.</summary>
    public static PlantProject CurrentProject { get; private set; }

    /// <summary>The part of that name ("PnId", "Piping", ...) of the open project, or null.</summary>
    public static Project ProjectPart(string partName)
    {
      return null == CurrentProject ? null : CurrentProject.ProjectPart(partName);
    }

    /// <summary>
    /// Makes the plant project whose Project.xml is given the current one (closing the one open
    /// before) and tells the plug-ins.
    /// </summary>
    public static PlantProject OpenProject(string projectXmlPath)
    {
      CloseCurrentProject();
      CurrentProject = PlantProject.LoadProject(projectXmlPath, true);
      FireCurrentProjectOpened();
      return CurrentProject;
    }

    /// <summary>Closes the current project, if any, telling the plug-ins before and after.</summary>
    public static void CloseCurrentProject()
    {
      if (null == CurrentProject)
      {
        return;
      }
      FireCurrentProjectToBeClosed();
      CurrentProject.Close();
      CurrentProject = null;
      FireCurrentProjectClosed();
    }

    public static void FireCurrentProjectOpened()
    {
      CurrentProjectOpenedEvent?.Invoke();
    }

    public static void FireCurrentProjectToBeClosed()
    {
      CurrentProjectToBeClosedEvent?.Invoke();
    }

    public static void FireCurrentProjectClosed()
    {
      CurrentProjectClosedEvent?.Invoke();
    }

    public static void FireCurrentProjectModified()
    {
      CurrentProjectModifiedEvent?.Invoke();
    }
  }
}
