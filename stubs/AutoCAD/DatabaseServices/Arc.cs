// Stand-in for the CAD host's arc and circle entities (Autodesk.AutoCAD.DatabaseServices.Arc / Circle): parameter =
// angle in the plane of the normal, counter-clockwise from the plane's x axis.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Circle : Curve
    {
        private Point3d m_center;
        private double m_radius;
        private Vector3d m_normal = Vector3d.ZAxis;

        public Circle() { }

        public Circle(Point3d center, Vector3d normal, double radius)
        {
            m_center = center;
            m_normal = normal.GetNormal();
            m_radius = radius;
        }

        public Point3d Center { get => m_center; set { AssertWriteEnabled(); m_center = value; } }
        public double Radius { get => m_radius; set { AssertWriteEnabled(); m_radius = value; } }
        public Vector3d Normal { get => m_normal; set { AssertWriteEnabled(); m_normal = value.GetNormal(); } }
        public double Diameter => 2 * m_radius;
        public double Circumference => 2 * Math.PI * m_radius;
        public override bool Closed => true;
        public override double EndParam => 2 * Math.PI;
        public override double Area => Math.PI * m_radius * m_radius;

        /// <summary>The plane's x axis by the host's arbitrary axis rule.</summary>
        internal static Vector3d PlaneXAxis(Vector3d normal) => Vector3d.XAxis.TransformBy(Matrix3d.PlaneToWorld(normal));

        internal static Point3d PointAtAngle(Point3d center, double radius, Vector3d normal, double angle)
        {
            Vector3d x = PlaneXAxis(normal), y = normal.GetNormal().CrossProduct(x);
            return center + x * (radius * Math.Cos(angle)) + y * (radius * Math.Sin(angle));
        }

        internal static double AngleOfPoint(Point3d center, Vector3d normal, Point3d point)
        {
            Vector3d x = PlaneXAxis(normal), y = normal.GetNormal().CrossProduct(x), v = point - center;
            double angle = Math.Atan2(v.DotProduct(y), v.DotProduct(x));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public override Point3d GetPointAtParameter(double value) => PointAtAngle(m_center, m_radius, m_normal, value);
        /// <summary>
        /// Any point gives the angle of its direction from the center in the circle's plane, so
        /// (5,5,0) about the origin with the Z normal gives pi/4; the host throws for a point that
        /// is not on the curve.
        /// </summary>
        public override double GetParameterAtPoint(Point3d point) => AngleOfPoint(m_center, m_normal, point);
        public override double GetDistanceAtParameter(double value) => value * m_radius;
        public override double GetParameterAtDistance(double dist) => dist / m_radius;
        public override Point3d GetClosestPointTo(Point3d givenPoint, bool extend) => GetPointAtParameter(GetParameterAtPoint(givenPoint));

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            for (int i = 0; i < 360; i += 90)
                yield return GetPointAtParameter(i * Math.PI / 180);
        }

        /// <summary>
        /// The new radius is the distance from the new center to the image of the parameter-0
        /// point, so scaling x by 2 turns a unit circle at the origin into one of radius 2; the
        /// host throws for a non-uniform scale of a circle.
        /// </summary>
        protected internal override void SubTransformBy(Matrix3d transform)
        {
            Point3d onCircle = GetPointAtParameter(0).TransformBy(transform);
            m_center = m_center.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
            m_radius = m_center.DistanceTo(onCircle);
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.Circle(m_center, m_radius, m_normal);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("center", m_center);
            writer.Add("radius", m_radius);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_center = reader.Point("center", m_center);
            m_radius = reader.Double("radius", m_radius);
        }
    }

    public class Arc : Curve
    {
        private Point3d m_center;
        private double m_radius;
        private double m_startAngle;
        private double m_endAngle;
        private Vector3d m_normal = Vector3d.ZAxis;

        public Arc() { }

        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }

        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            m_center = center;
            m_normal = normal.GetNormal();
            m_radius = radius;
            m_startAngle = startAngle;
            m_endAngle = endAngle;
        }

        public Point3d Center { get => m_center; set { AssertWriteEnabled(); m_center = value; } }
        public double Radius { get => m_radius; set { AssertWriteEnabled(); m_radius = value; } }
        public Vector3d Normal { get => m_normal; set { AssertWriteEnabled(); m_normal = value.GetNormal(); } }
        public double StartAngle { get => m_startAngle; set { AssertWriteEnabled(); m_startAngle = value; } }
        public double EndAngle { get => m_endAngle; set { AssertWriteEnabled(); m_endAngle = value; } }

        /// <summary>Counter-clockwise sweep from start to end angle, in (0, 2pi].</summary>
        public double TotalAngle
        {
            get
            {
                double sweep = (m_endAngle - m_startAngle) % (2 * Math.PI);
                return sweep <= 0 ? sweep + 2 * Math.PI : sweep;
            }
        }

        public double Length => TotalAngle * m_radius;
        public override double StartParam => m_startAngle;
        public override double EndParam => m_startAngle + TotalAngle;

        public override Point3d GetPointAtParameter(double value) => Circle.PointAtAngle(m_center, m_radius, m_normal, value);

        /// <summary>
        /// As for a circle, this stub accepts points off the curve, where the host throws. Angles
        /// before StartAngle are raised by 2pi, so a point outside the sweep gives a parameter
        /// beyond EndParam: start 0, end pi/2 and a point at angle pi give pi.
        /// </summary>
        public override double GetParameterAtPoint(Point3d point)
        {
            double angle = Circle.AngleOfPoint(m_center, m_normal, point);
            while (angle < m_startAngle) angle += 2 * Math.PI;
            return angle;
        }

        public override double GetDistanceAtParameter(double value) => (value - m_startAngle) * m_radius;
        public override double GetParameterAtDistance(double dist) => m_startAngle + dist / m_radius;

        public override Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            double angle = GetParameterAtPoint(givenPoint);
            if (extend || angle <= EndParam)
                return GetPointAtParameter(angle);
            return givenPoint.DistanceTo(StartPoint) <= givenPoint.DistanceTo(EndPoint) ? StartPoint : EndPoint;
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            yield return StartPoint;
            yield return EndPoint;
            for (double quadrant = 0; quadrant < 4 * Math.PI; quadrant += Math.PI / 2)
                if (quadrant > m_startAngle && quadrant < EndParam)
                    yield return GetPointAtParameter(quadrant);
        }

        /// <summary>
        /// As with the circle, the radius comes from the image of the start point alone, so a
        /// non-uniform scale gives an arc through that point rather than the host's error.
        /// </summary>
        protected internal override void SubTransformBy(Matrix3d transform)
        {
            Point3d start = StartPoint.TransformBy(transform), end = EndPoint.TransformBy(transform);
            bool mirrored = transform.Determinant() < 0;
            m_center = m_center.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
            if (mirrored)
                m_normal = -m_normal;
            m_radius = m_center.DistanceTo(start);
            m_startAngle = Circle.AngleOfPoint(m_center, m_normal, mirrored ? end : start);
            m_endAngle = Circle.AngleOfPoint(m_center, m_normal, mirrored ? start : end);
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.CircularArc(m_center, m_radius, m_normal, StartPoint - m_center, TotalAngle, ArcType.ArcSimple);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("center", m_center);
            writer.Add("radius", m_radius);
            writer.Add("startAngle", m_startAngle);
            writer.Add("endAngle", m_endAngle);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_center = reader.Point("center", m_center);
            m_radius = reader.Double("radius", m_radius);
            m_startAngle = reader.Double("startAngle", m_startAngle);
            m_endAngle = reader.Double("endAngle", m_endAngle);
        }
    }
}
