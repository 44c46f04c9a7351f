using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Config
{
    // Members the project setup's iso pages (074) set and read on the configuration. The *Specified flags tell the XML
    // writer whether to write a member; they start true so a configuration built in code is written in full, as before.

    public partial class IsoAnnotationConfig
    {
        [XmlIgnore] public bool AnnotationSchemesSpecified { get; set; } = true;
        [XmlIgnore] public bool AnnotationStylesSpecified { get; set; } = true;
        [XmlIgnore] public bool LeaderStylesSpecified { get; set; } = true;

        /// <summary>The leader styles under the name the setup pages use.</summary>
        [XmlIgnore]
        public Collection<IsoAnnoLeaderStyle> AnnotationLeaderStyles
        {
            get => LeaderStyles;
            set => LeaderStyles = value;
        }

        [XmlIgnore]
        public bool AnnotationLeaderStylesSpecified
        {
            get => LeaderStylesSpecified;
            set => LeaderStylesSpecified = value;
        }

        /// <summary>The group scheme new grouped annotations start from.</summary>
        [XmlAttribute] public string DefaultGroupScheme { get; set; }

        /// <summary>Whether the default group scheme puts each member in a block of its own.</summary>
        [XmlAttribute, DefaultValue(false)] public bool DefaultGroupMultiBlocks { get; set; }
    }

    public partial class IsoAnnoScheme
    {
        [XmlIgnore] public bool FormatSpecified { get; set; } = true;
        [XmlIgnore] public bool AlignmentSpecified { get; set; } = true;
        [XmlIgnore] public bool GroupingSpecified { get; set; } = true;
        [XmlIgnore] public bool GroupingOrderSpecified { get; set; } = true;
        [XmlIgnore] public bool PositioningSpecified { get; set; } = true;
    }

    public partial class IsoAnnoStyle
    {
        public IsoAnnoStyle Clone() => (IsoAnnoStyle)MemberwiseClone();
    }

    public partial class IsoAnnoLeaderStyle
    {
        public IsoAnnoLeaderStyle Clone() => (IsoAnnoLeaderStyle)MemberwiseClone();
    }

    public partial class IsoFilter
    {
        /// <summary>A field filter's text is a format template: {0}, {1} ... stand for its Fields.</summary>
        [XmlIgnore]
        public string Template
        {
            get => Filter;
            set => Filter = value;
        }
    }

    public partial class IsoSymbolConfig
    {
        /// <summary>A copy with its own layer and alignment scheme lists (the schemes themselves are shared).</summary>
        public IsoSymbolConfig Clone()
        {
            var copy = (IsoSymbolConfig)MemberwiseClone();
            copy.LayerSchemes = new Collection<IsoSymbolLayerScheme>(LayerSchemes.ToList());
            copy.AlignmentSchemes = new Collection<IsoSymbolAlignmentScheme>(AlignmentSchemes.ToList());
            return copy;
        }
    }
}
