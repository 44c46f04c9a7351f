using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnIDObjects {
  public partial class LineSegment {
    /// <summary>
    /// The index of the vertex at pt (bIsVertex), or of the span from vertex i to i+1 that pt lies on, within the
    /// tolerance; -1 when there is none.
    /// </summary>
    public unsafe int GetIndexAtPoint([global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)] bool bIsVertex, Point3d pt, double tolerance)
    {
      AcGePoint3dArray* vertices = &GetImpObj()->Vertices;
      int result = -1;
      for (int i = 0; i < vertices->Count && result < 0; i++)
      {
        if (bIsVertex)
        {
          if (vertices->Items[i].DistanceTo(pt) <= tolerance)
            result = i;
        }
        else if (i + 1 < vertices->Count && DistanceToSpan(vertices->Items[i], vertices->Items[i + 1], pt) <= tolerance)
        {
          result = i;
        }
      }
      System.GC.KeepAlive(this);
      return result;
    }

    private static double DistanceToSpan(Point3d start, Point3d end, Point3d pt)
    {
      Vector3d span = end - start;
      double length2 = span.DotProduct(span);
      double t = length2 == 0 ? 0 : System.Math.Max(0, System.Math.Min(1, (pt - start).DotProduct(span) / length2));
      return (start + span * t).DistanceTo(pt);
    }

    // The segment as a curve: parameter i is vertex i, straight between vertices.
    public override double StartParam => 0;

    public override unsafe double EndParam
    {
      get
      {
        double result = System.Math.Max(0, GetImpObj()->Vertices.Count - 1);
        System.GC.KeepAlive(this);
        return result;
      }
    }

    public override unsafe Point3d GetPointAtParameter(double value)
    {
      AcGePoint3dArray* vertices = &GetImpObj()->Vertices;
      if (vertices->Count == 0 || value < 0 || value > vertices->Count - 1)
        throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
      int i = System.Math.Min((int)value, vertices->Count - 1);
      Point3d result = i == vertices->Count - 1 ? vertices->Items[i] : vertices->Items[i] + (vertices->Items[i + 1] - vertices->Items[i]) * (value - i);
      System.GC.KeepAlive(this);
      return result;
    }
  }
}
