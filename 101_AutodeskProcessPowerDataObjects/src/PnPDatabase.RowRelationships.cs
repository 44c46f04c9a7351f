using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPDatabase
    {
        /// <summary>
        /// The relationships (of every type) that hold the row in one of their roles.
        /// </summary>
        public PnPRelationship[] SelectRowRelationships(int rowId)
        {
            List<PnPRelationship> result = new List<PnPRelationship>();
            foreach (PnPRelationshipType type in RelationshipTypes)
                result.AddRange(type.SelectHasRowId(rowId));
            return result.ToArray();
        }
    }

    public partial class PnPColumn
    {
        /// <summary>Whether the column's values are counted by the database (column attribute isCounter).</summary>
        public bool IsCounter
        {
            get { return m_table != null && string.Compare(m_table.GetColumnAttribute(m_name, "isCounter"), "true", System.StringComparison.OrdinalIgnoreCase) == 0; }
        }
    }
}

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPDatabase
    {
        /// <summary>The database where the link points: opened when it exists, else made anew.</summary>
        public static PnPDatabase OpenOrCreate(PnPDatabaseLink link)
        {
            return DbEngine.PnPDbEngine.Create(link).Exists() ? Open(link) : Create(link);
        }
    }
}

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPDatabaseLink
    {
        /// <summary>Writes the link to the file; an existing file is replaced only with bOverwrite.</summary>
        public void ToXmlFile(string fileName, bool bOverwrite)
        {
            if (bOverwrite || !System.IO.File.Exists(fileName))
                ToXmlFile(fileName);
        }
    }
}
