// Stand-in for the CAD host's bounding box (Autodesk.AutoCAD.DatabaseServices.Extents3d / Scale3d / LineWeight).
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct Extents3d : IEquatable<Extents3d>
    {
        public Extents3d(Point3d min, Point3d max)
        {
            if (min.X > max.X || min.Y > max.Y || min.Z > max.Z)
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        public void Set(Point3d min, Point3d max) => this = new Extents3d(min, max);

        /// <summary>Grows the box to take in its corners moved by the vector.</summary>
        public void ExpandBy(Vector3d vector)
        {
            Point3d min = MinPoint + vector, max = MaxPoint + vector;
            MinPoint = new Point3d(Math.Min(MinPoint.X, min.X), Math.Min(MinPoint.Y, min.Y), Math.Min(MinPoint.Z, min.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, max.X), Math.Max(MaxPoint.Y, max.Y), Math.Max(MaxPoint.Z, max.Z));
        }

        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            Point3d[] all = points.ToArray();
            if (all.Length == 0)
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);
            return new Extents3d(
                new Point3d(all.Min(p => p.X), all.Min(p => p.Y), all.Min(p => p.Z)),
                new Point3d(all.Max(p => p.X), all.Max(p => p.Y), all.Max(p => p.Z)));
        }

        internal IEnumerable<Point3d> Corners()
        {
            for (int i = 0; i < 8; i++)
                yield return new Point3d((i & 1) == 0 ? MinPoint.X : MaxPoint.X, (i & 2) == 0 ? MinPoint.Y : MaxPoint.Y, (i & 4) == 0 ? MinPoint.Z : MaxPoint.Z);
        }

        public void AddPoint(Point3d point) => this = Of(new[] { MinPoint, MaxPoint, point });

        public void AddExtents(Extents3d other) => this = Of(new[] { MinPoint, MaxPoint, other.MinPoint, other.MaxPoint });

        public void TransformBy(Matrix3d matrix) => this = Of(Corners().Select(p => p.TransformBy(matrix)));

        public bool IsEqualTo(Extents3d other) => MinPoint.IsEqualTo(other.MinPoint) && MaxPoint.IsEqualTo(other.MaxPoint);

        public bool Equals(Extents3d other) => MinPoint == other.MinPoint && MaxPoint == other.MaxPoint;
        public override bool Equals(object obj) => obj is Extents3d e && Equals(e);
        public override int GetHashCode() => MinPoint.GetHashCode() ^ (MaxPoint.GetHashCode() * 31);
        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
        public static bool operator ==(Extents3d a, Extents3d b) => a.Equals(b);
        public static bool operator !=(Extents3d a, Extents3d b) => !a.Equals(b);
    }


    /// <summary>
    /// Only a few weights are listed, unlike the host's enum, which has a member for each standard
    /// lineweight up to 211.
    /// </summary>
    public enum LineWeight
    {
        ByLineWeightDefault = -3,
        ByBlock = -2,
        ByLayer = -1,
        LineWeight000 = 0,
        LineWeight025 = 25,
        LineWeight050 = 50,
        LineWeight100 = 100,
    }
}
