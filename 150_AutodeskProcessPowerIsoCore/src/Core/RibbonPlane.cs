using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Data;

namespace Autodesk.ProcessPower.Iso.Core
{
    /// <summary>
    /// The strip beside a run where its dimension lines go: from the run's start to its end, out
    /// along its Y axis by the stacked dimension offsets.
    /// </summary>
    public class RibbonPlane
    {
        /// <summary>
        /// The offsets of the stacked dimension lines that new ribbons take: the dimension offset,
        /// then one stacking distance more for each further dimension type.
        /// </summary>
        public static List<double> offsets = new List<double>();

        public RibbonPlane(IsoPoint3d start, IsoPoint3d end, Vector3d xAxis, Vector3d yAxis)
        {
            Start = start;
            End = end;
            XAxis = xAxis;
            YAxis = yAxis;
            DimensionOffsets = new List<double>(offsets);
        }

        public RibbonPlane(Point3d start, Point3d end, Vector3d xAxis, Vector3d yAxis)
            : this(new IsoPoint3d(start), new IsoPoint3d(end), xAxis, yAxis)
        {
        }

        public IsoPoint3d Start { get; }

        public IsoPoint3d End { get; }

        public Vector3d XAxis { get; }

        public Vector3d YAxis { get; }

        /// <summary>
        /// The normal of the plane (X across Y); zero when the axes are parallel.
        /// </summary>
        public Vector3d NormalVector => XAxis.CrossProduct(YAxis).IsZeroLength() ? new Vector3d() : XAxis.CrossProduct(YAxis).GetNormal();

        public List<double> DimensionOffsets { get; private set; }

        /// <summary>
        /// The distance of the dimension line from the run once a dimension set it; 0 until then.
        /// </summary>
        public double Offset { get; private set; }

        public void AdjustOffset(double offset) => Offset = offset;

        /// <summary>
        /// The way out from the run to the dimension line: the set offset, else the outermost
        /// stacked offset, else the Y axis itself.
        /// </summary>
        public Vector3d Width =>
            Offset > 0 ? YAxis.GetSafeNormal() * Offset
            : DimensionOffsets.Count > 0 ? YAxis.GetSafeNormal() * DimensionOffsets.Max()
            : YAxis;

        public RibbonPlane Clone()
        {
            var clone = (RibbonPlane)MemberwiseClone();
            clone.DimensionOffsets = new List<double>(DimensionOffsets);
            return clone;
        }

        /// <summary>
        /// The outermost dimension line.
        /// </summary>
        public LineSegment3d DimensionLine => new LineSegment3d(Start.Point + Width, End.Point + Width);

        /// <summary>
        /// How the strip crosses the runs as seen along the view direction: a run that crosses its
        /// outer line or its ends counts once, a run lying along its outer line overlaps.
        /// </summary>
        public Intersections IntersectWith(IEnumerable<Branch> branches, Vector3d viewDirection) =>
            branches.Aggregate(Intersections.None, (sum, b) => sum + IntersectWith(b.Start.Point, b.End.Point, viewDirection));

        public Intersections IntersectWith(IEnumerable<Skew> skews, Vector3d viewDirection) =>
            skews.Aggregate(Intersections.None, (sum, s) => sum + IntersectWith(s.Start.Point, s.End.Point, viewDirection));

        private Intersections IntersectWith(Point3d start, Point3d end, Vector3d viewDirection)
        {
            var plane = new Plane(Point3d.Origin, viewDirection);
            Point2d a = (Start.Point + Width).Convert2d(plane), b = (End.Point + Width).Convert2d(plane);
            Point2d p = start.Convert2d(plane), q = end.Convert2d(plane);
            if (p.GetDistanceTo(q) <= Tolerance.Global.EqualPoint || a.GetDistanceTo(b) <= Tolerance.Global.EqualPoint)
                return Intersections.None;

            var line = new LineSegment2d(a, b);
            var run = new LineSegment2d(p, q);
            if (line.Direction.IsParallelTo(run.Direction))
            {
                double distance = System.Math.Abs(a.GetVectorTo(p).X * line.Direction.GetNormal().Y - a.GetVectorTo(p).Y * line.Direction.GetNormal().X);
                if (distance > Tolerance.Global.EqualPoint)
                    return Intersections.None;
                double t0 = line.GetParameterOf(p), t1 = line.GetParameterOf(q);
                return System.Math.Max(t0, t1) > 1e-9 && System.Math.Min(t0, t1) < 1 - 1e-9 ? Intersections.Overlap : Intersections.None;
            }

            var sides = new[]
            {
                line,
                new LineSegment2d(Start.Point.Convert2d(plane), a),
                new LineSegment2d(End.Point.Convert2d(plane), b)
            };
            return sides.Any(s => s.IntersectWith(run).Any(x => !x.IsEqualTo(p) && !x.IsEqualTo(q))) ? Intersections.Regular : Intersections.None;
        }
    }

    /// <summary>
    /// How badly dimension strips cross the drawing: the runs they cross and the runs they lie
    /// along. Any overlap is worse than any number of crossings.
    /// </summary>
    public struct Intersections : System.IEquatable<Intersections>
    {
        public Intersections(int regular, int overlaps)
        {
            RegularCount = regular;
            OverlapCount = overlaps;
        }

        public static Intersections None => new Intersections(0, 0);

        public static Intersections Regular => new Intersections(1, 0);

        public static Intersections Overlap => new Intersections(0, 1);

        public int RegularCount { get; }

        public int OverlapCount { get; }

        public static Intersections operator +(Intersections a, Intersections b) =>
            new Intersections(a.RegularCount + b.RegularCount, a.OverlapCount + b.OverlapCount);

        public static Intersections operator -(Intersections a, Intersections b) =>
            new Intersections(System.Math.Max(0, a.RegularCount - b.RegularCount), System.Math.Max(0, a.OverlapCount - b.OverlapCount));

        public static bool operator <(Intersections a, Intersections b) =>
            a.OverlapCount < b.OverlapCount || (a.OverlapCount == b.OverlapCount && a.RegularCount < b.RegularCount);

        public static bool operator >(Intersections a, Intersections b) => b < a;

        public static bool operator <=(Intersections a, Intersections b) => !(b < a);

        public static bool operator >=(Intersections a, Intersections b) => !(a < b);

        public static bool operator ==(Intersections a, Intersections b) => a.Equals(b);

        public static bool operator !=(Intersections a, Intersections b) => !a.Equals(b);

        public bool Equals(Intersections other) => RegularCount == other.RegularCount && OverlapCount == other.OverlapCount;

        public override bool Equals(object obj) => obj is Intersections other && Equals(other);

        public override int GetHashCode() => RegularCount * 397 ^ OverlapCount;

        public override string ToString() => $"{RegularCount} crossing(s), {OverlapCount} overlap(s)";
    }
}
