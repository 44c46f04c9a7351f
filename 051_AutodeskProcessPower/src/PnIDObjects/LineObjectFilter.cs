namespace Autodesk.ProcessPower.PnIDObjects {
  /// <summary>
  /// Chooses which line objects of a segment LineSegment.GetLineObjectCollection hands back.
  /// </summary>
  public abstract class LineObjectFilter {
    public abstract bool filter(LineObject lineObject);
  }
}
