using System.Collections.Specialized;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The outside side of an XDb reference: the data source, its table and the primary key columns.</summary>
    public class PnPXDbReferencedKey
    {
        public PnPXDbReferencedKey()
        {
        }

        public PnPXDbReferencedKey(string datasourceName, string tableName, StringCollection primaryKey)
        {
            DatasourceName = datasourceName;
            TableName = tableName;
            PrimaryKey = primaryKey ?? new StringCollection();
        }

        [XmlAttribute]
        public string DatasourceName { get; set; }

        [XmlAttribute]
        public string TableName { get; set; }

        [XmlArrayItem("Column")]
        public StringCollection PrimaryKey { get; set; } = new StringCollection();
    }
}
