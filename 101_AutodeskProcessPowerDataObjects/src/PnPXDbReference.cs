using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A reference from a table of this database to an outside database (XDb). An extension reference can be
    /// attached to its referencing table at run time (PnPTable.AddRuntimeExtension).
    /// </summary>
    [XmlType("XDbReference")]
    public class PnPXDbReference
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool IsExtension { get; set; }

        /// <summary>The side of this database: the table holding the reference.</summary>
        public PnPXDbReferenceTable Referencing { get; set; } = new PnPXDbReferenceTable();
    }
}
