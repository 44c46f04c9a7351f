using System.Collections;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// The tables of a database by name (names compare without case); a missing name reads as
    /// null. A derived table is added after its base table.
    /// </summary>
    public partial class PnPTables : IEnumerable<PnPTable>
    {
        private List<PnPTable> m_tables = new List<PnPTable>();
        private PnPDatabase m_database;

        internal PnPTables(PnPDatabase database)
        {
            m_database = database;
        }

        public int Count
        {
            get { return m_tables.Count; }
        }

        public PnPTable this[int index]
        {
            get { return m_tables[index]; }
        }

        public PnPTable this[string name]
        {
            get { return m_tables.FirstOrDefault(t => PnPDatabase.CompareIdentifiers(t.Name, name) == 0); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public void Add(PnPTable table)
        {
            if (Contains(table.Name))
                throw new PnPException(PnPCompletionStatus.TableExists, "Table " + table.Name + " already exists.");
            table.Attach(m_database);
            m_tables.Add(table);
        }

        /// <summary>
        /// Takes a table out of the database, deleting its rows; a table others derive from stays.
        /// </summary>
        public void Remove(PnPTable table)
        {
            if (table.HasDerivedTables)
                throw new PnPException(PnPCompletionStatus.PnPES_FAIL, "Table " + table.Name + " has derived tables.");
            foreach (PnPRow row in table.Rows.ToList())
                row.Delete();
            m_database.RemovedTables.Add(table);
            table.Detach();
            m_tables.Remove(table);
        }

        public IEnumerator<PnPTable> GetEnumerator()
        {
            return m_tables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
