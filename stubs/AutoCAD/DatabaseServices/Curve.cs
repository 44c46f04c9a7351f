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
        public Point3d GetPointAtDist(double value) => GetPointAtParameter(GetParameterAtDistance(value));
        public double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));
    }
}
