using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Config
{
    using Autodesk.ProcessPower.Iso.Data;

    /// <summary>
    /// A theme's dimension settings: the dimension types applied from overall to locating, their
    /// offset from the pipe and the distance between stacked dimension lines.
    /// </summary>
    public partial class IsoDimensionConfig
    {
        [XmlAttribute] public bool Enabled { get; set; } = true;
        [XmlAttribute] public double OffsetDistance { get; set; } = 10.0;
        [XmlAttribute] public double StackingDistance { get; set; } = 8.0;
        [XmlAttribute] public bool ShowReferenceDimensions { get; set; } = true;
        // imperial lengths under this many inches (and over a foot) are written in inches only; 0: none
        [XmlAttribute] public int ImperialDimensionInchCutoff { get; set; }
        [XmlAttribute] public bool AddMakeupLengthForSpool { get; set; }
        [XmlAttribute] public bool DimensionToContinuation { get; set; }
        [XmlAttribute] public bool ShowHacheMarks { get; set; }
        [XmlAttribute] public string HacheMarkSymbol { get; set; }
        [XmlAttribute] public double HacheMarkOffset { get; set; }

        [XmlArrayItem("DimensionType")]
        public Collection<IsoDimensionType> TypesToApply { get; set; } = new Collection<IsoDimensionType>();

        public IsoValveOperatorDimensionConfig ValveOperatorDimension { get; set; } = new IsoValveOperatorDimensionConfig();
    }

    /// <summary>
    /// One kind of dimension line ("overall", "string", or a locating type) and the points on the
    /// components that it measures between.
    /// </summary>
    public partial class IsoDimensionType
    {
        public const string Overall = "overall";
        public const string String = "string";

        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool Constrained { get; set; }
        [XmlAttribute] public bool FittingToFittingGasketDimension { get; set; }
        [XmlAttribute] public bool UseBranchAsRefPoint { get; set; }

        [XmlArrayItem("AnchorPoint")]
        public List<DimensionAnchorPoint> AnchorPointsToApply { get; set; } = new List<DimensionAnchorPoint>();

        [XmlArrayItem("Exclusion")]
        public List<DimensionComponent> ExclusionsToApply { get; set; } = new List<DimensionComponent>();

        [XmlArrayItem("PropertyChange")]
        public Collection<PropertyChangeAnchorPoint> PropertyChangeAnchorPointsToApply { get; set; } = new Collection<PropertyChangeAnchorPoint>();

        /// <summary>
        /// A locating type measures to located points; overall and string types do not.
        /// </summary>
        public bool IsLocatingType() =>
            !string.Equals(Name, Overall, StringComparison.OrdinalIgnoreCase) &&
            !string.Equals(Name, String, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Components chosen by a filter expression over their properties.
    /// </summary>
    public partial class DimensionComponent : IFilterDefinition
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Filter { get; set; }
    }

    /// <summary>
    /// Points of the components the filter chooses that dimension lines start or end at.
    /// </summary>
    public partial class DimensionAnchorPoint : DimensionComponent
    {
        [XmlAttribute] public bool IsLocatingPoint { get; set; }
        [XmlAttribute] public string ConnectionType { get; set; }

        [XmlArrayItem("EndPoint")]
        public List<EndPoint> EndPoints { get; set; } = new List<EndPoint>();
    }

    /// <summary>
    /// Points where the value of a property changes along a branch.
    /// </summary>
    public class PropertyChangeAnchorPoint : DimensionAnchorPoint
    {
        [XmlAttribute] public string PropertyName { get; set; }
    }

    public class EndPoint
    {
        public EndPoint() { }

        public EndPoint(EndPointType type) { EndPointType = type; }

        [XmlAttribute] public EndPointType EndPointType { get; set; }
    }

    public enum EndPointType
    {
        Start,
        End,
        Middle,
        Origin,
        OutEnd,
        BOTH,
        Connection,
        ParallelFlangeDimensionReferencePoint,
        RelativeMeasurement,
        PropertyChange,
        MidPoint,
        PipeEdge,
        Measurement,
        Dynamic,
        Center,
        BUTTWELD,
        CENTER_TO_END,
        FLANGED,
        LAYOUT,
        OUTLET,
        SOCKETWELD,
        START = Start,
        END = End,
        // the names 074's dimension page uses: the near end, the far end and the centre
        inner = Start,
        outer = End,
        center = Center
    }

    public class IsoValveOperatorDimensionConfig
    {
        [XmlAttribute] public ValveOperatorDimension DimensionType { get; set; }

        public IsoValveOperatorBasicConfig Basic { get; set; } = new IsoValveOperatorBasicConfig();

        public IsoValveOperatorDimensionedConfig Dimensioned { get; set; } = new IsoValveOperatorDimensionedConfig();
    }

    public class IsoValveOperatorBasicConfig
    {
        [XmlAttribute] public bool Enabled { get; set; }
        [XmlAttribute] public ValveOperatorDirection ValveOperatorDirection { get; set; }
    }

    public class IsoValveOperatorDimensionedConfig
    {
        [XmlAttribute] public bool AnnoWithPrimaryDirections { get; set; }
        [XmlAttribute] public short ColorIndexOfAngularDimExtLine { get; set; } = 256;
        [XmlAttribute] public string OperatorTxt { get; set; } = "OPERATOR";
        [XmlAttribute] public string AngleSymbol { get; set; } = "%%d";
        [XmlAttribute] public string HorizontalAngleText { get; set; } = "FROM HORIZONTAL";
        [XmlAttribute] public string VerticalAngleText { get; set; } = "FROM VERTICAL";
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    public enum ValveOperatorDimension
    {
        None,
        ObjectAware,
        Angle
    }

    public enum ValveOperatorDirection
    {
        Actual,
        Fixed
    }
}
