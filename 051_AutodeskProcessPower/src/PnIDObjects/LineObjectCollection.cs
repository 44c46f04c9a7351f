using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDObjects {
  /// <summary>
  /// The line objects of a segment that a LineObjectFilter chose (LineSegment.GetLineObjectCollection).
  /// </summary>
  public class LineObjectCollection : List<LineObject> {
  }
}
