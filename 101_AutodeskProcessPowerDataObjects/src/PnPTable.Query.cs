using System.Collections;

namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPTable
    {
        /// <summary>Whether this is the root table every other derives from (PnPBase).</summary>
        public bool IsPrincipalBase
        {
            get { return m_baseTable == null; }
        }

        /// <summary>Whether the table holds rows of its own.</summary>
        public bool HasRows
        {
            get { return m_rows.Count > 0; }
        }

        /// <summary>The table's own rows as a list.</summary>
        public IList GetList()
        {
            return Select(null, null, false);
        }

        /// <summary>The names of the attributes set on the column in this table itself (not inherited).</summary>
        public string[] GetColumnAttributeNamesLocal(string columnName)
        {
            Dictionary<string, string> attributes;
            return m_columnAttributes.TryGetValue(columnName, out attributes) ? attributes.Keys.ToArray() : new string[0];
        }
    }
}
