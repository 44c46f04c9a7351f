// Stand-in for the CAD host's 4x4 transformation matrix (Autodesk.AutoCAD.Geometry.Matrix3d), with its real math.
// A default-constructed matrix is the identity.
namespace Autodesk.AutoCAD.Geometry
{
    public struct Matrix3d : IEquatable<Matrix3d>
    {
        private readonly double[] m_elements; // row-major 4x4; null means identity

        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16)
                throw new ArgumentException("A Matrix3d takes 16 values.", nameof(data));
            m_elements = (double[])data.Clone();
        }

        private double[] Elements => m_elements ?? IdentityElements();

        private static double[] IdentityElements() => new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        public static Matrix3d Identity => new Matrix3d(IdentityElements());

        public double this[int row, int column] => Elements[row * 4 + column];
        public double ElementAt(int row, int column) => this[row, column];

        public double[] ToArray() => (double[])Elements.Clone();

        public Vector3d Translation => new Vector3d(this[0, 3], this[1, 3], this[2, 3]);

        public CoordinateSystem3d CoordinateSystem3d =>
            new CoordinateSystem3d(Point3d.Origin.TransformBy(this), Vector3d.XAxis.TransformBy(this), Vector3d.YAxis.TransformBy(this));

        public static Matrix3d Displacement(Vector3d vector) =>
            new Matrix3d(new double[] { 1, 0, 0, vector.X, 0, 1, 0, vector.Y, 0, 0, 1, vector.Z, 0, 0, 0, 1 });

        public static Matrix3d Scaling(double scale, Point3d center)
        {
            double tx = center.X * (1 - scale), ty = center.Y * (1 - scale), tz = center.Z * (1 - scale);
            return new Matrix3d(new double[] { scale, 0, 0, tx, 0, scale, 0, ty, 0, 0, scale, tz, 0, 0, 0, 1 });
        }

        /// <summary>Rotation by angle (radians, right hand) about axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var rotation = new Matrix3d(new double[]
            {
                t * u.X * u.X + c,       t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y, 0,
                t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c,       t * u.Y * u.Z - s * u.X, 0,
                t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c,       0,
                0, 0, 0, 1,
            });
            return Displacement(center.GetAsVector()) * rotation * Displacement(-center.GetAsVector());
        }

        /// <summary>Maps the "from" coordinate system onto the "to" coordinate system.</summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
        {
            Matrix3d from = FromAxes(fromOrigin, fromXAxis, fromYAxis, fromZAxis);
            Matrix3d to = FromAxes(toOrigin, toXAxis, toYAxis, toZAxis);
            return to * from.Inverse();
        }

        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();
        public static Matrix3d WorldToPlane(Plane plane) => PlaneToWorld(plane).Inverse();
        public static Matrix3d PlaneToWorld(Plane plane) => Displacement(plane.PointOnPlane.GetAsVector()) * PlaneToWorld(plane.Normal);

        /// <summary>Maps the world XY plane onto the plane through the origin with this normal (arbitrary axis rule).</summary>
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            Vector3d z = normal.GetNormal();
            Vector3d x = Math.Abs(z.X) < 1.0 / 64 && Math.Abs(z.Y) < 1.0 / 64 ? Vector3d.YAxis.CrossProduct(z).GetNormal() : Vector3d.ZAxis.CrossProduct(z).GetNormal();
            Vector3d y = z.CrossProduct(x).GetNormal();
            return FromAxes(Point3d.Origin, x, y, z);
        }

        private static Matrix3d FromAxes(Point3d origin, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new double[] { x.X, y.X, z.X, origin.X, x.Y, y.Y, z.Y, origin.Y, x.Z, y.Z, z.Z, origin.Z, 0, 0, 0, 1 });

        public Matrix3d PostMultiplyBy(Matrix3d right) => this * right;
        public Matrix3d PreMultiplyBy(Matrix3d left) => left * this;

        public Matrix3d Transpose()
        {
            double[] e = Elements, r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[j * 4 + i] = e[i * 4 + j];
            return new Matrix3d(r);
        }

        /// <summary>Gauss-Jordan inverse; a singular matrix throws.</summary>
        public Matrix3d Inverse()
        {
            double[] a = Elements.ToArray();
            double[] inv = IdentityElements();
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                    if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col]))
                        pivot = row;
                if (Math.Abs(a[pivot * 4 + col]) < 1e-300)
                    throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Singular matrix");
                SwapRows(a, col, pivot);
                SwapRows(inv, col, pivot);
                double d = a[col * 4 + col];
                for (int j = 0; j < 4; j++) { a[col * 4 + j] /= d; inv[col * 4 + j] /= d; }
                for (int row = 0; row < 4; row++)
                {
                    if (row == col) continue;
                    double f = a[row * 4 + col];
                    if (f == 0) continue;
                    for (int j = 0; j < 4; j++) { a[row * 4 + j] -= f * a[col * 4 + j]; inv[row * 4 + j] -= f * inv[col * 4 + j]; }
                }
            }
            return new Matrix3d(inv);
        }

        private static void SwapRows(double[] m, int r1, int r2)
        {
            if (r1 == r2) return;
            for (int j = 0; j < 4; j++)
            {
                double t = m[r1 * 4 + j]; m[r1 * 4 + j] = m[r2 * 4 + j]; m[r2 * 4 + j] = t;
            }
        }

        /// <summary>
        /// Only the upper-left 3x3 block is used, whereas AutoCAD gives the determinant of the
        /// whole 4x4 matrix. The two agree when the bottom row is 0,0,0,1, but differ for a matrix
        /// with a projective bottom row.
        /// </summary>
        public double Determinant()
        {
            try { return Elements.Length == 16 ? DeterminantOf3x3() : 0; } catch { return 0; }
        }

        private double DeterminantOf3x3() =>
            this[0, 0] * (this[1, 1] * this[2, 2] - this[1, 2] * this[2, 1])
            - this[0, 1] * (this[1, 0] * this[2, 2] - this[1, 2] * this[2, 0])
            + this[0, 2] * (this[1, 0] * this[2, 1] - this[1, 1] * this[2, 0]);

        /// <summary>True when the axes stay perpendicular and of one common length.</summary>
        /// <summary>True when the axes stay perpendicular, whatever their lengths.</summary>
        public bool IsScaledOrtho()
        {
            Vector3d x = Apply(Vector3d.XAxis), y = Apply(Vector3d.YAxis), z = Apply(Vector3d.ZAxis);
            double e = Tolerance.Global.EqualVector;
            return Math.Abs(x.GetNormal().DotProduct(y.GetNormal())) <= e && Math.Abs(y.GetNormal().DotProduct(z.GetNormal())) <= e
                && Math.Abs(x.GetNormal().DotProduct(z.GetNormal())) <= e;
        }

        public bool IsUniscaledOrtho() => IsUniscaledOrtho(Tolerance.Global);
        public bool IsUniscaledOrtho(Tolerance tolerance)
        {
            Vector3d x = Apply(Vector3d.XAxis), y = Apply(Vector3d.YAxis), z = Apply(Vector3d.ZAxis);
            double l = x.Length;
            return Math.Abs(y.Length - l) <= tolerance.EqualVector && Math.Abs(z.Length - l) <= tolerance.EqualVector
                && Math.Abs(x.DotProduct(y)) <= tolerance.EqualVector && Math.Abs(y.DotProduct(z)) <= tolerance.EqualVector
                && Math.Abs(x.DotProduct(z)) <= tolerance.EqualVector;
        }

        public double GetScale() => Math.Pow(Math.Abs(DeterminantOf3x3()), 1.0 / 3);

        public bool IsEqualTo(Matrix3d other) => IsEqualTo(other, Tolerance.Global);
        public bool IsEqualTo(Matrix3d other, Tolerance tolerance)
        {
            double[] a = Elements, b = other.Elements;
            for (int i = 0; i < 16; i++)
                if (Math.Abs(a[i] - b[i]) > tolerance.EqualPoint)
                    return false;
            return true;
        }

        internal Point3d Apply(Point3d p)
        {
            double[] e = Elements;
            double x = e[0] * p.X + e[1] * p.Y + e[2] * p.Z + e[3];
            double y = e[4] * p.X + e[5] * p.Y + e[6] * p.Z + e[7];
            double z = e[8] * p.X + e[9] * p.Y + e[10] * p.Z + e[11];
            double w = e[12] * p.X + e[13] * p.Y + e[14] * p.Z + e[15];
            return w == 1 || w == 0 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }

        internal Vector3d Apply(Vector3d v)
        {
            double[] e = Elements;
            return new Vector3d(e[0] * v.X + e[1] * v.Y + e[2] * v.Z, e[4] * v.X + e[5] * v.Y + e[6] * v.Z, e[8] * v.X + e[9] * v.Y + e[10] * v.Z);
        }

        public static Matrix3d operator *(Matrix3d left, Matrix3d right)
        {
            double[] a = left.Elements, b = right.Elements, r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < 4; k++)
                        sum += a[i * 4 + k] * b[k * 4 + j];
                    r[i * 4 + j] = sum;
                }
            return new Matrix3d(r);
        }

        public static bool operator ==(Matrix3d a, Matrix3d b) => a.Equals(b);
        public static bool operator !=(Matrix3d a, Matrix3d b) => !a.Equals(b);

        public bool Equals(Matrix3d other) => Elements.SequenceEqual(other.Elements);
        public override bool Equals(object obj) => obj is Matrix3d m && Equals(m);
        public override int GetHashCode() => Elements.Aggregate(17, (h, v) => h * 31 + v.GetHashCode());
        public override string ToString()
        {
            double[] e = Elements;
            return "(" + string.Join(",", Enumerable.Range(0, 4).Select(r => Point3d.Format(e[r * 4], e[r * 4 + 1], e[r * 4 + 2], e[r * 4 + 3]))) + ")";
        }
    }
}
