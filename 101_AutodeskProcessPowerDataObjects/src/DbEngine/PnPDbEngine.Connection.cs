using System.Data;

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    public abstract partial class PnPDbEngine
    {
        /// <summary>
        /// The database this engine keeps, set when the database is opened or created.
        /// </summary>
        internal PnPDatabase Database { get; set; }

        /// <summary>
        /// The open connection of an engine that works against a server, for callers that run
        /// their own SQL there; null for an engine without one.
        /// </summary>
        public virtual IDbConnection Connection
        {
            get { return null; }
        }

        /// <summary>
        /// The transaction the engine's connection works in; null when none is open.
        /// </summary>
        public virtual IDbTransaction Transaction
        {
            get { return null; }
        }

        /// <summary>
        /// The counter that hands out the values of an id column. Row and relationship ids
        /// ("PnPBase" and "RelationshipSystem" PnPID) come from the database's one id counter.
        /// </summary>
        public PnPCounter GetCounter(string tableName, string columnName)
        {
            return new PnPCounter(Database, tableName, columnName);
        }
    }
}
