using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>One column of an XDb reference: a column of the referencing table (or a virtual one) and the outside column it shows.</summary>
    [XmlType("ColumnMap")]
    public class PnPXDbColumnMapEntry
    {
        public PnPXDbColumnMapEntry()
        {
        }

        public PnPXDbColumnMapEntry(string localColumn, string externalColumn)
        {
            LocalColumn = localColumn;
            ExternalColumn = externalColumn;
        }

        [XmlAttribute]
        public string LocalColumn { get; set; }

        [XmlAttribute]
        public string ExternalColumn { get; set; }
    }
}
