// Stand-in for the CAD host's line entity (Autodesk.AutoCAD.DatabaseServices.Line): parameter = distance from start.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Line : Curve
    {
        private Point3d m_start;
        private Point3d m_end;
        private Vector3d m_normal = Vector3d.ZAxis;

        public Line() { }

        public Line(Point3d pointer1, Point3d pointer2)
        {
            m_start = pointer1;
            m_end = pointer2;
        }

        public override Point3d StartPoint { get => m_start; set { AssertWriteEnabled(); m_start = value; } }
        public override Point3d EndPoint { get => m_end; set { AssertWriteEnabled(); m_end = value; } }
        public Vector3d Normal { get => m_normal; set { AssertWriteEnabled(); m_normal = value; } }
        public Vector3d Delta => m_end - m_start;
        public double Length => Delta.Length;
        public double Angle => Math.Atan2(Delta.Y, Delta.X) < 0 ? Math.Atan2(Delta.Y, Delta.X) + 2 * Math.PI : Math.Atan2(Delta.Y, Delta.X);
        public override double EndParam => Length;

        /// <summary>
        /// A parameter outside 0 to Length is carried on along the line here, unlike AutoCAD, which
        /// throws for a parameter outside the curve's range.
        /// </summary>
        public override Point3d GetPointAtParameter(double value) => Length == 0 ? m_start : m_start + Delta.GetNormal() * value;
        /// <summary>
        /// A point off the line is projected onto it here, unlike AutoCAD, which throws when the
        /// point is not on the curve.
        /// </summary>
        public override double GetParameterAtPoint(Point3d point) => Length == 0 ? 0 : (point - m_start).DotProduct(Delta.GetNormal());
        public override double GetDistanceAtParameter(double value) => value;
        public override double GetParameterAtDistance(double dist) => dist;

        public override Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            double t = GetParameterAtPoint(givenPoint);
            if (!extend)
                t = Math.Max(0, Math.Min(Length, t));
            return GetPointAtParameter(t);
        }

        internal override IEnumerable<Point3d> ExtentPoints() => new[] { m_start, m_end };

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            m_start = m_start.TransformBy(transform);
            m_end = m_end.TransformBy(transform);
            m_normal = m_normal.TransformBy(transform).GetNormal();
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.WorldLine(m_start, m_end);
            return true;
        }

        internal override void WriteFields(DrawingFileWriter writer)
        {
            base.WriteFields(writer);
            writer.Add("start", m_start);
            writer.Add("end", m_end);
        }

        internal override void ReadFields(DrawingFileReader reader)
        {
            base.ReadFields(reader);
            m_start = reader.Point("start", m_start);
            m_end = reader.Point("end", m_end);
        }
    }
}
