// Stand-in for the CAD host's infinite plane (Autodesk.AutoCAD.Geometry.Plane): a point and a unit normal.
namespace Autodesk.AutoCAD.Geometry
{
    public class Plane : IDisposable
    {
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }

        public Plane(Point3d origin, Vector3d normal)
        {
            PointOnPlane = origin;
            Normal = normal.GetNormal();
        }

        /// <summary>The plane through three points, its normal by the right-hand rule.</summary>
        public Plane(Point3d point1, Point3d point2, Point3d point3) : this(point1, (point2 - point1).CrossProduct(point3 - point1)) { }

        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }

        public double DistanceTo(Point3d point) => Math.Abs(SignedDistanceTo(point));
        public double SignedDistanceTo(Point3d point) => (point - PointOnPlane).DotProduct(Normal);
        public Point3d ClosestPointTo(Point3d point) => point - Normal * SignedDistanceTo(point);
        public double GetSignedDistanceTo(Point3d point) => SignedDistanceTo(point);
        public void Dispose() { }
    }
}
