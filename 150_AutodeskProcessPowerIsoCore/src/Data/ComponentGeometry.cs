using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Config;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A component's placement: the axis from its start to its end, the normal of the plane it is
    /// drawn in, its height and flips, and its named points.
    /// </summary>
    public partial class Component
    {
        /// <summary>
        /// The unit vector from start to end; zero for a point component.
        /// </summary>
        [XmlIgnore]
        public virtual Vector3d XAxis
        {
            get
            {
                var v = Start.Point.GetVectorTo(End.Point);
                return v.IsZeroLength() ? v : v.GetNormal();
            }
        }

        private Vector3d _normalVector = Vector3d.ZAxis;

        /// <summary>
        /// The normal of the plane the component is drawn in; one along the component's own axis
        /// gives way to a perpendicular, so a run along it still has a plane.
        /// </summary>
        [XmlIgnore]
        public Vector3d NormalVector
        {
            get => !XAxis.IsZeroLength() && _normalVector.IsParallelTo(XAxis) ? XAxis.GetPerpendicularVector() : _normalVector;
            set => _normalVector = value;
        }

        [XmlAttribute]
        public double Height { get; set; }

        [XmlAttribute]
        public bool FlipX { get; set; }

        [XmlAttribute]
        public bool FlipY { get; set; }

        /// <summary>
        /// The symbol may be turned to face the way the model says.
        /// </summary>
        [XmlAttribute]
        public bool Orientable { get; set; } = true;

        /// <summary>
        /// Moves the component's points (branch points too) and turns its normal.
        /// </summary>
        public virtual void TransformBy(Matrix3d transform)
        {
            Start.Point = Start.Point.TransformBy(transform);
            End.Point = End.Point.TransformBy(transform);
            CenterPoint = CenterPoint.TransformBy(transform);
            if (this is ThreePortFitting tee)
                tee.Branch1.Point = tee.Branch1.Point.TransformBy(transform);
            if (this is FourPortFitting cross)
                cross.Branch2.Point = cross.Branch2.Point.TransformBy(transform);
            for (int i = 0; i < DynamicConnectionPoints.Count; i++)
            {
                var p = DynamicConnectionPoints[i];
                p.Point = p.Point.TransformBy(transform);
                DynamicConnectionPoints[i] = p;
            }
            if (!NormalVector.IsZeroLength())
                NormalVector = NormalVector.TransformBy(transform);
        }

        /// <summary>
        /// The point of the component that the end point type names.
        /// </summary>
        public bool TryGetEndPoint(EndPointType type, out Point3d point)
        {
            switch (type)
            {
                case EndPointType.Start:
                    point = Start.Point;
                    return true;
                case EndPointType.End:
                case EndPointType.OutEnd:
                    point = End.Point;
                    return true;
                case EndPointType.Middle:
                case EndPointType.MidPoint:
                    point = Start.Point + (End.Point - Start.Point) / 2;
                    return true;
                case EndPointType.Origin:
                    point = CenterPoint;
                    return true;
                default:
                    point = Point3d.Origin;
                    return false;
            }
        }

        /// <summary>
        /// The component's points by end point type (start, end, middle, centre).
        /// </summary>
        public Dictionary<EndPointType, Point3d> GetEndPoints()
        {
            var points = new Dictionary<EndPointType, Point3d>();
            foreach (EndPointType type in new[] { EndPointType.Start, EndPointType.End, EndPointType.Middle, EndPointType.Origin })
                if (TryGetEndPoint(type, out Point3d point))
                    points[type] = point;
            return points;
        }
    }

    /// <summary>
    /// The skew triangle or box drawn for a pipe run that is not along an axis: its corners, the
    /// planes its sides lie in and how it is hatched and dimensioned, from the skew settings.
    /// </summary>
    public class Skew : Component
    {
        public bool Is2d { get; set; }

        /// <summary>
        /// The run falls (a slope) rather than being skewed.
        /// </summary>
        public bool Fall { get; set; }

        public Skew2D Skew2d { get; set; }

        public Skew3D Skew3d { get; set; }

        public Slope Slope { get; set; }

        public Vector3d GeoDirection { get; set; }

        /// <summary>
        /// The axis across the run in the skew's plane.
        /// </summary>
        public Vector3d YAxis => NormalVector.CrossProduct(XAxis);

        public double XLength { get; set; }

        public double YLength { get; set; }

        public double ZLength { get; set; }

        public double EccHeight { get; set; }

        public System.Collections.ObjectModel.Collection<IsoPoint3d> Vertices { get; set; } = new System.Collections.ObjectModel.Collection<IsoPoint3d>();

        public List<LinearEntity3d> Segments { get; set; } = new List<LinearEntity3d>();

        public List<Core.RibbonPlane> RibbonPlanes { get; set; } = new List<Core.RibbonPlane>();

        public double MaxSlopeAngle { get; set; }

        public double NonSkewAngleTolerance { get; set; }

        public double StackingRatio { get; set; }

        public string HatchPatternName { get; set; }

        public double HatchPatternScale { get; set; }

        public short HatchColorIndex { get; set; }

        public double HatchBoundaryFillAmount { get; set; }

        public double RightAngleSize { get; set; }

        public short RightAngleColorIndex { get; set; }

        public string HAngleSuffix { get; set; }

        public string VAngleSuffix { get; set; }

        public double DimAngularTextOffset { get; set; }

        public SkewDimAngularStyle SkewDimAngularStyle { get; set; }
    }

    /// <summary>
    /// The insulation drawn along a run: the component it is on and the segments of its outline on
    /// each side.
    /// </summary>
    public class Insulation : Component
    {
        [XmlIgnore]
        public IsoComponent AttachedComponent { get; set; }

        public bool AtachedToElbow { get; set; }

        /// <summary>
        /// The insulation settings' filter does not choose the component; nothing is drawn.
        /// </summary>
        public bool IsFilterOut { get; set; }

        public List<InsulationSegment> Segs { get; set; } = new List<InsulationSegment>();

        /// <summary>
        /// Puts the segments that have a layer on the insulation layer of the settings.
        /// </summary>
        public void CorrectLayerName(IsoInsulationConfig config)
        {
            if (config == null || string.IsNullOrEmpty(config.InsulationLineLayerName))
                return;
            foreach (var seg in Segs)
                if (!string.IsNullOrEmpty(seg.LayerName))
                    seg.LayerName = config.InsulationLineLayerName;
        }

        /// <summary>
        /// One line of an insulation outline, as in the model and as flattened into the drawing;
        /// its opposite lines on the other side of the pipe and the lines it joins on the same side.
        /// </summary>
        public class InsulationSegment
        {
            public InsulationSegment()
            {
            }

            public InsulationSegment(Point2d flattenedStart, Point2d flattenedEnd, bool opposite)
            {
                FlattenedPointStart = flattenedStart;
                FlattenedPointEnd = flattenedEnd;
                Opposite = opposite;
            }

            public Point3d OriginalPointStart { get; set; }

            public Point3d OriginalPointEnd { get; set; }

            public Point2d FlattenedPointStart { get; set; }

            public Point2d FlattenedPointEnd { get; set; }

            public double FlattenedLength => FlattenedPointStart.GetDistanceTo(FlattenedPointEnd);

            public string LayerName { get; set; }

            /// <summary>
            /// The line lies on the far side of the pipe and is not drawn.
            /// </summary>
            public bool Opposite { get; set; }

            public bool IsForStubIn { get; set; }

            /// <summary>
            /// How far the line is shortened at its end (a weld's stub-in).
            /// </summary>
            public double ShrinkLength { get; set; }

            public List<InsulationSegment> OtherSide { get; } = new List<InsulationSegment>();

            public List<InsulationSegment> Sibling { get; } = new List<InsulationSegment>();

            public void BindOtherSide(InsulationSegment other)
            {
                if (!OtherSide.Contains(other))
                    OtherSide.Add(other);
                if (!other.OtherSide.Contains(this))
                    other.OtherSide.Add(this);
            }

            public void BindSibling(InsulationSegment other)
            {
                if (!Sibling.Contains(other))
                    Sibling.Add(other);
                if (!other.Sibling.Contains(this))
                    other.Sibling.Add(this);
            }

            /// <summary>
            /// The drawn start of the line, its direction and the corner point it turns at; the
            /// ends swap when the line is walked backwards.
            /// </summary>
            public void GetStartDisplayInfo(out Point2d flattened, out Vector2d direction, out Point2d anglePoint, bool fromStart)
            {
                var start = fromStart ? FlattenedPointStart : FlattenedPointEnd;
                var end = fromStart ? FlattenedPointEnd : FlattenedPointStart;
                flattened = start;
                var v = start.GetVectorTo(end);
                direction = v.IsZeroLength() ? v : v.GetNormal();
                anglePoint = start + direction * ShrinkLength;
            }

            /// <summary>
            /// The drawn end of the line and the corner point it turns at.
            /// </summary>
            public void GetEndDisplayInfo(out Point2d flattened, out Point2d anglePoint, bool fromStart)
            {
                var start = fromStart ? FlattenedPointStart : FlattenedPointEnd;
                var end = fromStart ? FlattenedPointEnd : FlattenedPointStart;
                flattened = end;
                var v = end.GetVectorTo(start);
                anglePoint = v.IsZeroLength() ? end : end + v.GetNormal() * ShrinkLength;
            }
        }
    }

    /// <summary>
    /// A reference dimension (PCF REFERENCE-DIMENSION): a text and a line from a point of the pipe
    /// to a reference (a grid line, a steel), and the way it points.
    /// </summary>
    public class ReferenceDimensionComponent : Component
    {
        /// <summary>
        /// The start of the names of the connection points a reference dimension adds to the
        /// component it measures from.
        /// </summary>
        public const string REFERENCE_PREFIX = "REFERENCE";

        public enum RFDirection
        {
            Auto,
            Route,
            Vector,
            N,
            S,
            E,
            W,
            UP,
            DOWN,
            PlusX,
            MinusX,
            PlusY,
            MinusY,
            PlusZ,
            MinusZ
        }

        public RFDirection Direction { get; set; }

        public string Text { get; set; }

        public string CLText { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Only the reference is noted; no length is shown.
        /// </summary>
        public bool IsUnDimensioned { get; set; }

        public IsoPoint3d RefDirectionStart { get; set; }

        public IsoPoint3d RefDirectionEnd { get; set; }
    }
}
