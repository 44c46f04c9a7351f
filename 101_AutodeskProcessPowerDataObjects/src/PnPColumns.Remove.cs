namespace Autodesk.ProcessPower.DataObjects
{
    public partial class PnPColumns
    {
        /// <summary>
        /// Takes the column out of the table, with its values in the table and its derived tables.
        /// </summary>
        public void Remove(string name)
        {
            PnPColumn column = this[name];
            if (column == null)
                return;
            m_columns.Remove(column);
            if (m_owner != null)
                RemoveDataColumn(m_owner, column.Name);
        }

        private static void RemoveDataColumn(PnPTable table, string name)
        {
            if (table.DataTable != null && table.DataTable.Columns.Contains(name))
                table.DataTable.Columns.Remove(name);
            if (table.Database == null)
                return;
            foreach (string derived in table.DerivedTables)
                RemoveDataColumn(table.Database.Tables[derived], name);
        }
    }
}
