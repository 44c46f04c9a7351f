using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

// How the native P&ID objects draw: a line segment along its vertices, an asset as its block placed at its position and
// angle (so the host's display, and the drawable overrules over it such as 040's painter, see them).
namespace Autodesk.ProcessPower.PnIDObjects
{
  public partial class LineSegment
  {
    protected override bool SubWorldDraw(WorldDraw wd)
    {
      Point3dCollection vertices = Vertices;
      for (int i = 0; i + 1 < vertices.Count; i++)
        wd.Geometry.WorldLine(vertices[i], vertices[i + 1]);
      return true;
    }

    /// <summary>The point of the segment's path nearest the given one (its ends are not extended).</summary>
    public override Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
    {
      Point3dCollection vertices = Vertices;
      Point3d best = vertices.Count > 0 ? vertices[0] : givenPoint;
      for (int i = 0; i + 1 < vertices.Count; i++)
      {
        Vector3d span = vertices[i].GetVectorTo(vertices[i + 1]);
        double t = span.Length == 0 ? 0 : Math.Max(0, Math.Min(1, vertices[i].GetVectorTo(givenPoint).DotProduct(span) / span.DotProduct(span)));
        Point3d candidate = vertices[i] + span * t;
        if (candidate.DistanceTo(givenPoint) < best.DistanceTo(givenPoint))
          best = candidate;
      }
      return best;
    }

    public override Extents3d GeometricExtents
    {
      get
      {
        Point3dCollection vertices = Vertices;
        if (vertices.Count == 0)
          return base.GeometricExtents;
        var extents = new Extents3d(vertices[0], vertices[0]);
        foreach (Point3d vertex in vertices)
          extents.AddPoint(vertex);
        return extents;
      }
    }
  }

  public partial class Asset
  {
    protected override bool SubWorldDraw(WorldDraw wd)
    {
      ObjectId blockId = BlockTableRecord;
      if (blockId.IsNull)
        return true;
      wd.Geometry.PushModelTransform(Matrix3d.Displacement(Point3d.Origin.GetVectorTo(Position)) * Matrix3d.Rotation(XAxisAngle, Vector3d.ZAxis, Point3d.Origin));
      using (Transaction tr = blockId.Database.TransactionManager.StartOpenCloseTransaction())
        foreach (ObjectId id in (AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead))
          if (tr.GetObject(id, OpenMode.ForRead) is Entity entity && !(entity is AttributeDefinition))
            wd.Geometry.Draw(entity);
      wd.Geometry.PopModelTransform();
      return true;
    }

    /// <summary>The box of its block placed at its position and angle; its position alone when it draws no block.</summary>
    public override Extents3d GeometricExtents
    {
      get
      {
        Point3d position = Position;
        var extents = new Extents3d(position, position);
        ObjectId blockId = BlockTableRecord;
        if (blockId.IsNull)
          return extents;
        Matrix3d place = Matrix3d.Displacement(Point3d.Origin.GetVectorTo(position)) * Matrix3d.Rotation(XAxisAngle, Vector3d.ZAxis, Point3d.Origin);
        using (Transaction tr = blockId.Database.TransactionManager.StartOpenCloseTransaction())
          foreach (ObjectId id in (AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead))
            if (tr.GetObject(id, OpenMode.ForRead) is Entity entity && !(entity is AttributeDefinition))
            {
              try
              {
                Extents3d box = entity.GeometricExtents;
                extents.AddPoint(box.MinPoint.TransformBy(place));
                extents.AddPoint(box.MaxPoint.TransformBy(place));
              }
              catch (AutoCAD.Runtime.Exception)
              {
              }
            }
        return extents;
      }
    }
  }
}
