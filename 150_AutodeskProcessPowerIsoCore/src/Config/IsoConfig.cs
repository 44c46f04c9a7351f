using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Config
{
    /// <summary>
    /// Something that chooses components by a filter expression over their properties.
    /// </summary>
    public interface IFilterDefinition
    {
        string Filter { get; }
    }

    public class IsoFilterConfig : IFilterDefinition
    {
        [XmlAttribute] public string Filter { get; set; }
    }

    /// <summary>
    /// A theme: the annotation, dimension, insulation and symbol settings for the components its
    /// filter chooses. The first theme of a configuration is its default; a component's settings
    /// are the default merged with each enabled theme that chooses it.
    /// </summary>
    [XmlInclude(typeof(IsoVentAndDrainConfig))]
    [XmlInclude(typeof(IsoFittingToFittingConfig))]
    public partial class IsoConfig : IFilterDefinition
    {
        public IsoConfig() { }

        protected IsoConfig(IsoConfig other)
        {
            Name = other.Name;
            Enabled = other.Enabled;
            Filter = other.Filter;
            Annotations = other.Annotations;
            Dimensions = other.Dimensions;
            Insulation = other.Insulation;
            Symbols = other.Symbols;
        }

        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool Enabled { get; set; } = true;
        [XmlAttribute] public string Filter { get; set; }

        public IsoAnnotationConfig Annotations { get; set; }
        public IsoDimensionConfig Dimensions { get; set; }
        public IsoInsulationConfig Insulation { get; set; }
        public IsoSymbolConfig Symbols { get; set; }

        /// <summary>
        /// The name of a configuration merged from the two.
        /// </summary>
        public static string MergeName(string baseName, string themeName) => baseName + "+" + themeName;

        public IsoConfig Clone() => (IsoConfig)MemberwiseClone();

        /// <summary>
        /// Takes the groups the theme sets over this configuration's; the name becomes the merged
        /// name.
        /// </summary>
        public void Merge(IsoConfig theme)
        {
            Name = MergeName(Name, theme.Name);
            Annotations = theme.Annotations ?? Annotations;
            Dimensions = theme.Dimensions ?? Dimensions;
            Insulation = theme.Insulation ?? Insulation;
            Symbols = theme.Symbols ?? Symbols;
        }

        public void Merge(IIsoVentAndDrainConfig theme) => Merge((IsoConfig)theme);

        public void Merge(IIsoFittingToFittingConfig theme) => Merge((IsoConfig)theme);
    }

    /// <summary>
    /// A vent or drain theme: short branches that start or end with, or hold, the components its
    /// filters choose, with no more than the given number of components and pipes.
    /// </summary>
    public interface IIsoVentAndDrainConfig : IFilterDefinition
    {
        string Name { get; }
        string Filter { get; }
        IsoFilterConfig Contains { get; }
        IsoFilterConfig DoesNotContain { get; }
        IsoFilterConfig StartsWith { get; }
        IsoFilterConfig EndsWith { get; }
        int MaxComponentCount { get; }
        int MaxPipeCount { get; }
    }

    public interface IIsoFittingToFittingConfig
    {
        string Name { get; }
        bool ElbowTeeMakeupDimensionEnabled { get; set; }
    }

    public class IsoVentAndDrainConfig : IsoConfig, IIsoVentAndDrainConfig
    {
        public IsoVentAndDrainConfig() { }

        public IsoVentAndDrainConfig(IsoConfig config) : base(config)
        {
            if (config is IIsoVentAndDrainConfig ventDrain)
            {
                Contains = ventDrain.Contains;
                DoesNotContain = ventDrain.DoesNotContain;
                StartsWith = ventDrain.StartsWith;
                EndsWith = ventDrain.EndsWith;
                MaxComponentCount = ventDrain.MaxComponentCount;
                MaxPipeCount = ventDrain.MaxPipeCount;
            }
        }

        public IsoFilterConfig Contains { get; set; } = new IsoFilterConfig();
        public IsoFilterConfig DoesNotContain { get; set; } = new IsoFilterConfig();
        public IsoFilterConfig StartsWith { get; set; } = new IsoFilterConfig();
        public IsoFilterConfig EndsWith { get; set; } = new IsoFilterConfig();
        [XmlAttribute] public int MaxComponentCount { get; set; } = int.MaxValue;
        [XmlAttribute] public int MaxPipeCount { get; set; } = int.MaxValue;
    }

    public partial class IsoFittingToFittingConfig : IsoConfig, IIsoFittingToFittingConfig
    {
        public IsoFittingToFittingConfig() { }

        public IsoFittingToFittingConfig(IsoConfig config) : base(config) { }
    }

    /// <summary>
    /// A vent/drain configuration with a fitting-to-fitting theme merged over it.
    /// </summary>
    public class IsoOverallConfig : IsoVentAndDrainConfig, IIsoFittingToFittingConfig
    {
        public IsoOverallConfig(IsoConfig ventDrain, IsoConfig fittingToFitting) : base(ventDrain)
        {
            Merge(fittingToFitting);
        }

        public IsoOverallConfig(IsoConfig ventDrain, IIsoFittingToFittingConfig fittingToFitting) : this(ventDrain, (IsoConfig)fittingToFitting)
        {
        }
    }

    public partial class IsoInsulationConfig : IFilterDefinition
    {
        [XmlAttribute] public string Filter { get; set; }
        [XmlAttribute] public double InsulationTracingOffsetDistance { get; set; }
        [XmlAttribute] public string InsulationLineLayerName { get; set; }
        [XmlAttribute] public string HeatTracingLineLayerName { get; set; }
        [XmlAttribute] public bool UseOffsetLineInsulation { get; set; }
    }

    public partial class IsoSymbolConfig
    {
        [XmlAttribute] public double Scale { get; set; } = 1.0;

        [XmlArrayItem("LayerScheme")]
        public System.Collections.ObjectModel.Collection<IsoSymbolLayerScheme> LayerSchemes { get; set; } = new System.Collections.ObjectModel.Collection<IsoSymbolLayerScheme>();

        [XmlArrayItem("AlignmentScheme")]
        public System.Collections.ObjectModel.Collection<IsoSymbolAlignmentScheme> AlignmentSchemes { get; set; } = new System.Collections.ObjectModel.Collection<IsoSymbolAlignmentScheme>();
    }

    /// <summary>
    /// How the symbols a filter chooses are aligned: FlatToView lays them in the view plane.
    /// </summary>
    public class IsoSymbolAlignmentScheme : IFilterDefinition
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool Enabled { get; set; } = true;
        [XmlAttribute] public string Filter { get; set; }
        [XmlAttribute] public bool FlatToView { get; set; }
    }

    public class IsoSymbolLayerScheme : IFilterDefinition
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool Enabled { get; set; } = true;
        [XmlAttribute] public string Filter { get; set; }
        [XmlAttribute] public string LayerName { get; set; }
    }
}
