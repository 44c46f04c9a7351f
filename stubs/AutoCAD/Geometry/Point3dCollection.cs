// Stand-in for the CAD host's point list (Autodesk.AutoCAD.Geometry.Point3dCollection).
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
    public class Point3dCollection : Collection<Point3d>, IDisposable
    {
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] points) : base(points.ToList()) { }
        public Point3d[] ToArray() => this.ToList().ToArray();
        /// <summary>
        /// Empty here; the host's Dispose frees its native collection.
        /// </summary>
        public void Dispose() { }
    }
}
