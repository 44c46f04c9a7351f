namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The kinds of project items.</summary>
  public enum PnPProjectItemType
  {
    Drawing,
    Folder,
    Misc,
    Spec,
    File,
    // the names the ortho drawings UI (022) reads them by
    PnPProjectDrawing = Drawing,
    PnPProjectFolder = Folder,
    // the names the project manager tree (015) reads them by (a data link file is a misc item)
    DbLink = Misc,
    SpecItem = Spec,
    // the names 015 tests before removing a file's .pspc companion (a P&ID drawing's note cloud, a spec's companion)
    PidDrawing = Drawing,
    ProjectWorkWithSPECS = Spec
  }

  // The item's kind, as 006 (PnIDGUIUtil) reads it.
  public partial class PnPProjectItem
  {
    public PnPProjectItemType ItemType =>
      this is PnPProjectDrawing ? PnPProjectItemType.Drawing
      : this is PnPProjectFolder ? PnPProjectItemType.Folder
      : this is PnPProjectMiscItem ? PnPProjectItemType.Misc
      : this is PnPProjectSpecItem ? PnPProjectItemType.Spec
      : PnPProjectItemType.File;
  }
}
