namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>An item of a project (a file or folder), known by its guid.</summary>
  public partial class PnPProjectItem
  {
    public string Name { get; set; }

    public string Guid { get; set; }

    /// <summary>The project part the item belongs to.</summary>
    public Project OwnerProject { get; set; }

    private int m_id = -1;

    /// <summary>The item's row id in its part's drawings table (-1 when not known).</summary>
    public virtual int Id
    {
      get { return m_id; }
      set { m_id = value; }
    }

    /// <summary>The guid of the item's row.</summary>
    public Guid RowGuid { get; set; }

    /// <summary>The guid of the folder that holds the item (null at the part's top).</summary>
    public string Folder { get; set; }
  }

  /// <summary>A file of the project, kept relative to the project's drawing folder.</summary>
  public class PnPProjectFile : PnPProjectItem
  {
    public string RelativeFileName { get; set; }

    /// <summary>Where the file lies on this machine (under its part's drawing folder); setting it sets the relative name below that folder.</summary>
    public string AbsoluteFileName
    {
      get { return null == OwnerProject ? RelativeFileName : OwnerProject.GetLocalResolvedFilePath(this); }
      set { RelativeFileName = null == OwnerProject ? value : OwnerProject.GetRelativeFilePath(value); }
    }

    public string ResolvedFilePath
    {
      get { return AbsoluteFileName; }
    }

    /// <summary>The file's name on a shared (UNC) location, where it has one.</summary>
    public string UniversalFileName { get; set; }
  }

  /// <summary>A drawing of a project part, a row of the part's drawings table.</summary>
  public class PnPProjectDrawing : PnPProjectFile
  {
    /// <summary>The drawing's guid (its file's Guid).</summary>
    public string DrawingGuid
    {
      get { return Guid; }
      set { Guid = value; }
    }

    /// <summary>The drawing's row id in its part's drawings table (-1 when the part does not hold it).</summary>
    public override int Id
    {
      get { return base.Id > 0 || null == OwnerProject || null == OwnerProject.DataLinksManager || string.IsNullOrEmpty(Guid) ? base.Id : OwnerProject.DataLinksManager.GetDrawingId(Guid); }
      set { base.Id = value; }
    }
  }

  /// <summary>A project file that a drawing refers to (an external reference), handed on with a checkin.</summary>
  public partial class ProjectFileAssociation
  {
    public ProjectFileAssociation(PnPProjectFile file, string referenceName)
    {
      File = file;
      ReferenceName = referenceName;
    }

    /// <summary>
    /// A link between two files as the document service keeps it: each side a project item (part and
    /// item guid) or a plain server document, with the version linked, and the kind of link (e.g. XREF).
    /// </summary>
    public ProjectFileAssociation(string projectPartName1, string itemGuid1, DocFile doc1, DocVersion version1,
      string projectPartName2, string itemGuid2, DocFile doc2, DocVersion version2, string assocType)
    {
      ProjectPartName1 = projectPartName1;
      ItemGuid1 = itemGuid1;
      Doc1 = doc1;
      Version1 = version1;
      ProjectPartName2 = projectPartName2;
      ItemGuid2 = itemGuid2;
      Doc2 = doc2;
      Version2 = version2;
      AssocType = assocType;
    }

    public PnPProjectFile File { get; private set; }

    public string ReferenceName { get; private set; }

    public string ProjectPartName1 { get; private set; }

    public string ItemGuid1 { get; private set; }

    public DocFile Doc1 { get; private set; }

    public DocVersion Version1 { get; private set; }

    public string ProjectPartName2 { get; private set; }

    public string ItemGuid2 { get; private set; }

    public DocFile Doc2 { get; private set; }

    public DocVersion Version2 { get; private set; }

    public string AssocType { get; private set; }
  }
}
