using System;

namespace Autodesk.ProcessPower.ProjectManager
{
  public delegate void DrawingBeginAddEventHandler(object sender, DrawingBeginAddEventArgs args);

  /// <summary>The start of adding a drawing to a part of the project: the part and the drawing's name.</summary>
  public class DrawingBeginAddEventArgs : EventArgs
  {
    public DrawingBeginAddEventArgs(Project project, string drawingName)
    {
      Project = project;
      DrawingName = drawingName;
    }

    public Project Project { get; private set; }
    public string DrawingName { get; private set; }
  }

  public delegate void DocFileDownloadingEventHandler(object sender, DocFileDownloadingEventArgs args);

  /// <summary>A project file about to be downloaded from the document server to its local path.</summary>
  public class DocFileDownloadingEventArgs : EventArgs
  {
    public DocFileDownloadingEventArgs(DocFile file, string localPath)
    {
      File = file;
      LocalPath = localPath;
    }

    public DocFile File { get; private set; }
    public string LocalPath { get; private set; }
  }

  public partial class PlantProject
  {
    /// <summary>Raised when adding a drawing to one of the project's parts starts.</summary>
    public event DrawingBeginAddEventHandler DrawingBeginAdd;

    internal void OnDrawingBeginAdd(Project part, string drawingName)
    {
      if (DrawingBeginAdd != null)
        DrawingBeginAdd(this, new DrawingBeginAddEventArgs(part, drawingName));
    }
  }
}
