// Stand-in for the CAD host's hatch (Autodesk.AutoCAD.DatabaseServices.Hatch / HatchLoop / BulgeVertex): a named
// pattern over boundary loops of 2D vertices in the plane of its normal at its elevation.
using System.Collections.ObjectModel;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }

    public enum HatchStyle { Normal = 0, Outer = 1, Ignore = 2 }

    [Flags]
    public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16 }

    public class BulgeVertex
    {
        public BulgeVertex(Point2d vertex, double bulge)
        {
            Vertex = vertex;
            Bulge = bulge;
        }

        public Point2d Vertex { get; set; }
        public double Bulge { get; set; }
    }

    public class BulgeVertexCollection : Collection<BulgeVertex>, IDisposable
    {
        public void Dispose() { }
    }

    public class HatchLoop
    {
        public HatchLoop(HatchLoopTypes loopType) { LoopType = loopType; }

        public HatchLoopTypes LoopType { get; set; }
        public bool IsPolyline => (LoopType & HatchLoopTypes.Polyline) != 0;
        public BulgeVertexCollection Polyline { get; } = new BulgeVertexCollection();
        public Curve2dCollection Curves { get; } = new Curve2dCollection();
    }

    public class Hatch : Entity
    {
        private List<HatchLoop> m_loops = new List<HatchLoop>();
        private Vector3d m_normal = Vector3d.ZAxis;
        private double m_elevation;

        public Vector3d Normal { get => m_normal; set { AssertWriteEnabled(); m_normal = value.GetNormal(); } }
        public double Elevation { get => m_elevation; set { AssertWriteEnabled(); m_elevation = value; } }
        public string PatternName { get; private set; } = string.Empty;
        public HatchPatternType PatternType { get; private set; } = HatchPatternType.PreDefined;
        /// <summary>
        /// Scale, angle, style and associativity can be set here without opening the hatch for
        /// write, unlike AutoCAD, which throws when the hatch is not open for write.
        /// </summary>
        public double PatternScale { get; set; } = 1;
        public double PatternAngle { get; set; }
        public HatchStyle HatchStyle { get; set; }
        public bool Associative { get; set; }
        public int NumberOfLoops => m_loops.Count;

        /// <summary>From the hatch plane (x, y, elevation) to the world.</summary>
        public Matrix3d Ecs => Matrix3d.PlaneToWorld(m_normal);

        /// <summary>Area enclosed by the loops' vertices (shoelace), holes not taken off.</summary>
        public double Area => m_loops.Sum(l => Math.Abs(Enumerable.Range(0, l.Polyline.Count).Sum(i =>
        {
            // Bulges and loops made of Curves are left out of this sum, unlike AutoCAD, whose
            // hatch area follows arc segments and curve edges.
            Point2d a = l.Polyline[i].Vertex, b = l.Polyline[(i + 1) % l.Polyline.Count].Vertex;
            return a.X * b.Y - b.X * a.Y;
        })) / 2);

        public void SetHatchPattern(HatchPatternType patternType, string patternName)
        {
            AssertWriteEnabled();
            PatternType = patternType;
            PatternName = patternName ?? string.Empty;
        }

        public void AppendLoop(HatchLoop loop)
        {
            AssertWriteEnabled();
            m_loops.Add(loop);
        }

        public HatchLoop GetLoopAt(int index) => m_loops[index];

        public void RemoveLoopAt(int index)
        {
            AssertWriteEnabled();
            m_loops.RemoveAt(index);
        }

        /// <summary>Needs at least one loop of three vertices.</summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            // Only the boundary is checked, and no pattern lines are computed, unlike AutoCAD,
            // which works out the fill lines when evaluating.
            if (!m_loops.Any(l => l.Polyline.Count >= 3 || l.Curves.Count > 0))
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "hatch boundary is not closed");
        }

        private IEnumerable<Point3d> LoopPoints(HatchLoop loop) =>
            loop.Polyline.Select(v => new Point3d(v.Vertex.X, v.Vertex.Y, m_elevation).TransformBy(Ecs));

        internal override IEnumerable<Point3d> ExtentPoints() => m_loops.SelectMany(LoopPoints);

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            var points = m_loops.Select(l => LoopPoints(l).Select(p => p.TransformBy(transform)).ToList()).ToList();
            m_normal = m_normal.TransformBy(transform).GetNormal();
            Matrix3d toPlane = Matrix3d.WorldToPlane(m_normal);
            for (int i = 0; i < m_loops.Count; i++)
                for (int j = 0; j < points[i].Count; j++)
                {
                    Point3d local = points[i][j].TransformBy(toPlane);
                    m_loops[i].Polyline[j] = new BulgeVertex(new Point2d(local.X, local.Y), m_loops[i].Polyline[j].Bulge);
                    m_elevation = local.Z;
                }
        }

        public override object Clone()
        {
            var copy = (Hatch)base.Clone();
            copy.m_loops = m_loops.Select(l =>
            {
                var loop = new HatchLoop(l.LoopType);
                foreach (BulgeVertex v in l.Polyline)
                    loop.Polyline.Add(new BulgeVertex(v.Vertex, v.Bulge));
                foreach (Curve2d c in l.Curves)
                    loop.Curves.Add(c);
                return loop;
            }).ToList();
            return copy;
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            // Only each polyline loop's outline is drawn, with no pattern fill and no Curves
            // loops, unlike AutoCAD, which draws the evaluated pattern lines.
            foreach (HatchLoop loop in m_loops)
            {
                var points = new Point3dCollection();
                foreach (Point3d p in LoopPoints(loop))
                    points.Add(p);
                wd.Geometry.Polyline(points, m_normal, IntPtr.Zero);
            }
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("pattern", PatternName);
            if (PatternType != HatchPatternType.PreDefined) writer.Add("patterntype", (int)PatternType);
            if (PatternScale != 1) writer.Add("scale", PatternScale);
            if (PatternAngle != 0) writer.Add("angle", PatternAngle);
            if (m_normal != Vector3d.ZAxis) writer.Add("normal", m_normal);
            if (m_elevation != 0) writer.Add("elevation", m_elevation);
            foreach (HatchLoop loop in m_loops)
                writer.Add("loop", string.Join(";", loop.Polyline.Select(v => string.Join(",", new[] { v.Vertex.X, v.Vertex.Y, v.Bulge }.Select(d => d.ToString("R", CultureInfo.InvariantCulture))))));
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            PatternName = reader.String("pattern", PatternName);
            PatternType = (HatchPatternType)(int)reader.Double("patterntype", (int)PatternType);
            PatternScale = reader.Double("scale", PatternScale);
            PatternAngle = reader.Double("angle", PatternAngle);
            m_normal = reader.Point("normal", Point3d.Origin + m_normal).GetAsVector();
            m_elevation = reader.Double("elevation", m_elevation);
            m_loops.Clear();
            foreach (string raw in reader.Strings("loop"))
            {
                var loop = new HatchLoop(HatchLoopTypes.Polyline);
                foreach (string vertex in raw.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    double[] v = vertex.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    loop.Polyline.Add(new BulgeVertex(new Point2d(v[0], v[1]), v[2]));
                }
                m_loops.Add(loop);
            }
        }
    }
}
