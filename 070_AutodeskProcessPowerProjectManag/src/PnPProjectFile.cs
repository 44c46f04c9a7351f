namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>An item of a project (a file or folder), known by its guid.</summary>
  public class PnPProjectItem
  {
    public string Name { get; set; }

    public string Guid { get; set; }

    /// <summary>The project part the item belongs to.</summary>
    public Project OwnerProject { get; set; }
  }

  /// <summary>A file of the project, kept relative to the project's drawing folder.</summary>
  public class PnPProjectFile : PnPProjectItem
  {
    public string RelativeFileName { get; set; }

    /// <summary>Where the file lies on this machine (under its part's drawing folder).</summary>
    public string AbsoluteFileName
    {
      get { return null == OwnerProject ? RelativeFileName : OwnerProject.GetLocalResolvedFilePath(this); }
    }
  }

  /// <summary>A drawing of a project part, a row of the part's drawings table.</summary>
  public class PnPProjectDrawing : PnPProjectFile
  {
    /// <summary>The drawing's guid (its file's Guid).</summary>
    public string DrawingGuid
    {
      get { return Guid; }
    }

    /// <summary>The drawing's row id in its part's drawings table (-1 when the part does not hold it).</summary>
    public int Id
    {
      get { return null == OwnerProject || null == OwnerProject.DataLinksManager || string.IsNullOrEmpty(Guid) ? -1 : OwnerProject.DataLinksManager.GetDrawingId(Guid); }
    }

    public string ResolvedFilePath
    {
      get { return AbsoluteFileName; }
    }
  }

  /// <summary>A project file that a drawing refers to (an external reference), handed on with a checkin.</summary>
  public class ProjectFileAssociation
  {
    public ProjectFileAssociation(PnPProjectFile file, string referenceName)
    {
      File = file;
      ReferenceName = referenceName;
    }

    public PnPProjectFile File { get; private set; }

    public string ReferenceName { get; private set; }
  }
}
