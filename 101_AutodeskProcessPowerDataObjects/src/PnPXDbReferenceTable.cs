using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>One side of an XDb reference: the table it is on.</summary>
    public class PnPXDbReferenceTable
    {
        [XmlAttribute]
        public string TableName { get; set; }
    }
}
