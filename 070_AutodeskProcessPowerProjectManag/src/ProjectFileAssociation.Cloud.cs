namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>
  /// An external reference as the cloud service registers it: both files' paths relative to the plant project's
  /// folder, whether the reference is attached (else overlaid) or nested in another reference, and the handle of the
  /// reference in the referencing drawing. The part that finds the drawing's references fills them in.
  /// </summary>
  public partial class ProjectFileAssociation
  {
    public string RelativeFileName1 { get; set; }

    public string RelativeFileName2 { get; set; }

    public bool IsXrefAttach { get; set; }

    public bool IsXrefNested { get; set; }

    public long DwgHandle { get; set; }
  }
}
