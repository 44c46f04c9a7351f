using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Config
{
    // What the project setup's title block table and ortho table pages (074) write into a data list and a spool name.

    /// <summary>A column of a data list: the property it shows.</summary>
    public class IsoDataColumn
    {
        [XmlAttribute] public string Name { get; set; }
    }

    /// <summary>A data list's row order as written in the setup ("Type ASC,ConnectionSize ASC"); kept as the list's sort.</summary>
    public class IsoDataSort
    {
        public IsoDataSort(string sortBy)
        {
            SortBy = sortBy;
        }

        public string SortBy { get; }

        public static implicit operator IsoSortConfig(IsoDataSort sort) => sort == null ? null : new IsoSortConfig { SortBy = sort.SortBy };
    }

    public partial class IsoGeneralDataListConfig
    {
        [XmlArrayItem("Column")]
        public Collection<IsoDataColumn> Columns { get; set; } = new Collection<IsoDataColumn>();

        /// <summary>Whether Columns / Labels / Sort are written (they are unless a caller says otherwise).</summary>
        [XmlIgnore] public bool ColumnsSpecified { get; set; } = true;
        [XmlIgnore] public bool LabelsSpecified { get; set; } = true;
        [XmlIgnore] public bool SortSpecified { get; set; } = true;

        /// <summary>Whether the list's values are shown in the alternate units style.</summary>
        [XmlAttribute] public bool UseAlternateUnitsStyle { get; set; }
    }

    public partial class IsoSpoolNameFormatConfig
    {
        /// <summary>Text before and after the spool number.</summary>
        [XmlAttribute] public string Prefix { get; set; }
        [XmlAttribute] public string Suffix { get; set; }
    }
}
