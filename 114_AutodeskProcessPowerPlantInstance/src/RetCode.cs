namespace Autodesk.ProcessPower.PlantInstance
{
  /// <summary>The return codes of the plant instance's calls; 054 names the type in a using alias only, its values come with their callers.</summary>
  public enum RetCode
  {
  }
}
