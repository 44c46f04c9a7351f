namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPTable
    {
        /// <summary>Removes a table attribute set on this table; false when it has none of that name.</summary>
        public bool RemoveTableAttribute(string name)
        {
            return m_tableAttributes.Remove(name);
        }

        /// <summary>Removes a column attribute set on this table; false when it has none of that name.</summary>
        public bool RemoveColumnAttribute(string columnName, string name)
        {
            Dictionary<string, string> attributes;
            return m_columnAttributes.TryGetValue(columnName, out attributes) && attributes.Remove(name);
        }
    }
}
