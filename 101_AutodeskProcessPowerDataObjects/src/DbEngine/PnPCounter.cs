namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    /// <summary>
    /// An id counter of a database: NextValue takes the next id, the one the next new row or
    /// relationship would get.
    /// </summary>
    public class PnPCounter
    {
        private PnPDatabase m_database;

        internal PnPCounter(PnPDatabase database, string tableName, string columnName)
        {
            m_database = database;
            TableName = tableName;
            ColumnName = columnName;
        }

        public string TableName { get; private set; }

        public string ColumnName { get; private set; }

        /// <summary>
        /// Takes the next id: the database's stored counter moves past it, so no other opener of
        /// the database takes it too.
        /// </summary>
        public long NextValue
        {
            get
            {
                int id = m_database.ReserveRowIds(1);
                m_database.LastRowId = id;
                return id;
            }
        }

        /// <summary>
        /// Reserves count ids for inserts to come: the stored counter moves past them on the
        /// engine's connection (in its open transaction), and the next new rows take them in order.
        /// Ids this database had reserved and not given out are left unused.
        /// </summary>
        public void Allocate(int count)
        {
            m_database.ReserveRowIds(count);
        }
    }
}
