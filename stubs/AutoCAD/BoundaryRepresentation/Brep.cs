// Stand-in for the CAD host's boundary representation reader (Autodesk.AutoCAD.BoundaryRepresentation.Brep): the
// vertices, edges and faces of a solid.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public sealed class Brep : IDisposable
    {
        public Brep(Entity entity)
        {
            Solid3d solid = entity as Solid3d ?? throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable);
            Vertices = solid.Vertices.Select(p => new Vertex(p)).ToList();
            Edges = solid.Edges().Select(e => new Edge(Vertices[e.Item1], Vertices[e.Item2])).ToList();
            Faces = solid.Faces.Select(f => new Face(f.Select(i => Vertices[i]).ToList())).ToList();
        }

        public IList<Vertex> Vertices { get; }
        public IList<Edge> Edges { get; }
        public IList<Face> Faces { get; }

        public void Dispose() { }
    }

    public sealed class Vertex
    {
        internal Vertex(Point3d point) { Point = point; }
        public Point3d Point { get; }
    }

    public sealed class Edge
    {
        internal Edge(Vertex vertex1, Vertex vertex2) { Vertex1 = vertex1; Vertex2 = vertex2; }
        public Vertex Vertex1 { get; }
        public Vertex Vertex2 { get; }
    }

    public sealed class Face
    {
        internal Face(IList<Vertex> vertices) { Vertices = vertices; }

        /// <summary>The face's corners in order; the outward normal follows the right hand.</summary>
        public IList<Vertex> Vertices { get; }
    }
}
