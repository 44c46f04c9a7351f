namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A property's metadata as the compare lists it: its name, display name and description.</summary>
  public class PropertyMetadata
  {
    public string Name { get; set; }

    public string DisplayName { get; set; }

    public string Description { get; set; }
  }
}
