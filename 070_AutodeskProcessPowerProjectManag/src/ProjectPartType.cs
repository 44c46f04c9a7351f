namespace Autodesk.ProcessPower.ProjectManager
{
  /// <summary>The kinds of part a plant project holds.</summary>
  public enum ProjectPartType
  {
    ePnId,
    ePiping,
    eIso,
    eOrtho,
    eMisc
  }
}
