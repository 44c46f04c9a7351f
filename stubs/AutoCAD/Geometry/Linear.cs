// Stand-in for the CAD host's linear geometry (Autodesk.AutoCAD.Geometry): lines, rays and segments in 2d and 3d,
// a point and a direction each, with parameters along the direction and their intersections.
using System.Linq;

namespace Autodesk.AutoCAD.Geometry
{
    public abstract class LinearEntity3d : IDisposable
    {
        protected LinearEntity3d(Point3d start, Vector3d direction)
        {
            StartPoint = start;
            Direction = direction;
        }

        public Point3d StartPoint { get; }

        /// <summary>From the start to the end for a segment; the way it runs for a line or a ray.</summary>
        public Vector3d Direction { get; }

        public virtual Point3d EndPoint => StartPoint + Direction;

        protected virtual bool HasStart => true;

        protected virtual bool HasEnd => false;

        /// <summary>The point at the parameter: 0 at the start, 1 at the end of a segment.</summary>
        public Point3d EvaluatePoint(double parameter) => StartPoint + Direction * parameter;

        public double GetParameterOf(Point3d point) => (point - StartPoint).DotProduct(Direction) / Direction.LengthSqrd;

        public Point3d GetClosestPointTo(Point3d point) => EvaluatePoint(Clamp(GetParameterOf(point)));

        public double GetDistanceTo(Point3d point) => point.DistanceTo(GetClosestPointTo(point));

        public bool IsOn(Point3d point) => GetDistanceTo(point) <= Tolerance.Global.EqualPoint;
        public bool IsOn(Point3d point, Tolerance tolerance) => GetDistanceTo(point) <= tolerance.EqualPoint;

        protected double Clamp(double t) => HasStart && t < 0 ? 0 : HasEnd && t > 1 ? 1 : t;

        protected bool InRange(double t, double eps) => (!HasStart || t >= -eps) && (!HasEnd || t <= 1 + eps);

        /// <summary>The point where the two meet, if they do; none when parallel or apart.</summary>
        public bool IsParallelTo(LinearEntity3d other, Tolerance tolerance) => Direction.IsParallelTo(other.Direction, tolerance);

        /// <summary>
        /// The tolerance argument is ignored in this stub, and the test uses Tolerance.Global plus
        /// a fixed parameter slack of 1e-9, whereas AutoCAD applies the tolerance that is passed
        /// in.
        /// </summary>
        public Point3d[] IntersectWith(LinearEntity3d other, Tolerance tolerance) => IntersectWith(other);

        public Point3d[] IntersectWith(LinearEntity3d other)
        {
            Vector3d n = Direction.CrossProduct(other.Direction);
            if (n.IsZeroLength())
                return new Point3d[0];
            Vector3d w = other.StartPoint - StartPoint;
            if (Math.Abs(w.DotProduct(n)) > Tolerance.Global.EqualPoint * n.Length)
                return new Point3d[0];
            double t = w.CrossProduct(other.Direction).DotProduct(n) / n.LengthSqrd;
            double u = w.CrossProduct(Direction).DotProduct(n) / n.LengthSqrd;
            return InRange(t, 1e-9) && other.InRange(u, 1e-9) ? new[] { EvaluatePoint(t) } : new Point3d[0];
        }

        /// <summary>Where the two meet when both are seen along the projection direction.</summary>
        public Point3d[] ProjectedIntersectWith(LinearEntity3d other, Vector3d projectDirection)
        {
            Vector3d a = Direction.OrthoProjectTo(projectDirection);
            Vector3d b = other.Direction.OrthoProjectTo(projectDirection);
            Vector3d w = (other.StartPoint - StartPoint).OrthoProjectTo(projectDirection);
            Vector3d n = a.CrossProduct(b);
            if (n.IsZeroLength())
                return new Point3d[0];
            double t = w.CrossProduct(b).DotProduct(n) / n.LengthSqrd;
            double u = w.CrossProduct(a).DotProduct(n) / n.LengthSqrd;
            return InRange(t, 1e-9) && other.InRange(u, 1e-9) ? new[] { EvaluatePoint(t) } : new Point3d[0];
        }

        /// <summary>
        /// Does nothing in this stub, whereas in AutoCAD Dispose releases the native geometry
        /// object that the managed wrapper holds.
        /// </summary>
        public void Dispose() { }
    }

    public class Line3d : LinearEntity3d
    {
        public Line3d(Point3d point, Vector3d direction) : base(point, direction) { }

        protected override bool HasStart => false;
    }

    public class LineSegment3d : LinearEntity3d
    {
        public LineSegment3d(Point3d start, Point3d end) : base(start, end - start) { }

        public override Point3d EndPoint => StartPoint + Direction;

        protected override bool HasEnd => true;

        public double Length => Direction.Length;

        public Point3d MidPoint => StartPoint + Direction * 0.5;
    }

    public class Ray3d : LinearEntity3d
    {
        public Ray3d(Point3d start, Vector3d direction) : base(start, direction) { }
    }

    public abstract class LinearEntity2d : IDisposable
    {
        protected LinearEntity2d(Point2d start, Vector2d direction)
        {
            StartPoint = start;
            Direction = direction;
        }

        public Point2d StartPoint { get; }

        public Vector2d Direction { get; }

        public virtual Point2d EndPoint => StartPoint + Direction;

        protected virtual bool HasStart => true;

        protected virtual bool HasEnd => false;

        public Point2d EvaluatePoint(double parameter) => StartPoint + Direction * parameter;

        public double GetParameterOf(Point2d point) => StartPoint.GetVectorTo(point).DotProduct(Direction) / Direction.DotProduct(Direction);

        public Line2d GetLine() => new Line2d(StartPoint, Direction);

        private bool InRange(double t) => (!HasStart || t >= -1e-9) && (!HasEnd || t <= 1 + 1e-9);

        /// <summary>The point where the two meet, if they do; none when parallel or apart.</summary>
        public Point2d[] IntersectWith(LinearEntity2d other, Tolerance tolerance) => IntersectWith(other);

        public double GetDistanceTo(Point2d point)
        {
            double t = GetParameterOf(point);
            t = HasStart && t < 0 ? 0 : HasEnd && t > 1 ? 1 : t;
            return point.GetDistanceTo(EvaluatePoint(t));
        }

        public bool IsOn(Point2d point) => IsOn(point, Tolerance.Global);

        public bool IsOn(Point2d point, Tolerance tolerance) => GetDistanceTo(point) <= tolerance.EqualPoint;

        public Point2d[] IntersectWith(LinearEntity2d other)
        {
            double d = Direction.X * other.Direction.Y - Direction.Y * other.Direction.X;
            if (Math.Abs(d) <= 1e-12)
                return new Point2d[0];
            Vector2d w = StartPoint.GetVectorTo(other.StartPoint);
            double t = (w.X * other.Direction.Y - w.Y * other.Direction.X) / d;
            double u = (w.X * Direction.Y - w.Y * Direction.X) / d;
            return InRange(t) && other.InRange(u) ? new[] { EvaluatePoint(t) } : new Point2d[0];
        }

        /// <summary>
        /// Does nothing here, unlike AutoCAD, where Dispose frees the wrapped native object.
        /// </summary>
        public void Dispose() { }
    }

    public class Line2d : LinearEntity2d
    {
        public Line2d(Point2d point, Vector2d direction) : base(point, direction) { }

        public Line2d(Point2d point1, Point2d point2) : base(point1, point1.GetVectorTo(point2)) { }

        protected override bool HasStart => false;
    }

    public class LineSegment2d : LinearEntity2d
    {
        public LineSegment2d(Point2d start, Point2d end) : base(start, start.GetVectorTo(end)) { }

        protected override bool HasEnd => true;

        public double Length => Direction.Length;

        /// <summary>The given number of points evenly spaced from the start to the end.</summary>
        public Point2d[] GetSamplePoints(int numSample) =>
            Enumerable.Range(0, numSample).Select(i => StartPoint + Direction * (numSample == 1 ? 0.0 : (double)i / (numSample - 1))).ToArray();
    }

    public class Ray2d : LinearEntity2d
    {
        public Ray2d(Point2d start, Vector2d direction) : base(start, direction) { }

        public Ray2d(Point2d start, Point2d through) : base(start, start.GetVectorTo(through)) { }
    }
}
