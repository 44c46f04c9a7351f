using System.Data;
using Autodesk.ProcessPower.DataObjects.DbEngine;

namespace Autodesk.ProcessPower.DataObjects
{
    // Members the cloud document service (044) calls.
    public partial class PnPDatabase
    {
        /// <summary>
        /// CreateCopy with the copy's content chosen: bSchemaOnly makes the copy hold the tables and relationship
        /// types without their rows (the other flags ask for more of the source's content and are not called with true).
        /// </summary>
        public static PnPDatabase CreateCopy(PnPDatabaseLink link, PnPDatabase source, bool bSchemaOnly, bool bTombstones, bool bRelationships, bool bLinks)
        {
            if (!bSchemaOnly)
                return CreateCopy(link, source);
            PnPDbEngine engine = PnPDbEngine.Create(link);
            if (engine.Exists())
                throw new PnPException(PnPCompletionStatus.PNPC_E_DB_ALREADY_EXISTS, "Database " + NameOf(engine) + " already exists.");
            engine.CreateDatabase();
            try
            {
                PnPDatabaseSql.CopySchema(engine, source);
            }
            finally
            {
                engine.Disconnect();
            }
            return Open(link);
        }
    }

    public partial class PnPTable
    {
        /// <summary>The ids of the table's rows held in memory (every row not deleted).</summary>
        public PnPRowIdArray SelectCachedIds()
        {
            PnPRowIdArray ids = new PnPRowIdArray();
            foreach (DataRow row in DataTable.Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                    ids.AddLast((int)row[PnPDatabase.PnPID]);
            }
            return ids;
        }
    }

    internal static partial class PnPDatabaseSql
    {
        /// <summary>Writes source's schema alone into the empty database of engine.</summary>
        internal static void CopySchema(PnPDbEngine engine, PnPDatabase source)
        {
            engine.RunInTransaction(delegate
            {
                WriteSchema(engine, source);
                AdvanceLastRowId(engine, source.LastRowId, 0);
            });
        }
    }
}
