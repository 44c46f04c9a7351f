using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.Iso.Core;

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// A linear dimension between two points of a run, drawn on the run's ribbon: its measured
    /// length, the text formatted from it, and its dimension style's overrides.
    /// </summary>
    public partial class Dimension : Component
    {
        public Dimension(Point3d start, Point3d end, RibbonPlane ribbonPlane, double length, string formattedValue, string styleName)
        {
            Start.Point = start;
            End.Point = end;
            RibbonPlane = ribbonPlane.Clone();
            ActualLength = length;
            FormattedValue = formattedValue;
            StyleName = styleName;
            NormalVector = ribbonPlane.XAxis.CrossProduct(ribbonPlane.YAxis).GetSafeNormal();
        }

        /// <summary>
        /// The dimension's own copy of its run's ribbon; its offset places the dimension line.
        /// </summary>
        public RibbonPlane RibbonPlane { get; }

        public double ActualLength { get; set; }

        public string FormattedValue { get; set; }

        public string StyleName { get; set; }

        public Point3d StartPointInGeo { get; set; }

        public Point3d EndPointInGeo { get; set; }

        public Vector3d YAxis => RibbonPlane.YAxis;

        public LineSegment3d DimensionLine => new LineSegment3d(Start.Point + RibbonPlane.Width, End.Point + RibbonPlane.Width);

        /// <summary>
        /// From each measured point out to the dimension line.
        /// </summary>
        public LineSegment3d[] ExtensionLines => new[]
        {
            new LineSegment3d(Start.Point, Start.Point + RibbonPlane.Width),
            new LineSegment3d(End.Point, End.Point + RibbonPlane.Width)
        };

        public Point3d PointOnDimension => DimensionLine.StartPoint;

        public bool[] ExtensionLinesSupressStatus { get; set; } = new bool[2];

        public bool SupressDimensionLine { get; set; }

        public int Dimtad { get; set; }

        public int Dimtmove { get; set; }

        public Point3d TextPosition { get; set; }

        public bool TextPositionOverride { get; set; }

        public bool IsReferenceDimension { get; set; }

        public bool OverrideReferenceDimensionExtStyle { get; set; }

        public double ReferenceDimensionExe { get; set; }

        public double ReferenceDimensionExo { get; set; }

        public List<IsoPoint3d> GasketHacheMarkPositions { get; } = new List<IsoPoint3d>();

        /// <summary>
        /// Identifies the dimension to those it crosses.
        /// </summary>
        public string IntersectionGuid { get; } = Guid.NewGuid().ToString();

        public List<string> IntersectedDimensionGuids { get; } = new List<string>();

        /// <summary>
        /// The text reads right to left: the dimension runs towards -X once in the plane's axes.
        /// </summary>
        public bool GetTextViewDirection(Matrix3d planeToWorld) =>
            XAxis.TransformBy(planeToWorld.Inverse()).X < 0;
    }

    /// <summary>
    /// An angular dimension (a valve operator's turn, a skew's angle): the vertex, a point on each
    /// leg, a point on the arc and its text.
    /// </summary>
    public class AngDimension : Component
    {
        public AngDimension(Point3d ptAngle, Point3d ptLine1, Point3d ptLine2, Point3d ptArc, string styleName)
        {
            PtAngle = ptAngle;
            PtLine1 = ptLine1;
            PtLine2 = ptLine2;
            PtArc = ptArc;
            StyleName = styleName;
            Start.Point = ptLine1;
            End.Point = ptLine2;
            CenterPoint = ptAngle;
            NormalVector = (ptLine1 - ptAngle).CrossProduct(ptLine2 - ptAngle).GetSafeNormal();
        }

        public Point3d PtAngle { get; set; }
        public Point3d PtLine1 { get; set; }
        public Point3d PtLine2 { get; set; }
        public Point3d PtArc { get; set; }
        public string StyleName { get; set; }

        /// <summary>
        /// The text; empty for the measured angle.
        /// </summary>
        public string DimText { get; set; } = string.Empty;

        public bool Dimse1 { get; set; }
        public bool Dimse2 { get; set; }
        public int Dimtad { get; set; }
        public bool Dimtih { get; set; }
        public bool SupressArc { get; set; }
        public bool IsForSkew { get; set; }
        public Point3d TextPosition { get; set; }
        public bool TextPositionOverride { get; set; }
    }
}
