// Stand-in for the CAD host's 2D point and vector (Autodesk.AutoCAD.Geometry.Point2d / Vector2d).
namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d : IEquatable<Point2d>
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public Point2d(double[] xy) { X = xy[0]; Y = xy[1]; }
        public double[] ToArray() => new[] { X, Y };

        public double X { get; }
        public double Y { get; }

        public static Point2d Origin => new Point2d(0, 0);

        public double GetDistanceTo(Point2d p) => Math.Sqrt((X - p.X) * (X - p.X) + (Y - p.Y) * (Y - p.Y));
        public Vector2d GetVectorTo(Point2d p) => new Vector2d(p.X - X, p.Y - Y);
        public bool IsEqualTo(Point2d p) => GetDistanceTo(p) <= Tolerance.Global.EqualPoint;
        public bool IsEqualTo(Point2d p, Tolerance tolerance) => GetDistanceTo(p) <= tolerance.EqualPoint;

        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static bool operator ==(Point2d a, Point2d b) => a.Equals(b);
        public static bool operator !=(Point2d a, Point2d b) => !a.Equals(b);

        public bool Equals(Point2d other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Point2d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => Point3d.Format(X, Y);
    }

    public struct Vector2d : IEquatable<Vector2d>
    {
        public Vector2d(double x, double y) { X = x; Y = y; }

        public double X { get; }
        public double Y { get; }

        public static Vector2d XAxis => new Vector2d(1, 0);
        public static Vector2d YAxis => new Vector2d(0, 1);

        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        public bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;
        public Vector2d GetPerpendicularVector() => new Vector2d(-Y, X);
        public Vector2d GetNormal() => IsZeroLength() ? this : new Vector2d(X / Length, Y / Length);
        public double GetAngleTo(Vector2d v) => Math.Acos(Math.Max(-1, Math.Min(1, GetNormal().DotProduct(v.GetNormal()))));
        public bool IsParallelTo(Vector2d v) => Math.Abs(X * v.Y - Y * v.X) <= Tolerance.Global.EqualVector * Length * v.Length;
        public bool IsCodirectionalTo(Vector2d v) => IsParallelTo(v) && DotProduct(v) > 0;

        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.X + b.X, a.Y + b.Y);
        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Vector2d operator -(Vector2d a) => new Vector2d(-a.X, -a.Y);
        public static Vector2d operator *(Vector2d a, double s) => new Vector2d(a.X * s, a.Y * s);
        public static Vector2d operator *(double s, Vector2d a) => a * s;

        public double Length => Math.Sqrt(X * X + Y * Y);
        public double Angle => Math.Atan2(Y, X) < 0 ? Math.Atan2(Y, X) + 2 * Math.PI : Math.Atan2(Y, X);

        public static bool operator ==(Vector2d a, Vector2d b) => a.Equals(b);
        public static bool operator !=(Vector2d a, Vector2d b) => !a.Equals(b);
        public bool Equals(Vector2d other) => X == other.X && Y == other.Y;
        public override bool Equals(object obj) => obj is Vector2d v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
        public override string ToString() => Point3d.Format(X, Y);
    }
}
