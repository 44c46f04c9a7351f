// Stand-in for the CAD host's entity intersection (Autodesk.AutoCAD.DatabaseServices.Entity.IntersectWith, Intersect):
// each entity is taken as the straight pieces it draws (arcs as 10-degree chords, text as its box), and every piece
// of one is met with every piece of the other, in space or seen along a plane's normal.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum Intersect { OnBothOperands = 0, ExtendThis = 1, ExtendArgument = 2, ExtendBoth = 3 }

    public abstract partial class Entity
    {
        public void IntersectWith(DBObject entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker) =>
            IntersectWith((Entity)entityPointer, intersectType, null, points, thisGraphicSystemMarker, otherGraphicSystemMarker);

        public void IntersectWith(Entity entityPointer, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker) =>
            IntersectWith(entityPointer, intersectType, null, points, thisGraphicSystemMarker, otherGraphicSystemMarker);

        /// <summary>
        /// The graphics system markers are never read, so every drawn piece of both entities takes
        /// part, while the host uses them to limit the test to one subentity.
        /// </summary>
        public void IntersectWith(Entity entityPointer, Intersect intersectType, Plane projectionPlane, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            bool extendThis = intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth;
            bool extendOther = intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth;
            foreach (var (a1, a2) in DrawnSegments())
                foreach (var (b1, b2) in entityPointer.DrawnSegments())
                {
                    LinearEntity3d a = extendThis ? new Line3d(a1, a2 - a1) : (LinearEntity3d)new LineSegment3d(a1, a2);
                    LinearEntity3d b = extendOther ? new Line3d(b1, b2 - b1) : (LinearEntity3d)new LineSegment3d(b1, b2);
                    if (a.Direction.IsZeroLength() || b.Direction.IsZeroLength())
                        continue;
                    Point3d[] hits = projectionPlane == null ? a.IntersectWith(b) : a.ProjectedIntersectWith(b, projectionPlane.Normal);
                    foreach (Point3d hit in hits)
                        if (!points.Cast<Point3d>().Any(p => p.IsEqualTo(hit)))
                            points.Add(hit);
                }
        }

        /// <summary>The straight pieces the entity draws, in world coordinates.</summary>
        internal List<(Point3d, Point3d)> DrawnSegments()
        {
            var draw = new SegmentDraw();
            draw.Collect(this);
            return draw.Segments;
        }

        private sealed class SegmentDraw : WorldDraw
        {
            private readonly SegmentGeometry m_geometry;
            private readonly SubEntityTraits m_traits = new SubEntityTraits();

            public SegmentDraw() { m_geometry = new SegmentGeometry(this); }

            public List<(Point3d, Point3d)> Segments { get; } = new List<(Point3d, Point3d)>();
            public Stack<Matrix3d> Transforms { get; } = new Stack<Matrix3d>(new[] { Matrix3d.Identity });
            public override WorldGeometry Geometry => m_geometry;
            public override SubEntityTraits SubEntityTraits => m_traits;

            public void Collect(Drawable drawable) => drawable.WorldDraw(this);

            public void Add(Point3d a, Point3d b) => Segments.Add((a.TransformBy(Transforms.Peek()), b.TransformBy(Transforms.Peek())));
        }

        private sealed class SegmentGeometry : WorldGeometry
        {
            private readonly SegmentDraw m_draw;

            public SegmentGeometry(SegmentDraw draw) { m_draw = draw; }

            public override bool WorldLine(Point3d startPoint, Point3d endPoint) { m_draw.Add(startPoint, endPoint); return false; }

            public override bool Circle(Point3d center, double radius, Vector3d normal) =>
                CircularArc(center, radius, normal, normal.GetPerpendicularVector(), 2 * Math.PI, ArcType.ArcSimple);

            public override bool CircularArc(Point3d center, double radius, Vector3d normal, Vector3d startVector, double sweepAngle, ArcType arcType)
            {
                // Curves are met as chords of at most 10 degrees (a 90-degree sweep gives 9), so
                // hits on them lie on those chords, unlike the host, which intersects the true
                // curve.
                int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweepAngle) / (Math.PI / 18)));
                Vector3d start = startVector.GetNormal() * radius;
                for (int i = 0; i < steps; i++)
                    m_draw.Add(center + start.RotateBy(sweepAngle * i / steps, normal), center + start.RotateBy(sweepAngle * (i + 1) / steps, normal));
                return false;
            }

            public override bool Text(Point3d position, Vector3d normal, Vector3d direction, double height, double width, double oblique, string message)
            {
                // Text length is estimated as height times width times character count (height 2,
                // width 1, five characters gives 10), while the host measures the font's glyphs.
                Vector3d along = direction.GetNormal() * (height * width * Math.Max(1, (message ?? string.Empty).Length));
                Vector3d up = normal.CrossProduct(direction).GetNormal() * height;
                Point3d[] box = { position, position + along, position + along + up, position + up };
                for (int i = 0; i < 4; i++)
                    m_draw.Add(box[i], box[(i + 1) % 4]);
                return false;
            }

            public override bool Polyline(Point3dCollection points, Vector3d normal, IntPtr subEntityMarker)
            {
                for (int i = 0; i + 1 < points.Count; i++)
                    m_draw.Add(points[i], points[i + 1]);
                return false;
            }

            public override bool PushModelTransform(Matrix3d matrix) { m_draw.Transforms.Push(m_draw.Transforms.Peek() * matrix); return true; }
            public override bool PopModelTransform() { if (m_draw.Transforms.Count > 1) m_draw.Transforms.Pop(); return true; }
            public override bool Draw(Drawable drawable) { drawable.WorldDraw(m_draw); return true; }
        }
    }
}
