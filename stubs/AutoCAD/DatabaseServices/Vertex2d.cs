// Stand-in for the host's 2D polyline vertices (Autodesk.AutoCAD.DatabaseServices.Vertex2d, Vertex2dType) and a
// Polyline2d enumerated as the ids of its vertices: the vertex objects are made (owned by the polyline) the first time
// a polyline in a drawing is enumerated, one a point, and made again when its points changed in number.
using System.Collections;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum Vertex2dType
    {
        SimpleVertex = 0,
        CurveFitVertex = 1,
        SplineFitVertex = 2,
        SplineControlVertex = 3
    }

    public class Vertex2d : Entity
    {
        public Vertex2d() { }

        public Vertex2d(Point3d position, double bulge, double startWidth, double endWidth, double tangent) { Position = position; Bulge = bulge; }

        public Point3d Position { get; set; }

        /// <summary>The arc's bulge from this vertex to the next (0: straight).</summary>
        public double Bulge { get; set; }

        public Vertex2dType VertexType { get; set; }

        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Position };
    }

    public partial class Polyline2d : IEnumerable
    {
        [NotUndone] private List<ObjectId> m_vertexIds;

        public IEnumerator GetEnumerator()
        {
            if (Database == null)
                throw new Runtime.Exception(Runtime.ErrorStatus.NotInDatabase);
            if (m_vertexIds == null || m_vertexIds.Count != m_points.Count)
                m_vertexIds = m_points.Select(p => Database.AddDBObject(new Vertex2d { Position = p }, ObjectId)).ToList();
            return m_vertexIds.GetEnumerator();
        }
    }
}
