using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>What a new project part is made from.</summary>
  public class CreateProjectSettings
  {
    public string Name { get; set; }

    public string Description { get; set; }

    public string ProjectFolder { get; set; }

    public string DrawingFolder { get; set; }

    /// <summary>Where the part's cache database goes.</summary>
    public PnPDatabaseLink DatabaseLink { get; set; }

    /// <summary>The part the new one is copied from.</summary>
    public Project Template { get; set; }

    /// <summary>The plant project the part is made for.</summary>
    public PlantProject Owner { get; set; }
  }

  /// <summary>Makes the project parts of one kind (P&amp;ID, piping, ...): new ones from settings, empty ones to load.</summary>
  public abstract class PnPProjectPartFactory
  {
    public abstract Project CreateProject(CreateProjectSettings settings);

    public abstract Project CreateInstance();
  }
}
