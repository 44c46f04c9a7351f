namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A revision scheme of a document service.</summary>
  public interface DocRevDef
  {
    string Name { get; }

    string Description { get; }

    /// <summary>Whether new files get this scheme.</summary>
    bool IsDefault { get; set; }
  }

  /// <summary>A revision of a document service file: its label and the version it marks.</summary>
  public interface DocRevision
  {
    string Name { get; }

    DocVersion Version { get; }
  }

  /// <summary>A plant project as a document service keeps it: its folder there and its ids.</summary>
  public interface DocProject
  {
    string Name { get; }

    string Description { get; }

    DocFolder ProjectFolder { get; }

    /// <summary>The folder's path on the service, where it has one.</summary>
    string ProjectFolderPath { get; }

    string ProjectId { get; }

    string Id { get; }

    string ProjectFolderUrn { get; }

    /// <summary>When and by whom the project was last checked in (the open-from-service list shows it).</summary>
    System.DateTime CheckedInTime { get; }

    string CheckedInBy { get; }
  }
}
