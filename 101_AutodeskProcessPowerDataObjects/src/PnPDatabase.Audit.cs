using System.Data;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// What the project manager asks of its cache database: backup, audit, indexes, schema and
    /// row release.
    /// </summary>
    public partial class PnPDatabase
    {
        private readonly Dictionary<string, PnPTableIndex> m_indexes = new Dictionary<string, PnPTableIndex>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The indexes created on the database, by name.</summary>
        public IEnumerable<PnPTableIndex> Indexes
        {
            get { return m_indexes.Values; }
        }

        /// <summary>
        /// Keeps a copy of the accepted content (the database's file) beside it, its name with
        /// ".bak", when the database sits in a file.
        /// </summary>
        public void BackupDatabase()
        {
            object source = m_engine.Link.Contains(PnPDatabaseLink.DataSourceParam) ? m_engine.Link.GetParameter(PnPDatabaseLink.DataSourceParam) : null;
            if (source is string fileName && !string.IsNullOrEmpty(fileName))
                File.Copy(fileName, fileName + ".bak", true);
        }

        /// <summary>
        /// Checks the rows: a row with no GUID gets one (when fix is set). Each finding is added to
        /// the report as a custom message.
        /// </summary>
        public void Audit(bool fix, ref List<KeyValuePair<PnPCompletionStatus, object>> report)
        {
            if (report == null)
                report = new List<KeyValuePair<PnPCompletionStatus, object>>();
            PnPRowIdArray fixedRows = new PnPRowIdArray();
            foreach (PnPRow row in m_rows.Values.Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached).ToList())
            {
                if (!row.DataRow.IsNull(PnPTable.GuidColumn))
                    continue;
                report.Add(new KeyValuePair<PnPCompletionStatus, object>(PnPCompletionStatus.eCustomMessage,
                    string.Format("Row {0} of {1} has no GUID.", row.RowId, row.Table.Name)));
                if (fix)
                {
                    row.DataRow[PnPTable.GuidColumn] = Guid.NewGuid();
                    fixedRows.AddLast(row.RowId);
                }
            }
            if (fixedRows.Count > 0)
                AcceptChanges(fixedRows);
        }

        /// <summary>
        /// Accepts the pending edits of the given rows; with releaseRows the rows are released
        /// afterwards too.
        /// </summary>
        public void AcceptChanges(PnPRowIdArray rowIds, bool releaseRows)
        {
            AcceptChanges(rowIds);
            if (releaseRows)
                ReleaseRows(rowIds);
        }

        /// <summary>
        /// Lets go of rows a caller held in memory. The rows live in the database's own tables
        /// here, so only deleted ones are forgotten.
        /// </summary>
        public void ReleaseRows(PnPRowIdArray rowIds)
        {
            ForgetRemovedRows();
        }

        /// <summary>Writes the tables and columns added since the database was opened.</summary>
        public void AcceptSchemaChanges()
        {
            CheckOpenForAccept();
            Save(new List<DataRow>());
        }

        /// <summary>Adds an index over columns of a table of the database.</summary>
        public void CreateIndex(PnPTableIndex index)
        {
            if (!m_tables.Contains(index.TableName))
                throw new PnPException(PnPCompletionStatus.TableNotFound, "Table " + index.TableName + " not found.");
            foreach (string column in index.Columns)
            {
                if (!m_tables[index.TableName].AllColumns.Contains(column))
                    throw new PnPException(PnPCompletionStatus.ColumnNotFound, "Column " + column + " not found.");
            }
            m_indexes[index.Name] = index;
        }
    }
}
