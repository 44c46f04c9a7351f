using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.ProcessPower.ProjectManager
{
  public delegate void DrawingToBeRemovedEventHandler(object sender, DrawingToBeRemovedEventArgs args);

  /// <summary>A drawing about to be taken out of a project part: its id in the part, and its database when it is open.</summary>
  public class DrawingToBeRemovedEventArgs : EventArgs
  {
    public DrawingToBeRemovedEventArgs(int dwgId, Database dwgDb)
    {
      DwgId = dwgId;
      DwgDb = dwgDb;
    }

    public int DwgId { get; private set; }
    public Database DwgDb { get; private set; }
  }

  public partial class Project
  {
    /// <summary>Raised (sender: the part) before a drawing is taken out of a project part.</summary>
    public static event DrawingToBeRemovedEventHandler DrawingToBeRemovedEvent;

    internal void OnDrawingToBeRemoved(int dwgId)
    {
      DrawingToBeRemovedEvent?.Invoke(this, new DrawingToBeRemovedEventArgs(dwgId, DataLinksManager.GetDrawing(dwgId)));
    }
  }
}
