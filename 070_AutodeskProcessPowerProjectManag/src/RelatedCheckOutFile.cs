namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A file related to a drawing being checked out or downloaded (an xref or other association), with the link.</summary>
  public class RelatedCheckOutFile
  {
    public RelatedCheckOutFile(PnPProjectFile file, ProjectFileAssociation association)
    {
      File = file;
      Association = association;
    }

    public PnPProjectFile File { get; private set; }

    public ProjectFileAssociation Association { get; private set; }
  }
}
