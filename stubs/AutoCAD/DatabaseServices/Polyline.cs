// Stand-in for the CAD host's lightweight polyline (Autodesk.AutoCAD.DatabaseServices.Polyline): 2D vertices with bulges
// and widths in the plane of its normal at its elevation; parameter i is vertex i, straight between vertices.
using System.Globalization;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Polyline : Curve
    {
        private readonly List<(Point2d point, double bulge, double startWidth, double endWidth)> m_vertices = new List<(Point2d, double, double, double)>();
        private Vector3d m_normal = Vector3d.ZAxis;
        private double m_elevation;
        private bool m_closed;

        public Polyline() { }

        public Polyline(int vertices) { }

        public int NumberOfVertices => m_vertices.Count;

        /// <summary>Runs the polyline the other way: vertices in reverse order, each arc's bulge negated, widths swapped.</summary>
        public void ReverseCurve()
        {
            AssertWriteEnabled();
            int n = m_vertices.Count;
            var reversed = new List<(Point2d point, double bulge, double startWidth, double endWidth)>();
            for (int i = n - 1; i >= 0; i--)
            {
                // The segment that ends at vertex i now starts there (for a closed polyline, the closing segment ends at 0).
                int before = i > 0 ? i - 1 : (m_closed ? n - 1 : -1);
                var segment = before < 0 ? (point: m_vertices[i].point, bulge: 0.0, startWidth: 0.0, endWidth: 0.0) : m_vertices[before];
                reversed.Add((m_vertices[i].point, -segment.bulge, segment.endWidth, segment.startWidth));
            }
            m_vertices.Clear();
            m_vertices.AddRange(reversed);
        }
        public Vector3d Normal { get => m_normal; set { AssertWriteEnabled(); m_normal = value.GetNormal(); } }
        public double Elevation { get => m_elevation; set { AssertWriteEnabled(); m_elevation = value; } }
        public new bool Closed { get => m_closed; set { AssertWriteEnabled(); m_closed = value; } }
        /// <summary>
        /// This is stored apart from the vertex widths here, while the host's setter gives every
        /// segment this width.
        /// </summary>
        public double ConstantWidth { get; set; }
        public double Thickness { get; set; }
        public bool Plinegen { get; set; }

        /// <summary>From the polyline's plane (x, y, elevation) to the world.</summary>
        public Matrix3d Ecs => Matrix3d.PlaneToWorld(m_normal);

        public double Length => Enumerable.Range(0, SegmentCount).Sum(i => GetPoint3dAt(i).DistanceTo(GetPoint3dAt((i + 1) % NumberOfVertices)));

        private int SegmentCount => NumberOfVertices < 2 ? 0 : m_closed ? NumberOfVertices : NumberOfVertices - 1;

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            AssertWriteEnabled();
            m_vertices.Insert(index, (pt, bulge, startWidth, endWidth));
        }

        public void RemoveVertexAt(int index)
        {
            AssertWriteEnabled();
            m_vertices.RemoveAt(index);
        }

        public Point2d GetPoint2dAt(int index) => m_vertices[index].point;
        public Point3d GetPoint3dAt(int index) => new Point3d(m_vertices[index].point.X, m_vertices[index].point.Y, m_elevation).TransformBy(Ecs);
        public double GetBulgeAt(int index) => m_vertices[index].bulge;
        public double GetStartWidthAt(int index) => m_vertices[index].startWidth;
        public double GetEndWidthAt(int index) => m_vertices[index].endWidth;

        public void SetPointAt(int index, Point2d pt)
        {
            AssertWriteEnabled();
            m_vertices[index] = (pt, m_vertices[index].bulge, m_vertices[index].startWidth, m_vertices[index].endWidth);
        }

        public void SetBulgeAt(int index, double bulge)
        {
            AssertWriteEnabled();
            m_vertices[index] = (m_vertices[index].point, bulge, m_vertices[index].startWidth, m_vertices[index].endWidth);
        }

        public override double EndParam => SegmentCount;

        public override Point3d GetPointAtParameter(double value)
        {
            if (NumberOfVertices == 0)
                throw new Runtime.Exception(ErrorStatus.InvalidInput);
            int i = Math.Max(0, Math.Min(SegmentCount - 1, (int)Math.Floor(value)));
            if (SegmentCount == 0)
                return GetPoint3dAt(0);
            Point3d a = GetPoint3dAt(i);
            return a + (GetPoint3dAt((i + 1) % NumberOfVertices) - a) * (value - i);
        }

        public override double GetParameterAtPoint(Point3d point)
        {
            for (int i = 0; i < SegmentCount; i++)
            {
                Point3d a = GetPoint3dAt(i), b = GetPoint3dAt((i + 1) % NumberOfVertices);
                double length = a.DistanceTo(b);
                if (Math.Abs(a.DistanceTo(point) + point.DistanceTo(b) - length) <= Tolerance.Global.EqualPoint)
                    return length == 0 ? i : i + a.DistanceTo(point) / length;
            }
            throw new Runtime.Exception(ErrorStatus.InvalidInput);
        }

        public override double GetDistanceAtParameter(double value)
        {
            double distance = 0;
            for (int i = 0; i < SegmentCount && i < value; i++)
                distance += GetPoint3dAt(i).DistanceTo(GetPoint3dAt((i + 1) % NumberOfVertices)) * Math.Min(1, value - i);
            return distance;
        }

        public override double GetParameterAtDistance(double dist)
        {
            for (int i = 0; i < SegmentCount; i++)
            {
                double length = GetPoint3dAt(i).DistanceTo(GetPoint3dAt((i + 1) % NumberOfVertices));
                if (dist <= length)
                    return length == 0 ? i : i + dist / length;
                dist -= length;
            }
            return SegmentCount;
        }

        /// <summary>
        /// Extend is ignored here, while the host, when it is true, also projects onto the extended
        /// first and last segments of an open polyline.
        /// </summary>
        public override Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            Point3d best = GetPoint3dAt(0);
            for (int i = 0; i < SegmentCount; i++)
            {
                Point3d a = GetPoint3dAt(i), b = GetPoint3dAt((i + 1) % NumberOfVertices);
                Vector3d d = b - a;
                double t = d.Length == 0 ? 0 : Math.Max(0, Math.Min(1, (givenPoint - a).DotProduct(d) / d.DotProduct(d)));
                Point3d p = a + d * t;
                if (p.DistanceTo(givenPoint) < best.DistanceTo(givenPoint))
                    best = p;
            }
            return best;
        }

        internal override IEnumerable<Point3d> ExtentPoints() => Enumerable.Range(0, NumberOfVertices).Select(GetPoint3dAt);

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            List<Point3d> points = ExtentPoints().Select(p => p.TransformBy(transform)).ToList();
            m_normal = m_normal.TransformBy(transform).GetNormal();
            Matrix3d toPlane = Matrix3d.WorldToPlane(m_normal);
            for (int i = 0; i < points.Count; i++)
            {
                Point3d local = points[i].TransformBy(toPlane);
                m_vertices[i] = (new Point2d(local.X, local.Y), m_vertices[i].bulge, m_vertices[i].startWidth, m_vertices[i].endWidth);
                m_elevation = local.Z;
            }
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            for (int i = 0; i < SegmentCount; i++)
            {
                // Bulged segments come out as straight lines too, while the host explodes them
                // into arcs.
                var line = new Line(GetPoint3dAt(i), GetPoint3dAt((i + 1) % NumberOfVertices));
                line.SetPropertiesFrom(this);
                entitySet.Add(line);
            }
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            for (int i = 0; i < SegmentCount; i++)
                wd.Geometry.WorldLine(GetPoint3dAt(i), GetPoint3dAt((i + 1) % NumberOfVertices));
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            if (m_normal != Vector3d.ZAxis) writer.Add("normal", m_normal);
            if (m_elevation != 0) writer.Add("elevation", m_elevation);
            if (m_closed) writer.Add("closed", true);
            foreach (var v in m_vertices)
                writer.Add("vertex", string.Join(",", new[] { v.point.X, v.point.Y, v.bulge, v.startWidth, v.endWidth }.Select(d => d.ToString("R", CultureInfo.InvariantCulture))));
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_normal = reader.Point("normal", Point3d.Origin + m_normal).GetAsVector();
            m_elevation = reader.Double("elevation", m_elevation);
            m_closed = reader.Bool("closed", false);
            m_vertices.Clear();
            foreach (string raw in reader.Strings("vertex"))
            {
                double[] v = raw.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                m_vertices.Add((new Point2d(v[0], v[1]), v[2], v[3], v[4]));
            }
        }
    }
}
