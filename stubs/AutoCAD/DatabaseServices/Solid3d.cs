// Stand-in for the CAD host's 3D solid (Autodesk.AutoCAD.DatabaseServices.Solid3d): here a polyhedral body (vertices,
// edges, faces) that boxes are made of; transformations move its vertices. Its topology is read through Brep.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Solid3d : Entity
    {
        /// <summary>
        /// This stub keeps a solid as a list of vertices and polygon faces, while the host's
        /// Solid3d holds an ACIS boundary-representation body whose faces may be curved.
        /// </summary>
        private List<Point3d> m_vertices = new List<Point3d>();
        private List<int[]> m_faces = new List<int[]>();
        private bool m_recordHistory;

        public Solid3d() { }

        protected internal Solid3d(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }

        public bool RecordHistory { get => m_recordHistory; set { AssertWriteEnabled(); m_recordHistory = value; } }
        public bool ShowHistory { get; set; }
        public bool IsNull => m_vertices.Count == 0;

        private readonly Dictionary<long, Colors.Color> m_subentityColors = new Dictionary<long, Colors.Color>();
        public void SetSubentityColor(SubentityId subentityId, Colors.Color color) { AssertWriteEnabled(); m_subentityColors[subentityId.IndexPtr.ToInt64()] = color; }
        public Colors.Color GetSubentityColor(SubentityId subentityId) => m_subentityColors.TryGetValue(subentityId.IndexPtr.ToInt64(), out Colors.Color color) ? color : Color;

        internal IReadOnlyList<Point3d> Vertices => m_vertices;
        internal IReadOnlyList<int[]> Faces => m_faces;

        /// <summary>A box of the given sizes along x, y, z centred at the origin.</summary>
        public void CreateBox(double xLen, double yLen, double zLen)
        {
            if (xLen <= 0 || yLen <= 0 || zLen <= 0)
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            AssertWriteEnabled();
            m_vertices = new List<Point3d>();
            for (int i = 0; i < 8; i++)
                m_vertices.Add(new Point3d(((i & 1) == 0 ? -0.5 : 0.5) * xLen, ((i & 2) == 0 ? -0.5 : 0.5) * yLen, ((i & 4) == 0 ? -0.5 : 0.5) * zLen));
            m_faces = new List<int[]>
            {
                new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 },
                new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 },
            };
        }

        /// <summary>Edges as vertex index pairs, each once.</summary>
        internal IEnumerable<(int, int)> Edges()
        {
            var seen = new HashSet<(int, int)>();
            foreach (int[] face in m_faces)
                for (int i = 0; i < face.Length; i++)
                {
                    int a = face[i], b = face[(i + 1) % face.Length];
                    var edge = a < b ? (a, b) : (b, a);
                    if (seen.Add(edge))
                        yield return edge;
                }
        }

        internal override IEnumerable<Point3d> ExtentPoints() => m_vertices;

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            m_vertices = m_vertices.Select(p => p.TransformBy(transform)).ToList();
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            // Only the edges are drawn, as plain lines, whatever the visual style. The host draws
            // a solid according to the view's visual style, shaded styles included.
            foreach ((int a, int b) in Edges())
                wd.Geometry.WorldLine(m_vertices[a], m_vertices[b]);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            foreach (Point3d vertex in m_vertices)
                writer.Add("vertex", vertex);
            foreach (int[] face in m_faces)
                writer.Add("face", string.Join(",", face));
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            List<Point3d> vertices = reader.Points("vertex");
            if (vertices.Count > 0)
            {
                m_vertices = vertices;
                m_faces = reader.Strings("face").Select(f => f.Split(',').Select(int.Parse).ToArray()).ToList();
            }
        }
    }
}
