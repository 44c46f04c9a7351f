// Stand-in for the CAD host's leaders (Autodesk.AutoCAD.DatabaseServices.Leader / MLeader / ContentType): vertex
// lists from the arrow end, an arrow size, a multileader's style, landing and dogleg.
using System.Collections;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum ContentType { NoneContent = 0, BlockContent = 1, MTextContent = 2, ToleranceContent = 3 }

    internal static class LeaderFields
    {
        public static string Format(IEnumerable<Point3d> points) =>
            string.Join(";", points.Select(p => string.Join(",", p.ToArray().Select(v => v.ToString("R", CultureInfo.InvariantCulture)))));

        public static List<Point3d> Parse(string text) => text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(p => p.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
            .Select(v => new Point3d(v[0], v[1], v[2])).ToList();
    }

    public class Leader : Curve
    {
        private List<Point3d> m_vertices = new List<Point3d>();
        private Plane m_plane = new Plane();

        public int NumVertices => m_vertices.Count;
        /// <summary>The annotation (text or block) the leader points from.</summary>
        public ObjectId Annotation { get; set; }
        public double Dimasz { get; set; } = 0.18;
        public bool HasArrowHead { get; set; } = true;
        public Vector3d Normal => m_plane.Normal;

        public Point3d VertexAt(int index) => m_vertices[index];

        public void SetVertexAt(int index, Point3d point)
        {
            AssertWriteEnabled();
            m_vertices[index] = point;
        }

        public bool AppendVertex(Point3d point)
        {
            AssertWriteEnabled();
            m_vertices.Add(point);
            return true;
        }

        public void SetPlane(Plane plane)
        {
            AssertWriteEnabled();
            m_plane = plane;
        }

        public override double EndParam => Math.Max(0, NumVertices - 1);

        public override Point3d GetPointAtParameter(double value)
        {
            int i = Math.Max(0, Math.Min(NumVertices - 2, (int)Math.Floor(value)));
            if (NumVertices < 2)
                return m_vertices[0];
            return m_vertices[i] + (m_vertices[i + 1] - m_vertices[i]) * (value - i);
        }

        internal override IEnumerable<Point3d> ExtentPoints() => m_vertices;

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            for (int i = 0; i < m_vertices.Count; i++)
                m_vertices[i] = m_vertices[i].TransformBy(transform);
            m_plane = new Plane(m_plane.PointOnPlane.TransformBy(transform), m_plane.Normal.TransformBy(transform));
        }

        public override object Clone()
        {
            var copy = (Leader)base.Clone();
            copy.m_vertices = new List<Point3d>(m_vertices);
            return copy;
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            // Only straight segments between vertices are drawn, with no arrowhead whatever
            // HasArrowHead says, unlike AutoCAD, which draws the arrow at the first vertex.
            for (int i = 0; i + 1 < m_vertices.Count; i++)
                wd.Geometry.WorldLine(m_vertices[i], m_vertices[i + 1]);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("vertices", LeaderFields.Format(m_vertices));
            writer.Add("arrow", Dimasz);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_vertices.Clear();
            m_vertices.AddRange(LeaderFields.Parse(reader.String("vertices", string.Empty)));
            Dimasz = reader.Double("arrow", Dimasz);
        }
    }

    /// <summary>A multileader: leader lines, each a vertex list from its arrow end to its landing.</summary>
    public class MLeader : Entity
    {
        private List<List<Point3d>> m_lines = new List<List<Point3d>>();
        private Dictionary<int, Vector3d> m_doglegs = new Dictionary<int, Vector3d>();
        private Plane m_plane = new Plane();

        /// <summary>
        /// Style, content type, landing, dogleg and arrow size can be set here without opening for
        /// write, unlike AutoCAD, which throws when the multileader is not open for write.
        /// </summary>
        public ObjectId MLeaderStyle { get; set; }
        public ContentType ContentType { get; set; } = ContentType.MTextContent;
        public bool EnableLanding { get; set; }
        public bool EnableDogleg { get; set; } = true;
        public double DoglegLength { get; set; }
        public double ArrowSize { get; set; } = 0.18;
        public int LeaderCount => m_lines.Count;
        public Vector3d Normal => m_plane.Normal;

        public void SetPlane(Plane plane)
        {
            AssertWriteEnabled();
            m_plane = plane;
        }

        public Plane GetPlane() => m_plane;

        /// <summary>A new leader line ending at the point; gives its index.</summary>
        public int AddLeaderLine(Point3d point)
        {
            AssertWriteEnabled();
            m_lines.Add(new List<Point3d> { point });
            return m_lines.Count - 1;
        }

        public void RemoveLeaderLine(int leaderLineIndex)
        {
            AssertWriteEnabled();
            m_lines[leaderLineIndex] = null;
        }

        /// <summary>
        /// Leaders and leader lines are the same here, so each line is its own leader with its own
        /// dogleg, unlike AutoCAD, where a leader groups lines that share one dogleg.
        /// </summary>
        public ArrayList GetLeaderIndexes() => new ArrayList(Enumerable.Range(0, m_lines.Count).Where(i => m_lines[i] != null).ToList());

        public ArrayList GetLeaderLineIndexes() => GetLeaderIndexes();

        public void AddFirstVertex(int leaderLineIndex, Point3d point)
        {
            AssertWriteEnabled();
            m_lines[leaderLineIndex].Insert(0, point);
        }

        public void AddLastVertex(int leaderLineIndex, Point3d point)
        {
            AssertWriteEnabled();
            m_lines[leaderLineIndex].Add(point);
        }

        public int VerticesCount(int leaderLineIndex) => m_lines[leaderLineIndex].Count;
        public Point3d GetFirstVertex(int leaderLineIndex) => m_lines[leaderLineIndex][0];
        public Point3d GetLastVertex(int leaderLineIndex) => m_lines[leaderLineIndex][m_lines[leaderLineIndex].Count - 1];
        public Point3d GetVertex(int leaderLineIndex, int index) => m_lines[leaderLineIndex][index];

        public void SetVertex(int leaderLineIndex, int index, Point3d point)
        {
            AssertWriteEnabled();
            m_lines[leaderLineIndex][index] = point;
        }

        public void SetDogleg(int leaderIndex, Vector3d vector)
        {
            AssertWriteEnabled();
            m_doglegs[leaderIndex] = vector;
        }

        public Vector3d GetDogleg(int leaderIndex) => m_doglegs.TryGetValue(leaderIndex, out Vector3d v) ? v : Vector3d.XAxis * DoglegLength;

        private IEnumerable<(Point3d start, Point3d end)> Segments()
        {
            for (int line = 0; line < m_lines.Count; line++)
            {
                List<Point3d> points = m_lines[line];
                if (points == null)
                    continue;
                for (int i = 0; i + 1 < points.Count; i++)
                    yield return (points[i], points[i + 1]);
                if (EnableLanding && points.Count > 0 && m_doglegs.TryGetValue(line, out Vector3d dogleg))
                    yield return (points[points.Count - 1], points[points.Count - 1] + dogleg);
            }
        }

        internal override IEnumerable<Point3d> ExtentPoints() => Segments().SelectMany(s => new[] { s.start, s.end })
            .Concat(m_lines.Where(l => l != null).SelectMany(l => l));

        public override void Explode(DBObjectCollection entitySet)
        {
            // Only line pieces come out, with no text, block or arrowheads, unlike AutoCAD, whose
            // explode also gives the multileader's content.
            foreach (var (start, end) in Segments())
            {
                var line = new Line(start, end);
                line.SetPropertiesFrom(this);
                entitySet.Add(line);
            }
        }

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            m_lines = m_lines.Select(l => l?.Select(p => p.TransformBy(transform)).ToList()).ToList();
            m_doglegs = m_doglegs.ToDictionary(d => d.Key, d => d.Value.TransformBy(transform));
            m_plane = new Plane(m_plane.PointOnPlane.TransformBy(transform), m_plane.Normal.TransformBy(transform));
        }

        public override object Clone()
        {
            var copy = (MLeader)base.Clone();
            copy.m_lines = m_lines.Select(l => l == null ? null : new List<Point3d>(l)).ToList();
            copy.m_doglegs = new Dictionary<int, Vector3d>(m_doglegs);
            return copy;
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            // Only the leader lines and doglegs are drawn, with no text or block content and no
            // arrowheads, unlike AutoCAD.
            foreach (var (start, end) in Segments())
                wd.Geometry.WorldLine(start, end);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            if (!MLeaderStyle.IsNull) writer.Add("style", MLeaderStyle);
            writer.Add("arrow", ArrowSize);
            if (EnableLanding) writer.Add("landing", true);
            for (int i = 0; i < m_lines.Count; i++)
                if (m_lines[i] != null)
                {
                    writer.Add("leader", LeaderFields.Format(m_lines[i]));
                    if (m_doglegs.TryGetValue(i, out Vector3d dogleg))
                        writer.Add("dogleg" + i, dogleg);
                }
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            MLeaderStyle = reader.Id("style", MLeaderStyle);
            ArrowSize = reader.Double("arrow", ArrowSize);
            EnableLanding = reader.Bool("landing", false);
            m_lines = reader.Strings("leader").Select(LeaderFields.Parse).ToList();
            m_doglegs.Clear();
            for (int i = 0; i < m_lines.Count; i++)
                if (reader.String("dogleg" + i, null) != null)
                    m_doglegs[i] = reader.Point("dogleg" + i, Point3d.Origin).GetAsVector();
        }
    }
}
