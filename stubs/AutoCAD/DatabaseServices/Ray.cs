// Stand-in for the CAD host's ray entity (Autodesk.AutoCAD.DatabaseServices.Ray): a half line from a base point along a
// unit direction, drawn as its first unit piece (IntersectWith extends it as a line).
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Ray : Curve
    {
        private Point3d m_basePoint;
        private Vector3d m_unitDir = Vector3d.XAxis;

        public Ray() { }

        public Point3d BasePoint { get => m_basePoint; set { AssertWriteEnabled(); m_basePoint = value; } }
        public Vector3d UnitDir { get => m_unitDir; set { AssertWriteEnabled(); m_unitDir = value.GetNormal(); } }
        public Point3d SecondPoint { get => m_basePoint + m_unitDir; set { AssertWriteEnabled(); m_unitDir = (value - m_basePoint).GetNormal(); } }
        public override Point3d StartPoint { get => m_basePoint; set { AssertWriteEnabled(); m_basePoint = value; } }

        public override Point3d GetPointAtParameter(double value) => m_basePoint + m_unitDir * value;
        public override double GetParameterAtPoint(Point3d point) => (point - m_basePoint).DotProduct(m_unitDir);

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            m_basePoint = m_basePoint.TransformBy(transform);
            m_unitDir = m_unitDir.TransformBy(transform).GetNormal();
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.WorldLine(m_basePoint, m_basePoint + m_unitDir);
            return true;
        }
    }
}
