// Stand-in for the CAD host's point, wipeout, solid and spline entities (Autodesk.AutoCAD.DatabaseServices.DBPoint /
// Wipeout / Solid / Spline): their points, transformed and written like the others.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBPoint : Entity
    {
        public DBPoint() { }
        public DBPoint(Point3d position) { Position = position; }

        public Point3d Position { get; set; }

        internal override IEnumerable<Point3d> ExtentPoints() => new[] { Position };
        protected internal override void SubTransformBy(Matrix3d transform) => Position = Position.TransformBy(transform);
        /// <summary>
        /// A point is drawn as a zero-length line here, without the point display style the host
        /// applies.
        /// </summary>
        protected internal override bool SubWorldDraw(WorldDraw wd) { wd.Geometry.WorldLine(Position, Position); return true; }

        internal override void WriteFields(DrawingFileWriter writer) { base.WriteFields(writer); writer.Add("position", Position); }
        internal override void ReadFields(DrawingFileReader reader) { base.ReadFields(reader); Position = reader.Point("position", Position); }
    }

    /// <summary>An entity given by corner points (a wipeout's frame, a solid's corners, a spline's control points).</summary>
    public abstract class PointListEntity : Curve
    {
        protected List<Point3d> m_points = new List<Point3d>();

        internal override IEnumerable<Point3d> ExtentPoints() => m_points;

        protected internal override void SubTransformBy(Matrix3d transform) => m_points = m_points.Select(p => p.TransformBy(transform)).ToList();

        public override double EndParam => Math.Max(0, m_points.Count - 1);

        public override Point3d GetPointAtParameter(double value)
        {
            int i = Math.Max(0, Math.Min(m_points.Count - 2, (int)Math.Floor(value)));
            return m_points.Count < 2 ? m_points[0] : m_points[i] + (m_points[i + 1] - m_points[i]) * (value - i);
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            for (int i = 0; i + 1 < m_points.Count; i++)
                wd.Geometry.WorldLine(m_points[i], m_points[i + 1]);
            return true;
        }

        public override object Clone()
        {
            var copy = (PointListEntity)base.Clone();
            copy.m_points = new List<Point3d>(m_points);
            return copy;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("points", LeaderFields.Format(m_points));
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_points = LeaderFields.Parse(reader.String("points", string.Empty));
        }
    }

    public class Wipeout : PointListEntity
    {
        public Point3dCollection GetVertices()
        {
            var points = new Point3dCollection();
            foreach (Point3d p in m_points)
                points.Add(p);
            return points;
        }

        /// <summary>The frame from 2D points in the plane of the normal.</summary>
        public void SetFrom(Point2dCollection points, Vector3d normal)
        {
            Matrix3d toWorld = Matrix3d.PlaneToWorld(normal);
            m_points = points.Select(p => new Point3d(p.X, p.Y, 0).TransformBy(toWorld)).ToList();
        }
    }

    public partial class Solid : PointListEntity
    {
        public Solid() { }
        /// <summary>
        /// Three corners stay three here, while the host's solid always stores four, the fourth
        /// equal to the third.
        /// </summary>
        public Solid(Point3d point1, Point3d point2, Point3d point3) { m_points = new List<Point3d> { point1, point2, point3 }; }
        public Solid(Point3d point1, Point3d point2, Point3d point3, Point3d point4) { m_points = new List<Point3d> { point1, point2, point3, point4 }; }

        public Point3d GetPointAt(int index) => m_points[index];
        /// <summary>
        /// An index past the end is reached by repeating the point, whereas the host's solid has a
        /// fixed four corners.
        /// </summary>
        public void SetPointAt(int index, Point3d point) { while (m_points.Count <= index) m_points.Add(point); m_points[index] = point; }
    }

    /// <summary>Drawn through its control points.</summary>
    public class Spline : PointListEntity
    {
        public Spline() { }

        /// <summary>A spline through the given control points; degree, knots and weights are not kept.</summary>
        public Spline(int degree, bool rational, bool closed, bool periodic, Point3dCollection controlPoints,
            DoubleCollection knots, DoubleCollection weights, double controlPointTolerance, double knotTolerance)
        {
            // Closed and periodic are ignored too, so a closed spline gets no closing span here,
            // unlike in the host.
            m_points = controlPoints.ToList();
        }

        public int NumControlPoints => m_points.Count;
        public Point3d GetControlPointAt(int index) => m_points[index];

        public void SetControlPointAt(int index, Point3d point)
        {
            while (m_points.Count <= index)
                m_points.Add(point);
            m_points[index] = point;
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A closed area given by its boundary points.</summary>
    public partial class Region : Entity
    {
        private List<Point3d> m_points = new List<Point3d>();

        /// <summary>
        /// The area is summed over X and Y only, so it is the area projected on the XY plane, while
        /// the host measures in the region's own plane.
        /// </summary>
        public double Area => Math.Abs(Enumerable.Range(0, m_points.Count).Sum(i =>
            m_points[i].X * m_points[(i + 1) % m_points.Count].Y - m_points[(i + 1) % m_points.Count].X * m_points[i].Y)) / 2;

        internal override IEnumerable<Point3d> ExtentPoints() => m_points;
        protected internal override void SubTransformBy(Matrix3d transform) => m_points = m_points.Select(p => p.TransformBy(transform)).ToList();

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            for (int i = 0; i < m_points.Count; i++)
                wd.Geometry.WorldLine(m_points[i], m_points[(i + 1) % m_points.Count]);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer) { base.WriteFields(writer); writer.Add("points", LeaderFields.Format(m_points)); }
        internal override void ReadFields(DrawingFileReader reader) { base.ReadFields(reader); m_points = LeaderFields.Parse(reader.String("points", string.Empty)); }
    }

    /// <summary>
    /// The drawing order of a block's entities: the block's own entity order, which MoveAbove and
    /// MoveToBottom change. Made for a block on first use, a root object naming its block.
    /// </summary>
    public class DrawOrderTable : DBObject
    {
        internal BlockTableRecord Block { get; set; }

        internal override void WriteFields(DrawingFileWriter writer) => writer.Add("block", Block.ObjectId);
        internal override void ReadFields(DrawingFileReader reader) => Block = reader.Id("block", ObjectId.Null).Object as BlockTableRecord;

        /// <summary>
        /// The mask is ignored here, while the host applies it against the SORTENTS setting.
        /// </summary>
        public ObjectIdCollection GetFullDrawOrder(byte honorSortentsMask) => new ObjectIdCollection(Block.Cast<ObjectId>().ToArray());

        /// <summary>Puts the entities just above the target, keeping their order.</summary>
        public void MoveAbove(ObjectIdCollection objectIds, ObjectId target)
        {
            var moved = objectIds.Cast<ObjectId>().ToList();
            List<ObjectId> order = Block.EntityIds;
            order.RemoveAll(moved.Contains);
            order.InsertRange(order.IndexOf(target) + 1, moved);
        }

        public void MoveToBottom(ObjectIdCollection objectIds)
        {
            var moved = objectIds.Cast<ObjectId>().ToList();
            List<ObjectId> order = Block.EntityIds;
            order.RemoveAll(moved.Contains);
            order.InsertRange(0, moved);
        }

        public void MoveToTop(ObjectIdCollection objectIds)
        {
            var moved = objectIds.Cast<ObjectId>().ToList();
            List<ObjectId> order = Block.EntityIds;
            order.RemoveAll(moved.Contains);
            order.AddRange(moved);
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum Poly3dType { SimplePoly = 0, QuadSplinePoly = 1, CubicSplinePoly = 2 }

    /// <summary>A 3D polyline through its vertices (drawn straight between them).</summary>
    public class Polyline3d : PointListEntity
    {
        public Polyline3d() { }

        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            m_points = vertices.Cast<Point3d>().ToList();
            // The polyline is closed by repeating the first vertex and the type is not applied,
            // whereas the host sets a closed flag and keeps the vertices as given.
            if (closed && m_points.Count > 2)
                m_points.Add(m_points[0]);
        }
    }
}
