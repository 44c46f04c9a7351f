namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// Where the active drawing stands against the current plant project
  /// (PnPProjectUtils.DoesCurrentDwgBelongtoCurrentProject).
  /// </summary>
  public enum DwgProject
  {
    /// <summary>A part of the current project holds the drawing.</summary>
    Belongs,
    /// <summary>The same as Belongs.</summary>
    Yes = Belongs,
    /// <summary>The same as Belongs (the 3D data manager's name).</summary>
    kCurrentProject = Belongs,
    /// <summary>The same as Belongs: nothing keeps the drawing from the current project (the project manager's name).</summary>
    DwgProject_None = Belongs,
    /// <summary>The drawing has never been saved to a file.</summary>
    FileNotSaved,
    /// <summary>No part of the current project holds the drawing.</summary>
    FileNotInProject,
    /// <summary>A drawing template (.dwt) that no part holds.</summary>
    TemplateDrawingNotinProject,
    /// <summary>Another plant project (not the current one) holds the drawing.</summary>
    DrawingBelongsToOtherProject,
    /// <summary>The drawing lies in the current project's folder but the part that would hold it is not loaded.</summary>
    DwgBelongToCurrentProjectNotLoaded,
  }
}
