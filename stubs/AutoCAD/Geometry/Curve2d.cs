// Stand-in for the CAD host's 2D curve geometry (Autodesk.AutoCAD.Geometry.Curve2d, Curve2dCollection,
// Point2dCollection): sampling a curve into points.
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
    public abstract class Curve2d : IDisposable
    {
        public abstract Point2d StartPoint { get; }
        public abstract Point2d EndPoint { get; }
        public abstract Point2d EvaluatePoint(double t);

        /// <summary>The curve at numSample evenly spaced parameters, ends included.</summary>
        public Point2d[] GetSamplePoints(int numSample)
        {
            int count = Math.Max(2, numSample);
            return Enumerable.Range(0, count).Select(i => EvaluatePoint((double)i / (count - 1))).ToArray();
        }

        public void Dispose() { }
    }

    public class Curve2dCollection : Collection<Curve2d>, IDisposable
    {
        public void Dispose() { }
    }

    public class Point2dCollection : Collection<Point2d>, IDisposable
    {
        public Point2dCollection() { }
        public Point2dCollection(Point2d[] points) { AddRange(points); }
        public void AddRange(IEnumerable<Point2d> points) { foreach (Point2d p in points) Add(p); }
        public void Dispose() { }
    }
}
