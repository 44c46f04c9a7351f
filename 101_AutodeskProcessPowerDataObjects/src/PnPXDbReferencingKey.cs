using System.Collections.Specialized;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>The side of this database in an XDb reference: the table holding it and its foreign key columns.</summary>
    public class PnPXDbReferencingKey
    {
        public PnPXDbReferencingKey()
        {
        }

        public PnPXDbReferencingKey(string tableName, StringCollection foreignKey)
        {
            TableName = tableName;
            ForeignKey = foreignKey ?? new StringCollection();
        }

        [XmlAttribute]
        public string TableName { get; set; }

        [XmlArrayItem("Column")]
        public StringCollection ForeignKey { get; set; } = new StringCollection();
    }
}
