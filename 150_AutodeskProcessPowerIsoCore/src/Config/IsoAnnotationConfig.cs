/*
 * XML-serializable annotation settings for an isometric theme. IsoAnnotationConfig holds plain
 * attributes with defaults, lists of named annotation and leader styles, and a list of schemes of
 * many kinds. When the XML is read, the element name of each scheme item picks its subclass. A
 * scheme refers to its styles only by name, and the two lookup pairs turn those names into style
 * objects, ignoring case. The enums give the values the attributes may take, and LeaderUsage
 * accepts several names for the same value.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Config
{
    using Autodesk.ProcessPower.Iso.Data;

    /// <summary>
    /// A theme's annotation settings: the texts that place compass and elevation words, the
    /// annotation and leader styles, and the schemes that say which components get which text.
    /// </summary>
    public partial class IsoAnnotationConfig
    {
        /// <summary>
        /// The serializer builds the object through its parameterless constructor, so these
        /// initializers are the values an attribute missing from the XML leaves in place: Enabled
        /// and Grouping are true, the compass words are N, S, E and W.
        /// </summary>
        [XmlAttribute] public bool Enabled { get; set; } = true;
        [XmlAttribute] public bool Grouping { get; set; } = true;
        [XmlAttribute] public bool Defaults { get; set; }
        /// <summary>
        /// DefaultText starts as an empty string but DefaultTag as null; the serializer writes an
        /// empty attribute for the first and omits the second.
        /// </summary>
        [XmlAttribute] public string DefaultText { get; set; } = string.Empty;
        [XmlAttribute] public string DefaultTag { get; set; }
        [XmlAttribute] public string North { get; set; } = "N";
        [XmlAttribute] public string South { get; set; } = "S";
        [XmlAttribute] public string East { get; set; } = "E";
        [XmlAttribute] public string West { get; set; } = "W";
        [XmlAttribute] public string ElevationPos { get; set; } = "EL +";
        [XmlAttribute] public string ElevationNeg { get; set; } = "EL -";
        [XmlAttribute] public string PointDelimiter { get; set; } = " ";
        /// <summary>
        /// MinLeaderLength and MTextWidthLimit default to 0, while ScaleFactor defaults to 1.0.
        /// </summary>
        [XmlAttribute] public double MinLeaderLength { get; set; }
        [XmlAttribute] public double ScaleFactor { get; set; } = 1.0;
        [XmlAttribute] public double MTextWidthLimit { get; set; }
        [XmlAttribute] public string GroupLeaderStyle { get; set; }
        /// <summary>
        /// With no initializer this is the enum's zero value, GroupAlignment.None.
        /// </summary>
        [XmlAttribute] public GroupAlignment GroupAlignment { get; set; }

        /// <summary>
        /// Each style is written as an element named AnnotationStyle inside an element named after
        /// the property.
        /// </summary>
        [XmlArrayItem("AnnotationStyle")]
        public Collection<IsoAnnoStyle> AnnotationStyles { get; set; } = new Collection<IsoAnnoStyle>();

        [XmlArrayItem("LeaderStyle")]
        public Collection<IsoAnnoLeaderStyle> LeaderStyles { get; set; } = new Collection<IsoAnnoLeaderStyle>();

        /// <summary>
        /// Each scheme subclass maps to its own element name in both directions. A Map scheme is
        /// written as a Map element, not as Component, even though it derives from
        /// IsoCompAnnoScheme.
        /// </summary>
        [XmlArrayItem(typeof(IsoCompAnnoScheme), ElementName = "Component")]
        [XmlArrayItem(typeof(IsoGroupAnnoScheme), ElementName = "Group")]
        [XmlArrayItem(typeof(IsoLineAnnoScheme), ElementName = "Line")]
        [XmlArrayItem(typeof(IsoElevationAnnoScheme), ElementName = "Elevation")]
        [XmlArrayItem(typeof(IsoMapAnnoScheme), ElementName = "Map")]
        [XmlArrayItem(typeof(IsoPropBreakerAnnoScheme), ElementName = "PropertyBreak")]
        [XmlArrayItem(typeof(IsoPropChangeAnnoScheme), ElementName = "PropertyChange")]
        [XmlArrayItem(typeof(IsoPropLimitScheme), ElementName = "PropertyLimit")]
        [XmlArrayItem(typeof(IsoRefDimensionAnnoScheme), ElementName = "ReferenceDimension")]
        [XmlArrayItem(typeof(IsoAnnoEndConnectionScheme), ElementName = "EndConnection")]
        [XmlArrayItem(typeof(IsoPulledPipeAnnoScheme), ElementName = "PulledPipe")]
        public Collection<IsoAnnoScheme> AnnotationSchemes { get; set; } = new Collection<IsoAnnoScheme>();

        /// <summary>
        /// The annotation style of the name, ignoring case; null when there is none.
        /// </summary>
        public IsoAnnoStyle GetAnnotationStyle(string name) =>
            AnnotationStyles.FirstOrDefault(s => string.Equals(s.Name, name, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// A null scheme passes a null name, and string.Equals treats two nulls as equal, so that
        /// case matches only a style whose Name is also null.
        /// </summary>
        public IsoAnnoStyle GetAnnotationStyle(IsoAnnoScheme scheme) => GetAnnotationStyle(scheme?.AnnotationStyle);

        /// <summary>
        /// The leader style of the name, ignoring case; null when there is none.
        /// </summary>
        public IsoAnnoLeaderStyle GetAnnotationLeaderStyle(string name) =>
            LeaderStyles.FirstOrDefault(s => string.Equals(s.Name, name, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// For example, a scheme with LeaderStyle "std" finds a leader style named "STD"; a name
        /// with no match returns null.
        /// </summary>
        public IsoAnnoLeaderStyle GetAnnotationLeaderStyle(IsoAnnoScheme scheme) => GetAnnotationLeaderStyle(scheme?.LeaderStyle);
    }

    /// <summary>
    /// None is 0 and is therefore the default of IsoAnnotationConfig.GroupAlignment.
    /// </summary>
    public enum GroupAlignment
    {
        None,
        Horizontal,
        Vertical
    }

    public enum LeaderUsage
    {
        /// <summary>
        /// When_Necessary is 0, so a new leader style's LeaderUsage starts here. OnlyNeed and
        /// UsedWhenNeeded are the same value.
        /// </summary>
        When_Necessary,
        Always,
        /// <summary>
        /// Disabled is 2; Standard and None are aliases of it, and Always is 1, the same as
        /// AlwaysUsed.
        /// </summary>
        Disabled,
        // the names the project setup pages (074) use
        Standard = Disabled,
        OnlyNeed = When_Necessary,
        AlwaysUsed = Always,
        UsedWhenNeeded = When_Necessary,
        None = Disabled
    }

    /// <summary>
    /// The Description texts, Middle and End, differ from the member names. ConnectsToCenter is 0
    /// and is therefore the default.
    /// </summary>
    public enum LeaderConnectsTo
    {
        [System.ComponentModel.Description("Middle")]
        ConnectsToCenter,
        [System.ComponentModel.Description("End")]
        ConnectsToNoBend
    }

    public partial class IsoAnnoStyle
    {
        /// <summary>
        /// This is the key GetAnnotationStyle matches, ignoring case.
        /// </summary>
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string BlockName { get; set; }
        [XmlAttribute] public string TextStyle { get; set; }
        [XmlAttribute] public ResizeBlock ResizeBlock { get; set; }
    }

    public partial class IsoAnnoLeaderStyle
    {
        /// <summary>
        /// The serializer needs this parameterless constructor, because declaring the name
        /// constructor removes the implicit one.
        /// </summary>
        public IsoAnnoLeaderStyle() { }

        public IsoAnnoLeaderStyle(string name) { Name = name; }

        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string MLeaderStyle { get; set; }
        /// <summary>
        /// UseArrow is the only setting here that defaults to true; landing is off and
        /// LandingDistance is 0 unless the XML sets them.
        /// </summary>
        [XmlAttribute] public bool UseArrow { get; set; } = true;
        [XmlAttribute] public bool LandingEnabled { get; set; }
        [XmlAttribute] public double LandingDistance { get; set; }
        [XmlAttribute] public LeaderUsage LeaderUsage { get; set; }
        [XmlAttribute] public LeaderConnectsTo LeaderConnectsTo { get; set; }
    }

    /// <summary>
    /// One annotation scheme: the tag of the component texts it makes, its styles and how the
    /// text lines up with the pipe.
    /// </summary>
    public partial class IsoAnnoScheme : IFilterDefinition
    {
        [XmlAttribute] public string Name { get; set; }
        /// <summary>
        /// Filter is the member that satisfies IFilterDefinition.
        /// </summary>
        [XmlAttribute] public string Filter { get; set; }
        [XmlAttribute] public Positioning Positioning { get; set; }
        /// <summary>
        /// A scheme's Grouping defaults to false, unlike IsoAnnotationConfig.Grouping, which
        /// defaults to true.
        /// </summary>
        [XmlAttribute] public bool Enabled { get; set; } = true;
        [XmlAttribute] public string Tag { get; set; }
        /// <summary>
        /// These are names, not objects: IsoAnnotationConfig resolves them, and a name that matches
        /// no style yields null.
        /// </summary>
        [XmlAttribute] public string AnnotationStyle { get; set; }
        [XmlAttribute] public string LeaderStyle { get; set; }
        [XmlAttribute] public bool Grouping { get; set; }
        [XmlAttribute] public bool DefaultsOverride { get; set; }
        [XmlAttribute] public Alignment Alignment { get; set; }
        [XmlAttribute] public string Format { get; set; }

        /// <summary>
        /// Grouped annotations of a higher order are placed first.
        /// </summary>
        [XmlAttribute] public int GroupingOrder { get; set; }
    }

    /// <summary>
    /// This is the base of the Map, ReferenceDimension, PulledPipe and EndConnection schemes. Every
    /// scheme of these kinds carries Placement and Fields.
    /// </summary>
    public class IsoCompAnnoScheme : IsoAnnoScheme
    {
        [XmlAttribute] public Placement Placement { get; set; }
        [XmlArrayItem("Field")] public Collection<string> Fields { get; set; } = new Collection<string>();
    }

    /// <summary>
    /// This class adds no members; only its type, and so its element name ReferenceDimension, tells
    /// it from a Component scheme.
    /// </summary>
    public class IsoRefDimensionAnnoScheme : IsoCompAnnoScheme
    {
    }

    /// <summary>
    /// The annotation of a pulled (bent) pipe's bends.
    /// </summary>
    public class IsoPulledPipeAnnoScheme : IsoCompAnnoScheme
    {
    }

    /// <summary>
    /// Like ReferenceDimension, this scheme differs from Component only by its type and element
    /// name EndConnection.
    /// </summary>
    public class IsoAnnoEndConnectionScheme : IsoCompAnnoScheme
    {
    }

    /// <summary>
    /// This pairs a component name with a format string. A group scheme holds these in Formats.
    /// </summary>
    public class IsoAnnoFormat
    {
        [XmlAttribute] public string Component { get; set; }
        [XmlAttribute] public string Format { get; set; }
    }

    /// <summary>
    /// Count is an integer that defaults to 0. Tags are written as Tag elements.
    /// </summary>
    public class IsoGroupFormat
    {
        [XmlAttribute] public int Count { get; set; }
        [XmlAttribute] public string Format { get; set; }
        [XmlAttribute] public string AnnotationStyle { get; set; }
        [XmlArrayItem("Tag")] public Collection<string> Tags { get; set; } = new Collection<string>();
    }

    public class IsoGroupAnnoScheme : IsoAnnoScheme
    {
        /// <summary>
        /// Field, the mate settings and the three lists describe one group. Each list item has its
        /// own element name: Component, Format or GroupFormat.
        /// </summary>
        [XmlAttribute] public string Field { get; set; }
        [XmlAttribute] public bool MultipleBlocks { get; set; }
        [XmlAttribute] public string MateComponent { get; set; }
        [XmlAttribute] public bool IncludeMate { get; set; }
        [XmlAttribute] public string MateTag { get; set; }
        [XmlAttribute] public string MateAnnoStyle { get; set; }
        [XmlArrayItem("Component")] public Collection<string> Components { get; set; } = new Collection<string>();
        [XmlArrayItem("Format")] public Collection<IsoAnnoFormat> Formats { get; set; } = new Collection<IsoAnnoFormat>();
        [XmlArrayItem("GroupFormat")] public Collection<IsoGroupFormat> GroupFormats { get; set; } = new Collection<IsoGroupFormat>();
    }

    public class IsoLineAnnoScheme : IsoAnnoScheme
    {
        /// <summary>
        /// The line and component halves each have a format and a list of fields, and both lists
        /// write their items as Field elements.
        /// </summary>
        [XmlAttribute] public string LineFormat { get; set; }
        [XmlAttribute] public string ComponentFormat { get; set; }
        [XmlArrayItem("Field")] public Collection<string> LineFields { get; set; } = new Collection<string>();
        [XmlArrayItem("Field")] public Collection<string> ComponentFields { get; set; } = new Collection<string>();
    }

    public class IsoElevationAnnoScheme : IsoAnnoScheme
    {
        /// <summary>
        /// These three give a style, a leader style and a tag named SkewAlignDefault. All three are
        /// null unless the XML sets them.
        /// </summary>
        [XmlAttribute] public string SkewAlignDefaultStyle { get; set; }
        [XmlAttribute] public string SkewAlignDefaultLeaderStyle { get; set; }
        [XmlAttribute] public string SkewAlignDefaultTag { get; set; }
    }

    public class IsoMapAnnoScheme : IsoCompAnnoScheme
    {
        /// <summary>
        /// The texts of the scheme: each a tag with the fields and format of its value.
        /// </summary>
        [XmlArrayItem("Field")] public Collection<IsoAnnotationField> FieldMap { get; set; } = new Collection<IsoAnnotationField>();
    }

    /// <summary>
    /// One entry of a map scheme: the value written under Tag, made from Fields by Format
    /// (the scheme's Format when it has none).
    /// </summary>
    public class IsoAnnotationField
    {
        [XmlAttribute] public string Tag { get; set; }
        [XmlAttribute] public string Format { get; set; }
        /// <summary>
        /// Under the serializer's Specified convention, FormatSpecified decides whether Format is
        /// written, and reading a Format attribute sets it to true. XmlIgnore keeps it from
        /// appearing as an attribute of its own.
        /// </summary>
        [XmlIgnore] public bool FormatSpecified { get; set; }
        [XmlArrayItem("Field")] public Collection<string> Fields { get; set; } = new Collection<string>();
    }

    public class IsoPropBreakerAnnoScheme : IsoAnnoScheme
    {
        [XmlAttribute] public string Field { get; set; }
        /// <summary>
        /// WordWrapLimit defaults to 0. The three Default names are plain strings, not resolved
        /// objects.
        /// </summary>
        [XmlAttribute] public int WordWrapLimit { get; set; }
        [XmlAttribute] public string DefaultAnnotationStyle { get; set; }
        [XmlAttribute] public string DefaultLeaderStyle { get; set; }
        [XmlAttribute] public string DefaultStyleTag { get; set; }
    }

    public class IsoPropChangeAnnoScheme : IsoAnnoScheme
    {
        [XmlAttribute] public string Field { get; set; }
    }

    public class IsoPropLimitScheme : IsoAnnoScheme
    {
        /// <summary>
        /// Field and Value are strings, each read from an attribute of the same name, alongside
        /// separate start and end formats.
        /// </summary>
        [XmlAttribute] public string Field { get; set; }
        [XmlAttribute] public string Value { get; set; }
        [XmlAttribute] public string StartFormat { get; set; }
        [XmlAttribute] public string EndFormat { get; set; }
    }
}
