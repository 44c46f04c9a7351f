using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.Iso.Config
{
    /// <summary>The members the ortho drawings' BOM (022) reads from an iso configuration.</summary>
    public partial class IsoConfigDefinition
    {
        /// <summary>The configuration's name; a table layout of that name lays out its tables.</summary>
        [XmlAttribute] public string Name { get; set; }
    }

    public partial class IsoDataListConfig
    {
        /// <summary>The general lists this list is made of: a composite list's groups, else the list itself.</summary>
        [XmlIgnore]
        public IEnumerable<IsoGeneralDataListConfig> Tables
        {
            get
            {
                if (this is IsoCompositeDataListConfig composite)
                    return composite.Groups.ToList();
                return this is IsoGeneralDataListConfig general ? new[] { general } : new IsoGeneralDataListConfig[0];
            }
        }
    }

    public partial class IsoGeneralDataListConfig
    {
        /// <summary>The property the list's rows are grouped by (empty: none).</summary>
        [XmlAttribute] public string GroupBy { get; set; }
    }
}
