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

        public long NextValue
        {
            get { return m_database.NextRowId(); }
        }

        /// <summary>
        /// Reserves count ids for inserts to come. The database is held in memory by this process
        /// alone, so no other writer can take the ids after the last one, and new rows take them
        /// in order: nothing has to be set aside.
        /// </summary>
        public void Allocate(int count)
        {
        }
    }
}
