// Stand-in for the CAD host's 3D vector (Autodesk.AutoCAD.Geometry.Vector3d), with its real math.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Vector3d : IEquatable<Vector3d>
    {
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(double[] xyz) : this(xyz[0], xyz[1], xyz[2]) { }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double this[int index] => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new ArgumentOutOfRangeException(nameof(index));

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double LengthSqrd => X * X + Y * Y + Z * Z;

        public bool IsZeroLength() => IsZeroLength(Tolerance.Global);
        public bool IsZeroLength(Tolerance tolerance) => Length <= tolerance.EqualVector;

        public Vector3d GetNormal() => GetNormal(Tolerance.Global);
        public Vector3d GetNormal(Tolerance tolerance)
        {
            double length = Length;
            if (length <= tolerance.EqualVector)
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            return this / length;
        }

        public Vector3d Negate() => -this;
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

        public double GetAngleTo(Vector3d v)
        {
            double denominator = Length * v.Length;
            if (denominator == 0)
                return 0;
            double cos = Math.Max(-1.0, Math.Min(1.0, DotProduct(v) / denominator));
            return Math.Acos(cos);
        }

        /// <summary>Angle from this to v measured counter-clockwise about reference, in [0, 2pi).</summary>
        public double GetAngleTo(Vector3d v, Vector3d reference)
        {
            double angle = GetAngleTo(v);
            return CrossProduct(v).DotProduct(reference) < 0 ? 2 * Math.PI - angle : angle;
        }

        public bool IsParallelTo(Vector3d v) => IsParallelTo(v, Tolerance.Global);
        public bool IsParallelTo(Vector3d v, Tolerance tolerance)
        {
            if (IsZeroLength(tolerance) || v.IsZeroLength(tolerance))
                return false;
            return GetNormal().CrossProduct(v.GetNormal()).Length <= tolerance.EqualVector;
        }

        public bool IsCodirectionalTo(Vector3d v) => IsParallelTo(v) && DotProduct(v) > 0;
        public bool IsPerpendicularTo(Vector3d v) => IsPerpendicularTo(v, Tolerance.Global);
        public bool IsPerpendicularTo(Vector3d v, Tolerance tolerance)
        {
            if (IsZeroLength(tolerance) || v.IsZeroLength(tolerance))
                return false;
            return Math.Abs(GetNormal().DotProduct(v.GetNormal())) <= tolerance.EqualVector;
        }

        public Vector3d GetPerpendicularVector()
        {
            Vector3d axis = Math.Abs(X) < 1.0 / 64 && Math.Abs(Y) < 1.0 / 64 ? YAxis : ZAxis;
            return axis.CrossProduct(this).GetNormal();
        }

        public Vector3d TransformBy(Matrix3d matrix) => matrix.Apply(this);
        public Vector3d RotateBy(double angle, Vector3d axis) => TransformBy(Matrix3d.Rotation(angle, axis, Point3d.Origin));

        public bool IsEqualTo(Vector3d v) => IsEqualTo(v, Tolerance.Global);
        public bool IsEqualTo(Vector3d v, Tolerance tolerance) => (this - v).Length <= tolerance.EqualVector;

        public double[] ToArray() => new[] { X, Y, Z };

        public Vector3d Add(Vector3d v) => this + v;
        public Vector3d MultiplyBy(double s) => this * s;

        /// <summary>The unit vector, or the zero vector for a zero-length one.</summary>
        public Vector3d GetSafeNormal() => IsZeroLength() ? new Vector3d(0, 0, 0) : GetNormal();

        /// <summary>Removes the part along the normal: the vector's projection onto the plane of that normal.</summary>
        public Vector3d OrthoProjectTo(Vector3d planeNormal)
        {
            Vector3d n = planeNormal.GetNormal();
            return this - n * DotProduct(n);
        }

        /// <summary>Projects the vector along the direction onto the plane of the normal.</summary>
        public Vector3d ProjectTo(Vector3d planeNormal, Vector3d projectDirection)
        {
            double d = projectDirection.DotProduct(planeNormal);
            return Math.Abs(d) < 1e-12 ? OrthoProjectTo(planeNormal) : this - projectDirection * (DotProduct(planeNormal) / d);
        }

        /// <summary>The vector in the plane's own axes.</summary>
        public Vector2d Convert2d(Plane plane)
        {
            Vector3d v = Matrix3d.WorldToPlane(plane.Normal).Apply(this);
            return new Vector2d(v.X, v.Y);
        }

        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double s) => new Vector3d(a.X * s, a.Y * s, a.Z * s);
        public static Vector3d operator *(double s, Vector3d a) => a * s;
        public static Vector3d operator *(Matrix3d m, Vector3d a) => m.Apply(a);
        public static Vector3d operator /(Vector3d a, double s) => new Vector3d(a.X / s, a.Y / s, a.Z / s);
        public static bool operator ==(Vector3d a, Vector3d b) => a.Equals(b);
        public static bool operator !=(Vector3d a, Vector3d b) => !a.Equals(b);

        public bool Equals(Vector3d other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Vector3d v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => Point3d.Format(X, Y, Z);
    }
}
