using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Config
{
    /// <summary>A model property that goes into a drawing's file name, with the delimiter after it.</summary>
    public class IsoModelPropertyInName
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string Delimiter { get; set; }
    }

    /// <summary>A table column's header mapped to the property it shows.</summary>
    public class IsoColumnMapping : IsoTableColumn
    {
        [XmlIgnore] public bool HeaderRefNameSpecified { get; set; }
    }

    /// <summary>A view direction (x, y, z) with the north arrow direction value shown for it.</summary>
    public class IsoScheme : IsoSchemeConfig
    {
        [XmlAttribute] public string Name { get; set; }
        public double[] Direction { get; set; }
    }

    public partial class IsoViewConfig
    {
        [XmlArrayItem("Scheme")]
        public Collection<IsoScheme> Schemes { get; set; } = new Collection<IsoScheme>();
    }
}

namespace Autodesk.ProcessPower.Iso.Config
{
    /// <summary>The defaults the iso creation dialogs start from (advanced options of a style).</summary>
    public class IsoAdvancedDefaultConfig
    {
        [XmlAttribute] public bool IgnoreBreakPointsInModel { get; set; }
        [XmlAttribute] public bool CreateDWF { get; set; }
        [XmlAttribute] public bool IssueDWGs { get; set; }
        [XmlAttribute] public bool CreatePCF { get; set; }
        [XmlAttribute] public bool SplitOnPropertyChange { get; set; }
        [XmlAttribute] public bool OverwriteExisting { get; set; }
        [XmlAttribute] public bool IsoInOneDWG { get; set; }
        [XmlAttribute] public bool IgnoreIsoAnnotations { get; set; }
        [XmlAttribute] public bool ForceOntoOneSheet { get; set; }
        [XmlAttribute] public bool ExportBOM { get; set; }
        [XmlAttribute] public bool ExportCutPiece { get; set; }
        [XmlAttribute] public bool ExportWeld { get; set; }
        [XmlAttribute] public bool ExportSpool { get; set; }
        [XmlAttribute] public int ExportFormat { get; set; }
        [XmlAttribute] public string RevisionNumber { get; set; }
        [XmlAttribute] public double SplittingCongestion { get; set; } = 50.0;
        [XmlAttribute] public double OffsetLocationX { get; set; }
        [XmlAttribute] public double OffsetLocationY { get; set; }
        [XmlAttribute] public double OffsetLocationZ { get; set; }
        [XmlAttribute] public double OffsetRotation { get; set; }
        [XmlArrayItem("Attribute")] public Collection<string> BreakAttributes { get; set; } = new Collection<string>();
    }

    public partial class IsoConfigDefinition
    {
        public IsoAdvancedDefaultConfig AdvancedDefault { get; set; }

        /// <summary>The named filters the themes and schemes refer to.</summary>
        [XmlArrayItem("Filter", typeof(IsoFilter)), XmlArrayItem("FieldFilter", typeof(IsoFieldFilter))]
        public Collection<IsoFilter> Filters { get; set; } = new Collection<IsoFilter>();
    }

    [XmlInclude(typeof(IsoFieldFilter))]
    public partial class IsoFilter
    {
    }

    /// <summary>A named filter whose values (Fields) the settings UI edits, e.g. the small bore size.</summary>
    public class IsoFieldFilter : IsoFilter
    {
        [XmlArrayItem("Field")] public Collection<string> Fields { get; set; } = new Collection<string>();
    }

    /// <summary>A reference to a named filter.</summary>
    public class FilterAttribute : IsoFilterConfig
    {
    }

    /// <summary>A data list's row filter.</summary>
    public class RowFilter : IsoFilterConfig
    {
    }

    public partial class IsoConfigOverrides
    {
        [XmlAttribute] public string A360DrawingFolderUrn { get; set; }
    }

    public partial class IsoDimensionConfig
    {
        /// <summary>The dimension types, under the name the settings UI reads them by.</summary>
        [XmlIgnore] public Collection<IsoDimensionType> DimensionTypes { get => TypesToApply; set => TypesToApply = value; }
        [XmlIgnore] public bool DimensionTypesSpecified { get; set; }

        /// <summary>Adds the type (enabled or not) unless one of its name is there.</summary>
        public void AddType(IsoDimensionType type, bool enabled)
        {
            type.Enabled = enabled;
            if (!TypesToApply.Any(t => string.Equals(t.Name, type.Name, StringComparison.OrdinalIgnoreCase)))
                TypesToApply.Add(type);
        }
    }

    public partial class IsoDimensionType
    {
        [XmlAttribute] public bool Enabled { get; set; } = true;
        [XmlIgnore] public List<DimensionAnchorPoint> AnchorPoints { get => AnchorPointsToApply; set => AnchorPointsToApply = value; }
        [XmlIgnore] public bool AnchorPointsSpecified { get; set; }
        [XmlIgnore] public List<DimensionComponent> Exclusions { get => ExclusionsToApply; set => ExclusionsToApply = value; }
    }

    public partial class DimensionComponent
    {
        [XmlAttribute] public bool Enabled { get; set; } = true;
    }

    public partial class DimensionAnchorPoint
    {
        [XmlIgnore] public bool EndPointsSpecified { get; set; }
    }

    /// <summary>How elbows and bends are drawn.</summary>
    public class IsoBendElbowConfig
    {
        [XmlAttribute] public Data.BendElbowRepresentation Elbow { get; set; } = Data.BendElbowRepresentation.Round;
        [XmlAttribute] public Data.BendElbowRepresentation Bend { get; set; } = Data.BendElbowRepresentation.WithBend;
    }

    public partial class IsoConfig
    {
        public IsoBendElbowConfig BendElbow { get; set; }
        [XmlIgnore] public bool EnabledSpecified { get; set; }
        [XmlAttribute] public bool Reporting { get; set; } = true;
        [XmlIgnore] public bool ReportingSpecified { get; set; }
        [XmlAttribute] public bool ElbowTeeMakeupDimensionEnabled { get; set; }
    }

    public partial class IsoFittingToFittingConfig
    {
        public FilterAttribute StartsWith { get; set; }
        public FilterAttribute EndsWith { get; set; }
        public FilterAttribute ContainsOnly { get; set; }
    }

    public partial class IsoInsulationConfig
    {
        [XmlAttribute] public bool UseDoubleLineInsulation { get; set; }
    }

    /// <summary>The insulation settings under the name the settings UI creates them by.</summary>
    public class IsoInsulationConifg : IsoInsulationConfig
    {
    }

    public partial class IsoSymbolConfig
    {
        [XmlIgnore] public bool ScaleSpecified { get; set; }
        [XmlIgnore] public bool LayerSchemesSpecified { get; set; }
    }

    public partial class IsoGeometryConfig
    {
        [XmlAttribute] public double MakeupLength { get; set; }
    }

    public partial class IsoNameFormatConfig
    {
        [XmlAttribute] public bool UseSpoolNameAsFileName { get; set; }
    }

    public partial class IsoSheetNumberConfig
    {
        [XmlAttribute] public AutoLabelOption AutoLabelOption { get; set; }
    }

    /// <summary>Automatic numbering (label option), the base of the spool numbering settings.</summary>
    public class IsoAutoNumberingConfig : IsoSheetNumberConfig
    {
    }

    public partial class IsoSpoolNumberConfig : IsoAutoNumberingConfig
    {
        [XmlAttribute] public string ModelPropertyForSpoolNumber { get; set; }
    }

    public partial class IsoSpoolNameFormatConfig
    {
        [XmlArrayItem("Property")] public Collection<IsoModelPropertyInName> PrefixModelProperties { get; set; } = new Collection<IsoModelPropertyInName>();
    }

    public partial class IsoOutputConfig
    {
        [XmlAttribute] public bool BOMReportFLPLength { get; set; }
    }

    /// <summary>What joins two spools (e.g. the connector component kept with the spool before it).</summary>
    public class IsoConnectorConfig : IsoFilterConfig
    {
    }

    public partial class IsoSpoolConfig
    {
        [XmlAttribute] public Data.SpoolSplitMethod SpoolSplitMethod { get; set; }
        [XmlAttribute] public string PropertyChange { get; set; }
        /// <summary>Size limits: [0] general, [1] special, [2] ultra special.</summary>
        public double[] SizeLimits { get; set; }
        [XmlAttribute] public double MaxWeight { get; set; }
        [XmlAttribute] public double MaxPipeLength { get; set; }
        public IsoFilterConfig Exclusions { get; set; } = new IsoFilterConfig();
        public IsoConnectorConfig Connector { get; set; }
    }

    /// <summary>The spool settings under the name the settings UI creates them by.</summary>
    public class SpoolSplitConfig : IsoSpoolConfig
    {
    }

    /// <summary>The automatic split settings under the name the settings UI creates them by.</summary>
    public class AutoSplitConfig : IsoAutoSplitConfig
    {
    }

    public partial class IsoDataListConfig
    {
        public IsoFilterConfig RowFilter { get; set; } = new IsoFilterConfig();
    }

    public partial class IsoDataListIndex
    {
        /// <summary>The characters numbers are made of (empty: digits).</summary>
        [XmlAttribute] public string Characters { get; set; }
        /// <summary>The index comes from a model property (the line number) rather than counting.</summary>
        [XmlAttribute] public bool ModelSpecified { get; set; }
    }

    /// <summary>A data list's index under the name the settings UI creates it by.</summary>
    public class IsoIndexConfig : IsoDataListIndex
    {
    }

    public class IsoSortConfig
    {
        [XmlAttribute] public string SortBy { get; set; }
    }

    public partial class IsoGeneralDataListConfig
    {
        public IsoSortConfig Sort { get; set; }
    }

    public partial class IsoTableColumn
    {
        [XmlIgnore] public bool AlignmentSpecified { get; set; }
        [XmlIgnore] public bool StyleNameSpecified { get; set; }
        [XmlAttribute] public string HeaderRefName { get; set; }
    }

    public partial class IsoViewConfig
    {
        /// <summary>The north arrow direction value of the view.</summary>
        [XmlAttribute] public string Scheme { get; set; }
    }

    public partial class IsoAnnoScheme
    {
        [XmlIgnore] public bool EnabledSpecified { get; set; }
    }

    public partial class IsoAnnotationConfig
    {
        [XmlIgnore] public bool ScaleFactorSpecified { get; set; }
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>How a line is cut into spools.</summary>
    public enum SpoolSplitMethod
    {
        SplitOnSize,
        SplitOnWeight,
        SplitOnPropertyChange
    }

    /// <summary>Attributes of the iso model a split may follow.</summary>
    public enum IsoAttribute
    {
        Hostline
    }
}
