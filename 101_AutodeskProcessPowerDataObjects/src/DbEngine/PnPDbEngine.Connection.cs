using System.Collections.Specialized;
using System.Data;
using System.Data.Common;

namespace Autodesk.ProcessPower.DataObjects.DbEngine
{
    public abstract partial class PnPDbEngine
    {
        private DbTransaction m_transaction;

        /// <summary>
        /// The database this engine keeps, set when the database is opened or created.
        /// </summary>
        internal PnPDatabase Database { get; set; }

        /// <summary>
        /// The engine's open connection (opened on first use, kept until Disconnect), for callers
        /// that run their own SQL there.
        /// </summary>
        public abstract DbConnection Connection { get; }

        /// <summary>
        /// The transaction the engine's connection works in; null when none is open.
        /// </summary>
        public DbTransaction Transaction
        {
            get { return m_transaction; }
        }

        /// <summary>
        /// Opens a transaction that the engine's commands (and the database's writes) run in until
        /// CommitTransaction or RollbackTransaction; the database's rows are read anew after
        /// either, since SQL run in it may have changed them.
        /// </summary>
        public void StartTransaction()
        {
            m_transaction = Connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            EndTransaction(true);
            if (Database != null)
                Database.Reload();
        }

        public void RollbackTransaction()
        {
            if (m_transaction == null)
                return;
            EndTransaction(false);
            if (Database != null)
                Database.Reload();
        }

        /// <summary>
        /// A command of the engine's connection, in its open transaction.
        /// </summary>
        public DbCommand CreateCommand(string sql)
        {
            DbCommand command = Connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = m_transaction;
            return command;
        }

        /// <summary>
        /// The counter that hands out the values of an id column. Row and relationship ids
        /// ("PnPBase" and "RelationshipSystem" PnPID) come from the database's one id counter.
        /// </summary>
        public PnPCounter GetCounter(string tableName, string columnName)
        {
            return new PnPCounter(Database, tableName, columnName);
        }

        /// <summary>
        /// An adapter whose insert, update and delete commands write one row of the DataTable's
        /// table by PnPID, a parameter per column (SourceColumn the column's name).
        /// </summary>
        public DbDataAdapter FindAdapter(DataTable table)
        {
            string name = MakeQualifiedTableName(table.TableName);
            List<DataColumn> columns = table.Columns.Cast<DataColumn>().ToList();
            List<DataColumn> values = columns.Where(c => !IsKey(c.ColumnName)).ToList();
            PnPDataAdapter adapter = new PnPDataAdapter();
            adapter.InsertCommand = CreateCommand("INSERT INTO " + name + " (" + string.Join(", ", columns.Select(c => QuoteIdentifier(c.ColumnName))) + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")");
            for (int i = 0; i < columns.Count; i++)
                AddParameter(adapter.InsertCommand, "@p" + i, null).SourceColumn = columns[i].ColumnName;
            adapter.UpdateCommand = CreateCommand("UPDATE " + name + " SET " + string.Join(", ", values.Select((c, i) => QuoteIdentifier(c.ColumnName) + " = @p" + i)) + " WHERE " + QuoteIdentifier(PnPDatabase.PnPID) + " = @key");
            for (int i = 0; i < values.Count; i++)
                AddParameter(adapter.UpdateCommand, "@p" + i, null).SourceColumn = values[i].ColumnName;
            AddParameter(adapter.UpdateCommand, "@key", null).SourceColumn = PnPDatabase.PnPID;
            adapter.DeleteCommand = CreateCommand("DELETE FROM " + name + " WHERE " + QuoteIdentifier(PnPDatabase.PnPID) + " = @key");
            AddParameter(adapter.DeleteCommand, "@key", null).SourceColumn = PnPDatabase.PnPID;
            return adapter;
        }

        /// <summary>
        /// The given columns of the table's rows whose keyColumn is keyValue.
        /// </summary>
        public IDataReader GetRowReader(string tableName, string keyColumn, object keyValue, StringCollection columns)
        {
            DbCommand command = CreateCommand("SELECT " + ColumnList(columns) + " FROM " + MakeQualifiedTableName(tableName) + " WHERE " + QuoteIdentifier(keyColumn) + " = @p0");
            AddParameter(command, "@p0", keyValue);
            return command.ExecuteReader(CommandBehavior.Default);
        }

        /// <summary>
        /// The given columns (all when none) of a table's rows: those whose keyColumn is one of
        /// keys when both are given, matching filter (an SQL condition) when given, each once when
        /// distinct, in orderBy's order when given.
        /// </summary>
        public IDataReader GetReader(string tableName, string keyColumn, IEnumerable<int> keys, string filter, StringCollection columns, bool distinct, string orderBy)
        {
            List<string> conditions = new List<string>();
            DbCommand command = CreateCommand(string.Empty);
            if (!string.IsNullOrEmpty(keyColumn) && keys != null)
            {
                List<string> names = new List<string>();
                foreach (int key in keys)
                {
                    names.Add("@k" + names.Count);
                    AddParameter(command, names[names.Count - 1], key);
                }
                conditions.Add(names.Count == 0 ? "1 = 0" : QuoteIdentifier(keyColumn) + " IN (" + string.Join(", ", names) + ")");
            }
            if (!string.IsNullOrEmpty(filter))
                conditions.Add("(" + filter + ")");
            command.CommandText = "SELECT " + (distinct ? "DISTINCT " : string.Empty) + ColumnList(columns) + " FROM " + MakeQualifiedTableName(tableName)
                + (conditions.Count > 0 ? " WHERE " + string.Join(" AND ", conditions) : string.Empty)
                + (string.IsNullOrEmpty(orderBy) ? string.Empty : " ORDER BY " + orderBy);
            return command.ExecuteReader();
        }

        /// <summary>
        /// Sets the given columns of the table's rows matching filter (all rows when null).
        /// </summary>
        public int UpdateRows(string tableName, IEnumerable<KeyValuePair<string, object>> values, string filter)
        {
            DbCommand command = CreateCommand(string.Empty);
            List<string> sets = new List<string>();
            foreach (KeyValuePair<string, object> value in values)
            {
                sets.Add(QuoteIdentifier(value.Key) + " = @p" + sets.Count);
                AddParameter(command, "@p" + (sets.Count - 1), value.Value);
            }
            command.CommandText = "UPDATE " + MakeQualifiedTableName(tableName) + " SET " + string.Join(", ", sets) + (string.IsNullOrEmpty(filter) ? string.Empty : " WHERE " + filter);
            using (command)
                return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs SQL with values for @p0, @p1 ...
        /// </summary>
        internal int ExecuteNonQuery(string sql, params object[] values)
        {
            using (DbCommand command = MakeCommand(sql, values))
                return command.ExecuteNonQuery();
        }

        internal object ExecuteScalar(string sql, params object[] values)
        {
            using (DbCommand command = MakeCommand(sql, values))
                return command.ExecuteScalar();
        }

        internal DbDataReader ExecuteReader(string sql, params object[] values)
        {
            return MakeCommand(sql, values).ExecuteReader();
        }

        /// <summary>
        /// Runs work in the open transaction, else in one of its own that commits when the work
        /// is done and rolls back when it throws.
        /// </summary>
        internal void RunInTransaction(Action work)
        {
            if (m_transaction != null)
            {
                work();
                return;
            }
            m_transaction = Connection.BeginTransaction();
            try
            {
                work();
            }
            catch
            {
                EndTransaction(false);
                throw;
            }
            EndTransaction(true);
        }

        /// <summary>
        /// Called after a transaction of the engine committed.
        /// </summary>
        protected virtual void OnCommitted()
        {
        }

        internal DbParameter AddParameter(DbCommand command, string name, object value)
        {
            DbParameter parameter = CreateParameter(command);
            parameter.ParameterName = name;
            parameter.Value = ToDbValue(value);
            command.Parameters.Add(parameter);
            return parameter;
        }

        /// <summary>
        /// A parameter for a command of the engine's connection.
        /// </summary>
        protected virtual DbParameter CreateParameter(DbCommand command)
        {
            return command.CreateParameter();
        }

        private DbCommand MakeCommand(string sql, object[] values)
        {
            DbCommand command = CreateCommand(sql);
            for (int i = 0; i < values.Length; i++)
                AddParameter(command, "@p" + i, values[i]);
            return command;
        }

        private void EndTransaction(bool commit)
        {
            DbTransaction transaction = m_transaction;
            m_transaction = null;
            using (transaction)
            {
                if (commit)
                    transaction.Commit();
                else
                    transaction.Rollback();
            }
            if (commit)
                OnCommitted();
        }

        private string ColumnList(StringCollection columns)
        {
            return columns == null || columns.Count == 0 ? "*" : string.Join(", ", columns.Cast<string>().Select(QuoteIdentifier));
        }

        private static bool IsKey(string columnName)
        {
            return PnPDatabase.CompareIdentifiers(columnName, PnPDatabase.PnPID) == 0;
        }

        private class PnPDataAdapter : DbDataAdapter
        {
        }
    }
}
