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
    PnPProjectFolder = Folder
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
