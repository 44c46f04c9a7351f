// Stand-in for the CAD host's curve base (Autodesk.AutoCAD.DatabaseServices.Curve): start/end points and parameters.
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Curve : Entity
    {
        protected Curve() { }

        protected internal Curve(IntPtr unmanagedPointer, bool autoDelete) : base(unmanagedPointer, autoDelete) { }

        public virtual Point3d StartPoint { get => GetPointAtParameter(StartParam); set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public virtual Point3d EndPoint { get => GetPointAtParameter(EndParam); set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public virtual double StartParam => 0;
        public virtual double EndParam => 0;
        public virtual bool Closed => false;
        public virtual double Area => 0;

        public virtual Point3d GetPointAtParameter(double value) => throw new Runtime.Exception(ErrorStatus.NotImplementedYet);
        public virtual double GetParameterAtPoint(Point3d point) => throw new Runtime.Exception(ErrorStatus.NotImplementedYet);
        public virtual double GetDistanceAtParameter(double value) => throw new Runtime.Exception(ErrorStatus.NotImplementedYet);
        public virtual double GetParameterAtDistance(double dist) => throw new Runtime.Exception(ErrorStatus.NotImplementedYet);
        public virtual Point3d GetClosestPointTo(Point3d givenPoint, bool extend) => throw new Runtime.Exception(ErrorStatus.NotImplementedYet);
        public virtual DBObjectCollection GetSplitCurves(Point3dCollection points) => throw new Runtime.Exception(ErrorStatus.NotImplementedYet);
        public Point3d GetPointAtDist(double value) => GetPointAtParameter(GetParameterAtDistance(value));

        /// <summary>A copy flattened onto the plane along its normal.</summary>
        public virtual Curve GetOrthoProjectedCurve(Plane planeOfProjection)
        {
            Vector3d n = planeOfProjection.Normal;
            Vector3d shift = n * planeOfProjection.PointOnPlane.GetAsVector().DotProduct(n);
            var projection = new Matrix3d(new double[] { 1 - n.X * n.X, -n.X * n.Y, -n.X * n.Z, shift.X, -n.Y * n.X, 1 - n.Y * n.Y, -n.Y * n.Z, shift.Y, -n.Z * n.X, -n.Z * n.Y, 1 - n.Z * n.Z, shift.Z, 0, 0, 0, 1 });
            // The copy keeps this curve's class; AutoCAD's GetOrthoProjectedCurve can return
            // another kind of curve, such as an ellipse from a circle tilted to the plane.
            var copy = (Curve)Clone();
            copy.SubTransformBy(projection);
            return copy;
        }
        public double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));
    }
}
