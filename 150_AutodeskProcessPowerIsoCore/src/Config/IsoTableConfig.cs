/*
 * Defines the XML-serialized settings for a drawing's tables and the data lists behind them.
 * IsoTableConfig is the root: it holds the table types, schemes, layouts, combinations and data
 * links, and its entries point at each other only through name strings such as SchemeName,
 * TableLayoutName, CombinationName, TemplateName and DataListName. XmlSerializer writes members
 * marked XmlAttribute as attributes and names each collection's child elements after its
 * XmlArrayItem. Property initializers act as defaults, because the serializer builds each object
 * with its constructor and then sets only the members present in the XML.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Config
{
    using Autodesk.ProcessPower.Iso.Data;

    /// <summary>
    /// The tables of a drawing (bill of materials, cut list, weld list, ...): which table types are
    /// on, the scheme each uses (position, direction, templates of columns), the table styles'
    /// layouts and how tables combine into one block.
    /// </summary>
    public class IsoTableConfig
    {
        /// <summary>
        /// Stays true when the attribute is absent, because the initializer runs before
        /// deserialization sets anything.
        /// </summary>
        [XmlAttribute] public bool AllowOverflow { get; set; } = true;

        /// <summary>
        /// The wrapper element takes the property name, TableTypes, and each entry is written as a
        /// TableType element inside it.
        /// </summary>
        [XmlArrayItem("TableType")]
        public Collection<IsoTableType> TableTypes { get; set; } = new Collection<IsoTableType>();

        [XmlArrayItem("TableScheme")]
        public Collection<TableScheme> TableSchemes { get; set; } = new Collection<TableScheme>();

        [XmlArrayItem("TableLayout")]
        public Collection<IsoTableLayout> TableLayouts { get; set; } = new Collection<IsoTableLayout>();

        [XmlArrayItem("Combination")]
        public Collection<IsoTableCombination> Combinations { get; set; } = new Collection<IsoTableCombination>();

        [XmlArrayItem("DataLink")]
        public Collection<IsoTableDataLink> DataLinks { get; set; } = new Collection<IsoTableDataLink>();

        /// <summary>
        /// Unlike the collections, this has no initializer, so it stays null when the element is
        /// missing.
        /// </summary>
        public IsoAutoLabelingConfig OverflowSheetLabelConfig { get; set; }

        /// <summary>
        /// A copy whose lists can change without changing this configuration's.
        /// </summary>
        public IsoTableConfig Clone()
        {
            // MemberwiseClone copies references, so OverflowSheetLabelConfig is still the same
            // object as the original's. The lines below replace every list.
            var clone = (IsoTableConfig)MemberwiseClone();
            // IsoTableType.Clone returns object, so each copy is cast back before it goes into the
            // new list.
            clone.TableTypes = new Collection<IsoTableType>(TableTypes.Select(t => (IsoTableType)t.Clone()).ToList());
            // Each scheme is copied with TableScheme.Clone, which renews only its point arrays. A
            // scheme's templates, column mappings and nested settings stay shared with the
            // original.
            clone.TableSchemes = new Collection<TableScheme>(TableSchemes.Select(s => s.Clone()).ToList());
            // Only the list is new here and in the next two lines. Its layout, combination and
            // data link objects are the original's, so editing one through the clone changes the
            // original too.
            clone.TableLayouts = new Collection<IsoTableLayout>(TableLayouts.ToList());
            clone.Combinations = new Collection<IsoTableCombination>(Combinations.ToList());
            clone.DataLinks = new Collection<IsoTableDataLink>(DataLinks.ToList());
            return clone;
        }
    }

    public class IsoTableType
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool Enabled { get; set; } = true;
        /// <summary>
        /// Unsigned, so a negative order can't be stored.
        /// </summary>
        [XmlAttribute] public uint Order { get; set; }
        [XmlAttribute] public string SchemeName { get; set; }
        [XmlAttribute] public string Title { get; set; }
        [XmlAttribute] public TableSectionType TableSectionType { get; set; }

        /// <summary>
        /// A shallow copy; every property here holds a string or a value, so changing a property on
        /// the copy leaves the original unchanged.
        /// </summary>
        public object Clone() => MemberwiseClone();
    }

    /// <summary>
    /// Where and how the tables of a type are drawn, and the templates of their columns.
    /// </summary>
    public class TableScheme
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public TableType TableType { get; set; }
        [XmlAttribute] public string TemplateName { get; set; }
        [XmlAttribute] public string TableLayoutName { get; set; }
        [XmlAttribute] public string CombinationName { get; set; }
        [XmlAttribute] public TableDirection TableDirection { get; set; }
        [XmlAttribute] public double Spacing { get; set; }
        [XmlAttribute] public double InternalSpacing { get; set; }
        [XmlAttribute] public double MaxHeight { get; set; }
        [XmlAttribute] public bool HeaderVisible { get; set; } = true;
        [XmlAttribute] public bool TitleVisible { get; set; } = true;

        /// <summary>
        /// Position of the scheme's first table, x and y.
        /// </summary>
        public double[] StartPoint { get; set; } = new double[2];

        /// <summary>
        /// Position of the table as last placed, x and y; null until placed.
        /// </summary>
        public double[] TableStartPoint { get; set; }

        /// <summary>
        /// These three start as fresh instances and keep them when their elements are absent. Clone
        /// shares them between the copy and the original.
        /// </summary>
        public IsoTableAutoWidth AutoWidth { get; set; } = new IsoTableAutoWidth();
        public IsoTableGrouping Grouping { get; set; } = new IsoTableGrouping();
        public IsoTableExport ExportToFile { get; set; } = new IsoTableExport();

        [XmlArrayItem("Template")]
        public Collection<IsoTableTemplate> Templates { get; set; } = new Collection<IsoTableTemplate>();

        [XmlArrayItem("Column")]
        public Collection<IsoColumnMapping> ColumnMappings { get; set; } = new Collection<IsoColumnMapping>();

        public TableScheme Clone()
        {
            var clone = (TableScheme)MemberwiseClone();
            // Copying the arrays lets the copy's points change in place without moving the
            // original's. The null-conditional operator keeps a null TableStartPoint null instead
            // of throwing.
            clone.StartPoint = (double[])StartPoint?.Clone();
            clone.TableStartPoint = (double[])TableStartPoint?.Clone();
            return clone;
        }
    }

    public class IsoTableAutoWidth
    {
        [XmlAttribute] public bool Use { get; set; }
    }

    public class IsoTableGrouping
    {
        [XmlAttribute] public int BlankRowsBeforeFirstGroup { get; set; }
        [XmlAttribute] public int BlankRowsBetweenGroups { get; set; }
        /// <summary>
        /// Defaults to RowType.Data rather than the enum's zero value.
        /// </summary>
        [XmlAttribute] public RowType RowType { get; set; } = RowType.Data;
    }

    public class IsoTableExport
    {
        [XmlAttribute] public bool Export { get; set; }
        [XmlAttribute] public bool ForceExportOnEmptyData { get; set; }
        [XmlAttribute] public ExportFileType ExportFileType { get; set; }
        public IsoTableExportNaming ExportFileNaming { get; set; } = new IsoTableExportNaming();
    }

    public class IsoTableExportNaming
    {
        [XmlAttribute] public string Prefix { get; set; }
        [XmlAttribute] public string Suffix { get; set; }
    }

    public enum ExportFileType
    {
        /// <summary>
        /// As the first member, None is 0, so an IsoTableExport without an ExportFileType attribute
        /// gets None.
        /// </summary>
        None,
        Csv,
        Xml
    }

    /// <summary>
    /// A table template: its layout option and its column schemes, one of them the default.
    /// </summary>
    public class IsoTableTemplate
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public LayoutOption LayoutOption { get; set; }

        [XmlArrayItem("ColumnScheme")]
        public Collection<IsoColumnScheme> ColumnSchemes { get; set; } = new Collection<IsoColumnScheme>();
    }

    public class IsoColumnScheme
    {
        /// <summary>
        /// Nothing here makes exactly one scheme the default; several or none can have the flag.
        /// </summary>
        [XmlAttribute] public bool Default { get; set; }

        [XmlArrayItem("Column")]
        public Collection<IsoTableColumn> Columns { get; set; } = new Collection<IsoTableColumn>();

        [XmlArrayItem("Group")]
        public Collection<IsoColumnGroup> Groups { get; set; }
    }

    public class IsoColumnGroup
    {
        [XmlAttribute] public string Name { get; set; }
    }

    public partial class IsoTableColumn
    {
        [XmlAttribute] public string Label { get; set; }
        [XmlAttribute] public string HeaderName { get; set; }
        [XmlAttribute] public string HeaderDisplayName { get; set; }
        [XmlAttribute] public string StyleName { get; set; }
        /// <summary>
        /// Defaults to 1.0 when the attribute is absent.
        /// </summary>
        [XmlAttribute] public double RelativeWidth { get; set; } = 1.0;
        [XmlAttribute] public string Alignment { get; set; }
        [XmlAttribute] public bool Title { get; set; }
    }

    public class IsoTableLayout
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string StyleName { get; set; }

        [XmlArrayItem("RowStyle")]
        public Collection<IsoTableRowStyle> RowStyles { get; set; } = new Collection<IsoTableRowStyle>();
    }

    public class IsoTableRowStyle
    {
        [XmlAttribute] public RowType RowType { get; set; }
        [XmlAttribute] public string StyleName { get; set; }
    }

    public class IsoTableCombination
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public double CombinedHeight { get; set; }
    }

    public class IsoTableDataLink
    {
        [XmlAttribute] public string TableName { get; set; }
        [XmlAttribute] public string DataListName { get; set; }
    }

    /// <summary>
    /// How overflow sheets are numbered: prefix, digits from a start number, separator, suffix.
    /// </summary>
    public class IsoAutoLabelingConfig
    {
        [XmlAttribute] public string Prefix { get; set; } = string.Empty;
        [XmlAttribute] public string Suffix { get; set; } = string.Empty;
        /// <summary>
        /// The defaults apply only to attributes missing from the XML. An explicit empty Separator
        /// stays empty.
        /// </summary>
        [XmlAttribute] public string Separator { get; set; } = "-";
        [XmlAttribute] public int NumberOfDigits { get; set; } = 1;
        [XmlAttribute] public int StartFrom { get; set; } = 1;
        [XmlAttribute] public AutoLabelOption AutoLabelOption { get; set; }
    }

    public enum AutoLabelOption
    {
        Numeric,
        Alphabetic,
        /// <summary>
        /// Digit and Alphabet are second names for the same values, 0 and 1. Because an unassigned
        /// member follows the one before it, AlphaNumeric takes Alphabet + 1 = 2, not 4.
        /// </summary>
        Digit = Numeric,
        Alphabet = Alphabetic,
        AlphaNumeric
    }

    /// <summary>
    /// The data lists behind the tables: general lists with their labels and row filter, and
    /// composite lists made of several general ones.
    /// </summary>
    [XmlInclude(typeof(IsoGeneralDataListConfig))]
    [XmlInclude(typeof(IsoCompositeDataListConfig))]
    public partial class IsoDataListConfig
    {
        [XmlAttribute] public string Name { get; set; }
        /// <summary>
        /// A new index object is present even when the XML has no Index element.
        /// </summary>
        public IsoDataListIndex Index { get; set; } = new IsoDataListIndex();
    }

    public partial class IsoDataListIndex
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public bool ContinuousIndexing { get; set; }
    }

    public partial class IsoGeneralDataListConfig : IsoDataListConfig
    {
        [XmlAttribute] public string DispName { get; set; }

        /// <summary>
        /// Each label is written as a Label element inside Labels.
        /// </summary>
        [XmlArrayItem("Label")]
        public Collection<IsoLabel> Labels { get; set; } = new Collection<IsoLabel>();
    }

    public class IsoCompositeDataListConfig : IsoDataListConfig
    {
        /// <summary>
        /// Each group is a full general data list with its own name, labels and index, read from a
        /// Group element.
        /// </summary>
        [XmlArrayItem("Group")]
        public Collection<IsoGeneralDataListConfig> Groups { get; set; } = new Collection<IsoGeneralDataListConfig>();
    }

    public class IsoLabel
    {
        [XmlAttribute] public string Name { get; set; }
    }
}
