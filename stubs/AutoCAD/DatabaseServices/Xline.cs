// Stand-in for the CAD host's construction line (Autodesk.AutoCAD.DatabaseServices.Xline): a line through a base point
// along a unit direction, without ends; drawn (and so met by IntersectWith) a million units both ways.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Xline : Curve
    {
        private const double DrawnReach = 1e6;
        private Point3d m_basePoint;
        private Vector3d m_unitDir = Vector3d.XAxis;

        public Xline() { }

        public Point3d BasePoint { get => m_basePoint; set { AssertWriteEnabled(); m_basePoint = value; } }
        public Vector3d UnitDir { get => m_unitDir; set { AssertWriteEnabled(); m_unitDir = value.GetNormal(); } }

        public override Point3d GetPointAtParameter(double value) => m_basePoint + m_unitDir * value;
        public override double GetParameterAtPoint(Point3d point) => (point - m_basePoint).DotProduct(m_unitDir);

        protected internal override void SubTransformBy(Matrix3d transform)
        {
            m_basePoint = m_basePoint.TransformBy(transform);
            m_unitDir = m_unitDir.TransformBy(transform).GetNormal();
        }

        protected internal override bool SubWorldDraw(WorldDraw wd)
        {
            wd.Geometry.WorldLine(m_basePoint - m_unitDir * DrawnReach, m_basePoint + m_unitDir * DrawnReach);
            return true;
        }
    }
}
