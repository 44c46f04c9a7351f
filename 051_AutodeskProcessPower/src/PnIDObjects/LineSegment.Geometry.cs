using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.PnIDObjects {
  // The segment's drawn geometry and nearest points, as the P&ID line list (063) highlights a piece of a line.
  public partial class LineSegment {
    /// <summary>Adds the segment's line as drawn: a polyline through its vertices.</summary>
    public void GetGeometry(DBObjectCollection geometry)
    {
      Point3dCollection vertices = Vertices;
      if (vertices.Count < 2)
        return;
      var line = new Polyline();
      for (int i = 0; i < vertices.Count; i++)
        line.AddVertexAt(i, new Point2d(vertices[i].X, vertices[i].Y), 0, 0, 0);
      line.Elevation = vertices[0].Z;
      geometry.Add(line);
    }

    /// <summary>The point of the segment nearest the given one (extend: the end pieces taken as endless lines).</summary>
    public Point3d GetClosestPointOnCurve(Point3d point, bool extend)
    {
      Point3dCollection vertices = Vertices;
      if (vertices.Count == 0)
        throw new Autodesk.AutoCAD.Runtime.Exception(Autodesk.AutoCAD.Runtime.ErrorStatus.InvalidInput);
      Point3d best = vertices[0];
      double bestDistance = best.DistanceTo(point);
      for (int i = 0; i + 1 < vertices.Count; i++)
      {
        Vector3d edge = vertices[i + 1] - vertices[i];
        double length2 = edge.DotProduct(edge);
        double t = length2 == 0 ? 0 : (point - vertices[i]).DotProduct(edge) / length2;
        bool first = i == 0, last = i + 2 == vertices.Count;
        if (!(extend && first))
          t = System.Math.Max(0, t);
        if (!(extend && last))
          t = System.Math.Min(1, t);
        Point3d candidate = vertices[i] + edge * t;
        if (candidate.DistanceTo(point) < bestDistance)
        {
          best = candidate;
          bestDistance = candidate.DistanceTo(point);
        }
      }
      return best;
    }
  }
}
