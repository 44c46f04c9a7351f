// Stand-in for the CAD host's object snap points (Autodesk.AutoCAD.DatabaseServices.Entity.GetOsnapPoints, ObjectSnapModes):
// the nearest point is the point closest to the pick point on the straight pieces the entity draws.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum ObjectSnapModes
    {
        ModeNear = 10,
    }

    public abstract partial class Entity
    {
        public void GetOsnapPoints(ObjectSnapModes snapMode, int gsSelectionMark, Point3d pickPoint, Point3d lastPoint, Matrix3d viewTransform, Point3dCollection snapPoints, IntegerCollection geometryIds)
        {
            if (snapMode != ObjectSnapModes.ModeNear)
                throw new Runtime.Exception(Runtime.ErrorStatus.NotImplementedYet);
            Point3d? nearest = null;
            foreach (var (a, b) in DrawnSegments())
            {
                Point3d p = a.IsEqualTo(b) ? a : new LineSegment3d(a, b).GetClosestPointTo(pickPoint);
                if (nearest == null || p.DistanceTo(pickPoint) < nearest.Value.DistanceTo(pickPoint))
                    nearest = p;
            }
            if (nearest != null)
                snapPoints.Add(nearest.Value);
        }
    }
}
