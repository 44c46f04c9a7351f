namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>A user-defined property of a drawing: name, value and description.</summary>
  public class DrawingCustomProperty
  {
    public string Name { get; set; }

    public string Value { get; set; }

    public string Description { get; set; }
  }
}
