using System.Collections.Specialized;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A named index over columns of one table, created with PnPDatabase.CreateIndex.
    /// </summary>
    public class PnPTableIndex
    {
        public PnPTableIndex(string name, string tableName, StringCollection columns)
        {
            Name = name;
            TableName = tableName;
            Columns = columns;
        }

        public string Name { get; private set; }

        public string TableName { get; private set; }

        public StringCollection Columns { get; private set; }
    }
}
