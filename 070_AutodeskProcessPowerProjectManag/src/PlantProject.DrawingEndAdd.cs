using System;

namespace Autodesk.ProcessPower.ProjectManager
{
  public delegate void DrawingEndAddEventHandler(object sender, DrawingEndAddEventArgs args);

  /// <summary>The end of adding a drawing to a part of the project: whether it was added, and to which part.</summary>
  public class DrawingEndAddEventArgs : EventArgs
  {
    public DrawingEndAddEventArgs(bool added, string partName)
    {
      Added = added;
      PartName = partName;
    }

    public bool Added { get; private set; }
    public string PartName { get; private set; }
    /// <summary>The part the drawing was added to.</summary>
    public Project Project { get; internal set; }
  }

  public partial class PlantProject
  {
    /// <summary>Raised when adding a drawing to one of the project's parts has ended.</summary>
    public event DrawingEndAddEventHandler DrawingEndAdd;

    internal void OnDrawingEndAdd(bool added, string partName)
    {
      if (DrawingEndAdd != null)
        DrawingEndAdd(this, new DrawingEndAddEventArgs(added, partName) { Project = ProjectParts[partName] });
    }
  }
}
