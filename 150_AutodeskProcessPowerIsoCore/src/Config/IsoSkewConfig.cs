/*
 * Holds the skew and slope settings of a theme as XML attributes on one element, with the enums in
 * the Data namespace giving their allowed values. XmlSerializer builds the object with these
 * initializers and then sets only the attributes a file names, so an omitted attribute keeps its
 * default here.
 */
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Config
{
    using Autodesk.ProcessPower.Iso.Data;

    /// <summary>
    /// How skewed and sloped pipe is shown: the hatch of the skew triangle, its angle texts and
    /// the slope symbol.
    /// </summary>
    public class IsoSkewConfig
    {
        /// <summary>
        /// A file that leaves out Skew2D or Skew3D gets Skew, and one that leaves out Slope gets
        /// None.
        /// </summary>
        [XmlAttribute] public Skew2D Skew2D { get; set; } = Skew2D.Skew;
        [XmlAttribute] public Skew3D Skew3D { get; set; } = Skew3D.Skew;
        [XmlAttribute] public Slope Slope { get; set; } = Slope.None;
        [XmlAttribute] public bool EnableDimension { get; set; } = true;
        [XmlAttribute] public bool IncludeBranches { get; set; }
        /// <summary>
        /// XmlSerializer reads and writes these doubles in invariant form, so a file written as 0.5
        /// reads back as 0.5 whatever the machine's culture.
        /// </summary>
        [XmlAttribute] public double NonSkewAngleTolerance { get; set; } = 0.5;
        [XmlAttribute] public double SkewToleranceEqualPoint { get; set; } = 1e-4;
        [XmlAttribute] public double MaxSlopeAngle { get; set; } = 5.0;
        [XmlAttribute] public double MinSlopeRatio { get; set; }
        [XmlAttribute] public double StackingRatio { get; set; } = 1.0;
        [XmlAttribute] public double HatchOffset { get; set; }
        [XmlAttribute] public string HatchPatternName { get; set; } = "ANSI31";
        [XmlAttribute] public double HatchPatternScale { get; set; } = 1.0;
        [XmlAttribute] public short HatchColorIndex { get; set; } = 256;
        [XmlAttribute] public double HatchBoundaryFillAmount { get; set; }
        [XmlAttribute] public double RightAngleSize { get; set; } = 2.0;
        [XmlAttribute] public short RightAngleColorIndex { get; set; } = 256;
        [XmlAttribute] public string HAngleSuffix { get; set; } = string.Empty;
        [XmlAttribute] public string VAngleSuffix { get; set; } = string.Empty;
        [XmlAttribute] public double DimAngularTextOffset { get; set; }
        [XmlAttribute] public SkewDimAngularStyle SkewDimAngularStyle { get; set; }
        [XmlAttribute] public string SlopeSymbol { get; set; }
        /// <summary>
        /// With no initializer this property starts at the enum's zero value,
        /// SlopeSymbolType.Slope, the first member.
        /// </summary>
        [XmlAttribute] public SlopeSymbolType SlopeSymbolType { get; set; }
        [XmlAttribute] public bool SlopeSymbolBelowPipe { get; set; }
        [XmlAttribute] public double SlopeSymbolOffset { get; set; }
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// XmlSerializer writes an enum attribute as the member's name and reads it back by exact,
    /// case-sensitive match. A file must therefore say DOWNWARD in capitals, and a name that
    /// matches no member makes the read fail.
    /// </summary>
    public enum Skew2D
    {
        None,
        Skew,
        Square,
        X,
        Y,
        XY,
        VH,
        Vertical,
        DOWNWARD,
        SkewBox,
        SkewTriangleWithAlternativeDimensioning,
        SkewTriangleWithNormalDimensioning
    }

    public enum Skew3D
    {
        None,
        Skew,
        X,
        Y,
        XY,
        Skew3d2Plane,
        Skew3d3Plane,
        SkewBox,
        TwoSkewTriangles
    }

    /// <summary>
    /// Slope.None is the member IsoSkewConfig sets as its default.
    /// </summary>
    public enum Slope
    {
        None,
        Slope,
        Horizontal,
        Vertical,
        Positive,
        Negative,
        Neutral,
        Slope3,
        SkewBox,
        TriangleWithFallIndicator,
        TwoSkewTriangles
    }

    public enum SlopeSymbolType
    {
        Slope,
        Degree,
        Fraction,
        Fraction_in,
        Fraction_mm,
        Fraction_in_model,
        Angle,
        Gradient,
        ImperialIncline,
        MetricIncline,
        Percentage,
        Ratio,
        SuppressIndication
    }

    /// <summary>
    /// No initializer is set for this property, so it starts at None, the zero member, until a file
    /// names another.
    /// </summary>
    public enum SkewDimAngularStyle
    {
        None,
        ArcNSuffixOn,
        ArcNSuffixOff,
        ArcOffNSuffixOn,
        ArcOffNSuffixoff,
        Imperial,
        ImperialDecimal
    }
}
