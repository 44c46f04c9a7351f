using System;

namespace Autodesk.ProcessPower.ProjectManager
{
  public delegate void AddOrRemoveDrawingEventHandler(object sender, AddOrRemoveDrawingEventArgs eventArgs);

  /// <summary>A drawing added to (AddDwgFlag) or removed from a project part of the given type ("PnId", "Piping" ...).</summary>
  public class AddOrRemoveDrawingEventArgs : EventArgs
  {
    public AddOrRemoveDrawingEventArgs(bool addDwgFlag, string projectType)
    {
      AddDwgFlag = addDwgFlag;
      ProjectType = projectType;
    }

    public bool AddDwgFlag { get; private set; }
    public string ProjectType { get; private set; }
    /// <summary>The drawing's fingerprint guid (as the Data Manager compares it with the open drawing's).</summary>
    public string GuId { get; set; }
  }

  public partial class Project
  {
    /// <summary>Raised for every project part when a drawing is added to or removed from it.</summary>
    public static event AddOrRemoveDrawingEventHandler AddOrRemoveDrawingEvent;
  }
}
