using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.ProcessPower.Iso.Config
{
    /// <summary>
    /// The iso configuration file's content (IsoConfig.xml, IsoConfigMetric.xml): settings as XML
    /// attributes on one element per group. A new definition holds the defaults; a file sets what
    /// it names.
    /// </summary>
    public partial class IsoConfigDefinition
    {
        public IsoOutputConfig Output { get; set; } = new IsoOutputConfig();

        public IsoSplitConfig Split { get; set; } = new IsoSplitConfig();

        public IsoFileConfig Files { get; set; } = new IsoFileConfig();

        public IsoSystemConfig System { get; set; } = new IsoSystemConfig();

        public IsoViewConfig View { get; set; } = new IsoViewConfig();

        public IsoSkewConfig Skew { get; set; } = new IsoSkewConfig();

        public IsoTableConfig Table { get; set; } = new IsoTableConfig();

        public IsoDataConfig Data { get; set; } = new IsoDataConfig();

        public IsoGeometryConfig Geometry { get; set; } = new IsoGeometryConfig();

        public IsoLayoutOptimizationConfig LayoutOptimization { get; set; } = new IsoLayoutOptimizationConfig();

        public IsoTitleBlockConfig TitleBlock { get; set; } = new IsoTitleBlockConfig();

        public IsoNameFormatConfig FileNameFormat { get; set; } = new IsoFileNameFormatConfig();

        /// <summary>
        /// The themes; the first is the default theme every component starts with.
        /// </summary>
        [XmlIgnore]
        public Collection<IsoConfig> Themes { get; set; } = new Collection<IsoConfig>
        {
            new IsoConfig { Name = "Default", Annotations = new IsoAnnotationConfig(), Dimensions = new IsoDimensionConfig(), Insulation = new IsoInsulationConfig(), Symbols = new IsoSymbolConfig() }
        };

        /// <summary>
        /// The themes as the file holds them; the file's list replaces the defaults.
        /// </summary>
        [XmlArray("Themes"), XmlArrayItem("Theme")]
        public IsoConfig[] ThemesXml
        {
            get => Themes.ToArray();
            set => Themes = new Collection<IsoConfig>(value.ToList());
        }

        [XmlIgnore]
        public IsoConfig DefaultTheme => Themes.FirstOrDefault();
    }

    public partial class IsoViewConfig
    {
        /// <summary>
        /// The direction the isometric is looked at from (x, y, z).
        /// </summary>
        [XmlAttribute]
        public string DirectionText
        {
            get => FormattableString.Invariant($"{Direction.X},{Direction.Y},{Direction.Z}");
            set
            {
                var parts = value.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                Direction = new Vector3d(parts[0], parts[1], parts[2]);
            }
        }

        [XmlIgnore]
        public Vector3d Direction { get; set; } = new Vector3d(1, 1, 1);

        public IsoSchemeConfig IsoScheme { get; set; } = new IsoSchemeConfig();

        public IsoNorthArrowConfig NorthArrow { get; set; } = new IsoNorthArrowConfig();
    }

    public class IsoSchemeConfig
    {
        /// <summary>
        /// The value set on the north arrow block's direction parameter.
        /// </summary>
        [XmlAttribute] public string NorthArrowDirection { get; set; }
    }

    public class IsoNorthArrowConfig
    {
        [XmlAttribute] public string Symbol { get; set; }
        [XmlAttribute] public string SymbolParameter { get; set; }
    }

    public class IsoDataConfig
    {
        [XmlArrayItem(typeof(IsoGeneralDataListConfig), ElementName = "General")]
        [XmlArrayItem(typeof(IsoCompositeDataListConfig), ElementName = "Composite")]
        public Collection<IsoDataListConfig> AggregatedLists { get; set; } = new Collection<IsoDataListConfig>();
    }

    public partial class IsoGeometryConfig
    {
        [XmlAttribute]
        public double PipeGapLength { get; set; }

        [XmlAttribute]
        public bool GapLeaderLine { get; set; }

        [XmlAttribute]
        public bool GapDimensionExtensionLine { get; set; }

        [XmlAttribute]
        public IntersectionType IntersectionType { get; set; }

        [XmlAttribute]
        public double MaxDistortionRatio { get; set; } = 2.0;
    }

    public enum IntersectionType
    {
        Off,
        Gap,
        MaxDistortionRatio
    }

    public class IsoLayoutOptimizationConfig
    {
        public IsoAnnotationOptimizationConfig AnnotationOptimization { get; set; } = new IsoAnnotationOptimizationConfig();

        public IsoDimensionOptimizationConfig DimensionOptimization { get; set; } = new IsoDimensionOptimizationConfig();

        public IsoSplitOptimizationConfig SplitOptimization { get; set; } = new IsoSplitOptimizationConfig();
    }

    public class IsoAnnotationOptimizationConfig
    {
        [XmlAttribute] public bool Enabled { get; set; } = true;
        [XmlAttribute] public int LogDetails { get; set; }
        [XmlAttribute] public int Depth { get; set; } = 3;
        [XmlAttribute] public int DesiredSeverity { get; set; }
        [XmlAttribute] public double TargetPercentage { get; set; } = 0.5;
        [XmlAttribute] public int TimeLimit { get; set; } = 30;
    }

    public class IsoDimensionOptimizationConfig
    {
        [XmlAttribute] public bool Enabled { get; set; } = true;
        [XmlAttribute] public int DepthLimit { get; set; } = 3;
        [XmlAttribute] public int MaxNumOfFails { get; set; } = 10;
        [XmlAttribute] public int MaxNumOfInitialStates { get; set; } = 10;
        [XmlAttribute] public double TargetPercentage { get; set; } = 0.5;
        [XmlAttribute] public int TimeLimit { get; set; } = 30;
    }

    public class IsoSplitOptimizationConfig
    {
        [XmlAttribute] public int Depth { get; set; } = 3;
        [XmlAttribute] public int BranchLimit { get; set; } = 10;
        [XmlAttribute] public int MinComponents { get; set; } = 1;
        [XmlAttribute] public int MaxComponents { get; set; } = 200;
        [XmlAttribute] public bool PreserveLoops { get; set; }
        [XmlAttribute] public double SheetTargetFitness { get; set; }
        [XmlAttribute] public int TimeLimit { get; set; } = 30;
        [XmlAttribute] public bool UseSearchFramework { get; set; }
    }

    public class IsoTitleBlockConfig
    {
        /// <summary>
        /// The block of the title block in the drawing template.
        /// </summary>
        [XmlAttribute] public string Symbol { get; set; }

        [XmlArrayItem("Attribute")]
        public Collection<IsoTitleBlockAttribute> Attributes { get; set; } = new Collection<IsoTitleBlockAttribute>();
    }

    public class IsoTitleBlockAttribute
    {
        [XmlAttribute] public string Name { get; set; }

        /// <summary>
        /// The model property whose value is written to the title block attribute of the tag.
        /// </summary>
        [XmlAttribute] public string Key { get; set; }
        [XmlAttribute] public string Tag { get; set; }
    }

    /// <summary>
    /// The area of the sheet where nothing is drawn (title block, tables): origin, width, height.
    /// </summary>
    public partial class IsoTitleBlockArea
    {
        public double[] Origin { get; set; } = new double[2];
        [XmlAttribute] public double Width { get; set; }
        [XmlAttribute] public double Height { get; set; }
    }

    [XmlInclude(typeof(IsoFileNameFormatConfig))]
    public partial class IsoNameFormatConfig
    {
        [XmlAttribute] public string Format { get; set; }

        /// <summary>
        /// Model properties whose values make the start of the name.
        /// </summary>
        [XmlArrayItem("Property")] public Collection<IsoModelPropertyInName> PrefixModelProperties { get; set; } = new Collection<IsoModelPropertyInName>();

        public IsoSheetNumberConfig SheetNumber { get; set; } = new IsoSheetNumberConfig();
    }

    public class IsoFileNameFormatConfig : IsoNameFormatConfig
    {
    }

    public partial class IsoSheetNumberConfig
    {
        [XmlAttribute] public bool AutoIncludeSheetNumber { get; set; } = true;
    }

    public partial class IsoOutputConfig
    {
        /// <summary>
        /// Existing output files are overwritten; otherwise a numbered name is taken.
        /// </summary>
        [XmlAttribute]
        public bool Overwrite { get; set; } = true;

        /// <summary>
        /// A PCF is written for each drawing made by a split.
        /// </summary>
        [XmlAttribute]
        public bool EnablePCFPerDrawing { get; set; } = true;

        [XmlAttribute]
        public bool Flatten { get; set; }

        [XmlAttribute]
        public bool ForceUpcase { get; set; }

        [XmlAttribute]
        public bool AllInModelSpace { get; set; }
    }

    public class IsoSplitConfig
    {
        public IsoAutoSplitConfig Auto { get; set; } = new IsoAutoSplitConfig();

        public ModelSplitConfig Model { get; set; } = new ModelSplitConfig();

        public IsoSpoolConfig Spool { get; set; } = new IsoSpoolConfig();
    }

    public class ModelSplitConfig
    {
        [XmlAttribute] public bool Split { get; set; } = true;
        [XmlAttribute] public ModelSplitMethod ModelSplitMethod { get; set; }
    }

    public enum ModelSplitMethod
    {
        Auto,
        UserAIntrant
    }

    public partial class IsoSpoolConfig
    {
        public IsoSpoolNameFormatConfig SpoolNameFormat { get; set; } = new IsoSpoolNameFormatConfig();
    }

    public partial class IsoSpoolNameFormatConfig
    {
        public IsoSpoolNumberConfig SpoolNumber { get; set; } = new IsoSpoolNumberConfig();
    }

    public partial class IsoSpoolNumberConfig
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool UseModelPropertyAsSpoolNumber { get; set; }
    }

    public class IsoAutoSplitConfig
    {
        [XmlAttribute]
        public bool SpoolSplit { get; set; }

        [XmlAttribute]
        public bool DisableAutoSplit { get; set; }

        [XmlAttribute]
        public bool IdentifySpools { get; set; } = true;

        [XmlAttribute]
        public double CongestionLevel { get; set; } = 1.0;

        /// <summary>
        /// The filters of the components a model is best split at, most preferred first.
        /// </summary>
        [XmlArrayItem("Filter")]
        public System.Collections.ObjectModel.Collection<string> PreferredSplitPoints { get; set; } = new System.Collections.ObjectModel.Collection<string>();
    }

    public class IsoFileConfig
    {
        /// <summary>
        /// The log file, relative to the working directory.
        /// </summary>
        [XmlAttribute]
        public string LogFile { get; set; } = "IsoLog.txt";

        [XmlAttribute]
        public string PropertyNameMap { get; set; }

        /// <summary>
        /// The drawing template the iso drawings start from.
        /// </summary>
        [XmlAttribute]
        public string DrawingTemplate { get; set; }

        public IsoFileConfig Clone() => (IsoFileConfig)MemberwiseClone();
    }

    public class IsoSystemConfig
    {
        [XmlAttribute]
        public int MinComponents { get; set; } = 1;

        [XmlAttribute]
        public double NoSplitRatio { get; set; }

        /// <summary>
        /// Points taken along a curve's outline when it is hatched.
        /// </summary>
        [XmlAttribute]
        public int SamplePointsNumberForCurveHatch { get; set; } = 16;
    }

    /// <summary>
    /// Settings a job sets over those of the configuration file; a group left null keeps the file's.
    /// </summary>
    public partial class IsoConfigOverrides
    {
        public IsoFileConfig Files { get; set; }

        [XmlAttribute]
        public bool GenerateInCloud { get; set; }

        public IsoConfigOverrides Clone()
        {
            var clone = (IsoConfigOverrides)MemberwiseClone();
            clone.Files = Files?.Clone();
            return clone;
        }

        /// <summary>
        /// Sets the overridden values on the settings.
        /// </summary>
        public void Apply(IsoConfigDefinition settings)
        {
            if (Files != null)
            {
                if (Files.LogFile != null)
                    settings.Files.LogFile = Files.LogFile;
                if (Files.PropertyNameMap != null)
                    settings.Files.PropertyNameMap = Files.PropertyNameMap;
            }
        }
    }
}
