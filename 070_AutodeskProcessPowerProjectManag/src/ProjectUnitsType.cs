namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The units a piping project is set up in.</summary>
  public enum ProjectUnitsType
  {
    Imperial,
    Metric
  }
}
