/*
 * Holds columns in insertion order and looks them up by name without case. With an owner table the
 * collection is writable: Add checks the owner's AllColumns, links the column to the table and
 * then notifies it. An ownerless collection is a snapshot that is filled only through AddSnapshot
 * and rejects Add.
 */
using System.Collections;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// Columns by name (names compare without case). A table's own Columns hand each added column
    /// to the table; AllColumns is a read-only snapshot of the inherited and own columns.
    /// </summary>
    public partial class PnPColumns : IEnumerable<PnPColumn>
    {
        private List<PnPColumn> m_columns = new List<PnPColumn>();
        /// <summary>
        /// Null marks a read-only snapshot.
        /// </summary>
        private PnPTable m_owner;

        internal PnPColumns(PnPTable owner)
        {
            m_owner = owner;
        }

        public int Count
        {
            get { return m_columns.Count; }
        }

        public PnPColumn this[int index]
        {
            get { return m_columns[index]; }
        }

        public PnPColumn this[string name]
        {
            // Returns null when no column matches, which Contains relies on.
            get { return m_columns.FirstOrDefault(c => PnPDatabase.CompareIdentifiers(c.Name, name) == 0); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public void Add(PnPColumn column)
        {
            if (m_owner == null)
                throw new InvalidOperationException("AllColumns is read-only: add columns to the table's Columns.");
            // Checking against AllColumns also rejects a name an inherited column already uses.
            if (m_owner.AllColumns.Contains(column.Name))
                throw new PnPException(PnPCompletionStatus.ERR_DUP_NAME, "Column " + column.Name + " already exists in " + m_owner.Name);
            column.Table = m_owner;
            m_columns.Add(column);
            // Notified only after the column is in the list and points at its table.
            m_owner.OnColumnAdded(column);
        }

        /// <summary>
        /// Skips the owner check and the duplicate check; it is used to fill a snapshot.
        /// </summary>
        internal void AddSnapshot(PnPColumn column)
        {
            m_columns.Add(column);
        }

        public IEnumerator<PnPColumn> GetEnumerator()
        {
            return m_columns.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
