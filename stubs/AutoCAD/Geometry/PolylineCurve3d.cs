// Stand-in for the CAD host's 3d polyline curve (Autodesk.AutoCAD.Geometry.PolylineCurve3d): the segments between
// its vertices, and whether a point lies on one of them.
using System.Linq;

namespace Autodesk.AutoCAD.Geometry
{
    public class PolylineCurve3d : IDisposable
    {
        private readonly Point3d[] m_vertices;

        public PolylineCurve3d(Point3dCollection vertices)
        {
            m_vertices = vertices.Cast<Point3d>().ToArray();
        }

        public int NumberOfControlPoints => m_vertices.Length;

        public Point3d ControlPointAt(int index) => m_vertices[index];

        public bool IsOn(Point3d point) => IsOn(point, Tolerance.Global);

        public bool IsOn(Point3d point, Tolerance tolerance)
        {
            if (m_vertices.Length == 1)
                return m_vertices[0].DistanceTo(point) <= tolerance.EqualPoint;
            for (int i = 1; i < m_vertices.Length; i++)
            {
                using (var segment = new LineSegment3d(m_vertices[i - 1], m_vertices[i]))
                    if (segment.GetDistanceTo(point) <= tolerance.EqualPoint)
                        return true;
            }
            return false;
        }

        public void Dispose() { }
    }
}
