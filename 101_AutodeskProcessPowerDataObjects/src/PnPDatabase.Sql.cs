using System.Data;
using System.Data.Common;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// What callers that write the engine's tables themselves ask of the database: a table's SQL
    /// rows and layout, and the tombstones of deleted rows.
    /// </summary>
    public partial class PnPDatabase
    {
        private const string TrackTombstonesAttribute = "TrackTombstones";

        /// <summary>
        /// The SQL table of that name as stored now: for a table of the database its level
        /// (PnPID and the columns the table declares), for a relationship type its columns, else
        /// the columns the engine's table has; with its rows, keyed by PnPID where it has one.
        /// </summary>
        public DataTable GetDataTable(string name)
        {
            PnPTable table = m_tables.FirstOrDefault(t => CompareIdentifiers(PnPDatabaseSql.SqlName(t), name) == 0);
            PnPRelationshipType relationshipType = m_relationshipTypes[name];
            DataTable result = table != null ? PnPDatabaseSql.LevelTable(table) : relationshipType != null ? relationshipType.DataTable.Clone() : new DataTable(name);
            if (!m_engine.TableExists(name))
                return result;
            using (DbDataReader reader = m_engine.ExecuteReader("SELECT * FROM " + m_engine.MakeQualifiedTableName(name)))
            {
                if (result.Columns.Count == 0)
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        result.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                }
                while (reader.Read())
                {
                    DataRow dataRow = result.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        DataColumn column = result.Columns[reader.GetName(i)];
                        if (column != null)
                            dataRow[column] = PnPDatabaseSql.FromDb(reader.GetValue(i), column.DataType);
                    }
                    result.Rows.Add(dataRow);
                }
            }
            if (result.PrimaryKey.Length == 0 && result.Columns.Contains(PnPID))
                result.PrimaryKey = new[] { result.Columns[PnPID] };
            else if (CompareIdentifiers(name, PnPInformationSchema.TABLES) == 0)
                result.PrimaryKey = new[] { result.Columns[PnPInformationSchema.TABLES_TABLE.TABLENAME] };
            result.AcceptChanges();
            return result;
        }

        /// <summary>
        /// Deleted rows of the table (and of the tables derived from it) leave their GUID in
        /// PnPTombstone from the next accept on.
        /// </summary>
        public void AddTableTombstoneTracking(string tableName)
        {
            PnPTable table = m_tables[tableName];
            if (table == null)
                throw new PnPException(PnPCompletionStatus.TableNotFound, "Table " + tableName + " not found.");
            table.SetTableAttribute(TrackTombstonesAttribute, "true", typeof(bool).FullName);
        }

        public bool TrackingTableTombstone(string tableName)
        {
            PnPTable table = m_tables[tableName];
            return table != null && string.Compare(table.GetTableAttributeValue(TrackTombstonesAttribute), "true", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Whether a row with that GUID was deleted from a table that tracks tombstones.
        /// </summary>
        public bool TombstoneExists(Guid rowGuid)
        {
            if (!m_engine.TableExists(PnPInformationSchema.TOMBSTONE))
                return false;
            return Convert.ToInt64(m_engine.ExecuteScalar("SELECT COUNT(*) FROM " + m_engine.MakeQualifiedTableName(PnPInformationSchema.TOMBSTONE)
                + " WHERE " + m_engine.QuoteIdentifier(PnPTable.GuidColumn) + " = @p0", rowGuid)) > 0;
        }
    }
}
