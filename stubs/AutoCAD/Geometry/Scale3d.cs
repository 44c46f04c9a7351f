// Stand-in for the CAD host's scale factors (Autodesk.AutoCAD.Geometry.Scale3d), moved here from DatabaseServices
// where the real library keeps it in Geometry.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Scale3d : IEquatable<Scale3d>
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Scale3d MultiplyBy(double factor) => new Scale3d(X * factor, Y * factor, Z * factor);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public bool Equals(Scale3d other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Scale3d s && Equals(s);
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => Point3d.Format(X, Y, Z);
    }
}
