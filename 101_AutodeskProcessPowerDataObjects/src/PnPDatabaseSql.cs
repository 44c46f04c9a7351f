/*
 * Stores a PnPDatabase's schema and rows in an SQL engine and reads them back. Load rebuilds the
 * tables, relationship types and id counter from the schema tables, then LoadRows joins each row's
 * level tables by PnPID into the in-memory DataTables. Save and Copy both run WriteSchema first,
 * so every SQL table and added column exists before row data is written, and then write rows.
 * Owners maps each DataTable to its PnPTable or PnPRelationshipType, which decides what a row is
 * written to. Identifiers pass through the engine's quoting and values are bound as @p0, @p1 and
 * so on.
 */
using System.Data;
using System.Data.Common;
using System.Globalization;
using Autodesk.ProcessPower.DataObjects.DbEngine;
using S = Autodesk.ProcessPower.DataObjects.PnPInformationSchema;

namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// A database's accepted content as SQL tables of its engine. Each table is an SQL table
    /// (named by its physical name, else its name) holding PnPID and the columns it declares; a
    /// root table's level also holds the class name, GUID and timestamp, so a row lives in one
    /// SQL row per level of its table's chain, all with its PnPID. Each relationship type is a
    /// table of its own (PnPID, PnPGuid, PnPTimestamp, a row id per role), each relationship also
    /// listed per role in PnPRowRelations. The schema tables (PnPInformationSchema) describe the
    /// tables, columns, attributes and roles.
    /// </summary>
    internal static partial class PnPDatabaseSql
    {
        // A schema table: its columns (name, type pairs), keyed by the first keyLength of them.
        private static DataTable Schema(string name, int keyLength, params object[] columns)
        {
            // Columns come as alternating name and type pairs, so i steps by two; Schema(S.ROLES,
            // 2, ...) makes five columns keyed on the first two.
            DataTable table = new DataTable(name);
            for (int i = 0; i < columns.Length; i += 2)
                table.Columns.Add((string)columns[i], (Type)columns[i + 1]);
            // A keyLength of 0 leaves the table with no primary key, as for DATABASE, ROWRELATIONS
            // and TOMBSTONE.
            table.PrimaryKey = table.Columns.Cast<DataColumn>().Take(keyLength).ToArray();
            // Key columns carry the default string length as their Size extended property, the
            // same property LevelTable sets from each column's Size.
            foreach (DataColumn key in table.PrimaryKey)
                key.ExtendedProperties["Size"] = PnPDatabase.DefaultStringValueLength;
            return table;
        }

        /// <summary>
        /// Each call yields new DataTables; WriteSchema creates the SQL tables from them and takes
        /// their column order as the insert order of schema rows.
        /// </summary>
        private static IEnumerable<DataTable> SchemaTables()
        {
            // DATABASE holds a single row with the data revision and the last row id handed out.
            yield return Schema(S.DATABASE, 0, S.DATABASE_TABLE.DATAREVISION, typeof(long), S.DATABASE_TABLE.LASTROWID, typeof(int));
            yield return Schema(S.TABLES, 1, S.TABLES_TABLE.TABLENAME, typeof(string), S.TABLES_TABLE.BASETABLENAME, typeof(string), S.TABLES_TABLE.ISABSTRACT, typeof(bool), S.TABLES_TABLE.PHYSICALNAME, typeof(string), "Ordinal", typeof(int));
            yield return Schema(S.COLUMNS, 2, "TableName", typeof(string), "PropertyName", typeof(string), "PropertyType", typeof(string), "Size", typeof(int), "Ordinal", typeof(int));
            yield return Schema(S.TABLEATTRIBUTES, 2, "TableName", typeof(string), "AttributeName", typeof(string), "AttributeValue", typeof(string), "AttributeType", typeof(string));
            yield return Schema(S.COLUMNATTRIBUTES, 3, "TableName", typeof(string), "ColumnName", typeof(string), "AttributeName", typeof(string), "AttributeValue", typeof(string));
            yield return Schema(S.ROLES, 2, "RelationshipTypeName", typeof(string), "RoleName", typeof(string), "ClassName", typeof(string), "Cardinality", typeof(string), "Ordinal", typeof(int));
            // One entry per role of each relationship: RowId is the row playing the role, RelId
            // the relationship's own PnPID.
            yield return Schema(S.ROWRELATIONS, 0, "RowId", typeof(int), "RelId", typeof(int), "RelationshipTypeName", typeof(string));
            yield return Schema(S.TOMBSTONE, 0, PnPTable.GuidColumn, typeof(Guid), PnPTable.TimestampColumn, typeof(long), PnPTable.ClassNameColumn, typeof(string));
        }

        internal static string SqlName(PnPTable table)
        {
            // An empty or null physical name falls back to the table's name.
            return string.IsNullOrEmpty(table.PhysicalName) ? table.Name : table.PhysicalName;
        }

        /// <summary>
        /// The SQL table of one level of a table: PnPID and the columns the table declares.
        /// </summary>
        internal static DataTable LevelTable(PnPTable table)
        {
            DataTable level = new DataTable(SqlName(table));
            // A derived level gets PnPID so its SQL row shares the id of the same row's other
            // levels.
            if (table.BaseTable != null)
                level.Columns.Add(PnPDatabase.PnPID, typeof(int));
            foreach (PnPColumn column in table.Columns)
                level.Columns.Add(column.Name, column.ColumnType).ExtendedProperties["Size"] = column.Size;
            level.PrimaryKey = new[] { level.Columns[PnPDatabase.PnPID] };
            return level;
        }

        private static string T(PnPDbEngine engine, string name)
        {
            return engine.MakeQualifiedTableName(name);
        }

        private static string C(PnPDbEngine engine, params string[] names)
        {
            // Quotes each identifier and joins them with ", ", as a select list or insert column
            // list needs.
            return string.Join(", ", names.Select(engine.QuoteIdentifier));
        }

        internal static bool IsDatabase(PnPDbEngine engine)
        {
            // A database counts as ours when the TABLES schema table exists.
            return engine.TableExists(S.TABLES);
        }

        internal static int StoredLastRowId(PnPDbEngine engine)
        {
            // Reads the counter from the single DATABASE row.
            return Convert.ToInt32(engine.ExecuteScalar("SELECT " + C(engine, S.DATABASE_TABLE.LASTROWID) + " FROM " + T(engine, S.DATABASE)));
        }

        /// <summary>
        /// Moves the stored id counter past the ids given out in memory (last) and count more.
        /// </summary>
        internal static int AdvanceLastRowId(PnPDbEngine engine, int last, int count)
        {
            string column = C(engine, S.DATABASE_TABLE.LASTROWID);
            // The counter becomes the larger of stored and last, plus count, in one statement:
            // stored 120, last 100, count 5 gives 125; stored 90 gives 105. Count 0 only lifts it
            // to last.
            engine.ExecuteNonQuery("UPDATE " + T(engine, S.DATABASE) + " SET " + column + " = CASE WHEN " + column + " > @p0 THEN " + column + " ELSE @p0 END + @p1", last, count);
            // The value is read back rather than computed here, so it reflects what the UPDATE
            // stored.
            return StoredLastRowId(engine);
        }

        internal static void Load(PnPDatabase database)
        {
            PnPDbEngine engine = database.DBEngine;
            // Tables come in Ordinal order; a base table must come before those derived from it,
            // since it is looked up in database.Tables below.
            List<object[]> tables = ReadAll(engine, "SELECT " + C(engine, "TableName", "BaseTableName", "IsAbstract", "PhysicalName") + " FROM " + T(engine, S.TABLES) + " ORDER BY " + C(engine, "Ordinal"));
            // All columns are read once and then shared out to tables by name below.
            List<object[]> columns = ReadAll(engine, "SELECT " + C(engine, "TableName", "PropertyName", "PropertyType", "Size") + " FROM " + T(engine, S.COLUMNS) + " ORDER BY " + C(engine, "Ordinal"));
            foreach (object[] values in tables)
            {
                string name = (string)values[0];
                string baseName = values[1] as string;
                // No base name marks a root table; IsAbstract is only passed to derived tables.
                PnPTable table = string.IsNullOrEmpty(baseName) ? new PnPTable(name) : new PnPTable(name, database.Tables[baseName], Convert.ToBoolean(values[2]));
                table.PhysicalName = values[3] as string;
                foreach (object[] column in columns.Where(c => PnPDatabase.CompareIdentifiers((string)c[0], name) == 0))
                    table.Columns.Add(new PnPColumn((string)column[1], Type.GetType((string)column[2]), Convert.ToInt32(column[3])));
                database.Tables.Add(table);
            }
            // Attributes are applied only after every table exists, since each is looked up by
            // name.
            foreach (object[] values in ReadAll(engine, "SELECT " + C(engine, "TableName", "AttributeName", "AttributeValue", "AttributeType") + " FROM " + T(engine, S.TABLEATTRIBUTES)))
                database.Tables[(string)values[0]].SetTableAttribute((string)values[1], values[2] as string, values[3] as string);
            foreach (object[] values in ReadAll(engine, "SELECT " + C(engine, "TableName", "ColumnName", "AttributeName", "AttributeValue") + " FROM " + T(engine, S.COLUMNATTRIBUTES)))
                database.Tables[(string)values[0]].SetColumnAttribute((string)values[1], (string)values[2], values[3] as string);
            // Grouping keeps each type's roles in Ordinal order; Cardinality is stored as the
            // enum's name and parsed back.
            foreach (IGrouping<string, object[]> roles in ReadAll(engine, "SELECT " + C(engine, "RelationshipTypeName", "RoleName", "ClassName", "Cardinality") + " FROM " + T(engine, S.ROLES) + " ORDER BY " + C(engine, "Ordinal")).GroupBy(r => (string)r[0]))
            {
                PnPRelationshipType relationshipType = new PnPRelationshipType(roles.Key);
                foreach (object[] role in roles)
                    relationshipType.RoleTypes.Add(new PnPRoleType((string)role[1], role[2] as string, (RoleCardinality)Enum.Parse(typeof(RoleCardinality), (string)role[3])));
                database.RelationshipTypes.Add(relationshipType);
            }
            // The counter is taken before the rows, so ids given out later continue from the
            // stored value.
            database.LastRowId = StoredLastRowId(engine);
            LoadRows(database);
        }

        /// <summary>
        /// Reads every table's rows into the database's DataTables: a row's values come from each
        /// level of its class's chain; its class is the root level's PnPClassName.
        /// </summary>
        internal static void LoadRows(PnPDatabase database)
        {
            PnPDbEngine engine = database.DBEngine;
            Dictionary<PnPTable, Dictionary<int, Dictionary<string, object>>> levels = new Dictionary<PnPTable, Dictionary<int, Dictionary<string, object>>>();
            // Each level's SQL table is read whole into memory keyed by PnPID; a missing SQL table
            // gives an empty map.
            foreach (PnPTable table in database.Tables)
                levels[table] = ReadLevel(engine, SqlName(table));
            List<KeyValuePair<PnPTable, DataRow>> loaded = new List<KeyValuePair<PnPTable, DataRow>>();
            foreach (PnPTable root in database.Tables.Where(t => t.BaseTable == null))
            {
                // Rows are found only through root levels; the root level's class name chooses
                // which table's DataTable receives the row.
                foreach (KeyValuePair<int, Dictionary<string, object>> rootRow in levels[root])
                {
                    PnPTable table = database.Tables[Convert.ToString(rootRow.Value[PnPTable.ClassNameColumn])];
                    // A row is skipped when its class is unknown, is not derived from this root,
                    // or already has its PnPID in that DataTable.
                    if (table == null || !table.IsKindOf(root.Name) || table.DataTable.Rows.Find(rootRow.Key) != null)
                        continue;
                    DataRow dataRow = table.DataTable.NewRow();
                    // Walks from the row's class up to its root, filling each level's columns; a
                    // level without a row for this id leaves its columns unset.
                    for (PnPTable level = table; level != null; level = level.BaseTable)
                    {
                        Dictionary<string, object> values;
                        if (!levels[level].TryGetValue(rootRow.Key, out values))
                            continue;
                        foreach (PnPColumn column in level.Columns)
                        {
                            object value;
                            // Only columns the SQL table actually holds are copied, converted by
                            // FromDb to the column's type.
                            if (values.TryGetValue(column.Name, out value))
                                dataRow[column.Name] = FromDb(value, column.ColumnType);
                        }
                    }
                    table.DataTable.Rows.Add(dataRow);
                    // Kept to hand to AddLoadedRow once the rows are accepted.
                    loaded.Add(new KeyValuePair<PnPTable, DataRow>(table, dataRow));
                }
            }
            foreach (PnPRelationshipType relationshipType in database.RelationshipTypes)
            {
                DataTable dataTable = relationshipType.DataTable;
                // Relationship rows are matched to the DataTable's columns by name, ignoring case.
                foreach (Dictionary<string, object> values in ReadLevel(engine, relationshipType.Name).Values)
                {
                    DataRow dataRow = dataTable.NewRow();
                    foreach (DataColumn column in dataTable.Columns)
                    {
                        object value;
                        if (values.TryGetValue(column.ColumnName, out value))
                            dataRow[column] = FromDb(value, column.DataType);
                    }
                    dataTable.Rows.Add(dataRow);
                }
            }
            // Accepting marks the loaded rows Unchanged, so Save, which writes only Added,
            // Modified and Deleted rows, does not write them back.
            foreach (DataTable dataTable in database.AllDataTables())
                dataTable.AcceptChanges();
            foreach (KeyValuePair<PnPTable, DataRow> row in loaded)
                database.AddLoadedRow(row.Key, row.Value);
        }

        /// <summary>
        /// Writes the schema and the given rows' pending edits in one transaction (the engine's
        /// open one, if any), with the id counter.
        /// </summary>
        internal static void Save(PnPDatabase database, IList<DataRow> rows)
        {
            PnPDbEngine engine = database.DBEngine;
            engine.RunInTransaction(delegate
            {
                // Schema first, so SQL tables and new columns exist before rows are written; the
                // names of removed tables are held until the rows are done.
                List<string> removed = WriteSchema(engine, database);
                // Owners includes removed tables, so a deleted row of a table taken out still
                // finds its owner.
                Dictionary<DataTable, object> owners = Owners(database);
                foreach (DataRow dataRow in rows)
                {
                    if (dataRow.RowState == DataRowState.Deleted)
                        DeleteRow(engine, database, owners[dataRow.Table], (int)dataRow[PnPDatabase.PnPID, DataRowVersion.Original], dataRow);
                    else if (dataRow.RowState == DataRowState.Added)
                        InsertRow(engine, owners[dataRow.Table], dataRow, DataRowVersion.Current);
                    else if (dataRow.RowState == DataRowState.Modified)
                        UpdateRow(engine, owners[dataRow.Table], dataRow);
                }
                // Dropped only after the rows, so deletions above can still reach those tables.
                DropTables(engine, database, removed);
                // Count 0 lifts the stored counter to the ids already given out in memory.
                AdvanceLastRowId(engine, database.LastRowId, 0);
            });
        }

        /// <summary>
        /// Writes source's schema and accepted rows (added ones left out, changed ones as last
        /// accepted) into the empty database of engine.
        /// </summary>
        internal static void Copy(PnPDbEngine engine, PnPDatabase source)
        {
            engine.RunInTransaction(delegate
            {
                // On another engine the signature is neither compared nor remembered, so the
                // schema is always written in full.
                WriteSchema(engine, source);
                Dictionary<DataTable, object> owners = Owners(source);
                foreach (DataTable dataTable in source.AllDataTables())
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        if (dataRow.RowState != DataRowState.Added)
                            InsertRow(engine, owners[dataTable], dataRow, dataRow.RowState == DataRowState.Unchanged ? DataRowVersion.Current : DataRowVersion.Original);
                    }
                }
                // The target's counter starts past every id the source has handed out.
                AdvanceLastRowId(engine, source.LastRowId, 0);
            });
        }

        /// <summary>
        /// Makes the schema tables and each table's and relationship type's SQL table (adding
        /// columns a table gained), and rewrites the schema rows when they changed. Returns the
        /// tables the schema held before and holds no more.
        /// </summary>
        private static List<string> WriteSchema(PnPDbEngine engine, PnPDatabase database)
        {
            foreach (DataTable table in SchemaTables())
                engine.CreateTable(table, null);
            // Gives DATABASE its one row, revision and counter both 0, when it has none.
            if (Convert.ToInt32(engine.ExecuteScalar("SELECT COUNT(*) FROM " + T(engine, S.DATABASE))) == 0)
                engine.ExecuteNonQuery("INSERT INTO " + T(engine, S.DATABASE) + " (" + C(engine, S.DATABASE_TABLE.DATAREVISION, S.DATABASE_TABLE.LASTROWID) + ") VALUES (0, 0)");

            List<KeyValuePair<string, object[]>> schema = new List<KeyValuePair<string, object[]>>();
            // One ordinal runs across tables, columns and roles: table A with two columns gets 0,
            // its columns 1 and 2, the next table 3.
            int ordinal = 0;
            foreach (PnPTable table in database.Tables)
            {
                schema.Add(new KeyValuePair<string, object[]>(S.TABLES, new object[] { table.Name, table.BaseTable == null ? null : table.BaseTable.Name, table.IsAbstract, table.PhysicalName, ordinal++ }));
                // System columns are not stored in COLUMNS.
                foreach (PnPColumn column in table.Columns.Where(c => !c.IsSystem))
                    schema.Add(new KeyValuePair<string, object[]>(S.COLUMNS, new object[] { table.Name, column.Name, column.ColumnType.FullName, column.Size, ordinal++ }));
                foreach (KeyValuePair<string, KeyValuePair<string, string>> attribute in table.LocalTableAttributes)
                    schema.Add(new KeyValuePair<string, object[]>(S.TABLEATTRIBUTES, new object[] { table.Name, attribute.Key, attribute.Value.Key, attribute.Value.Value }));
                foreach (KeyValuePair<string, Dictionary<string, string>> column in table.LocalColumnAttributes)
                {
                    foreach (KeyValuePair<string, string> attribute in column.Value)
                        schema.Add(new KeyValuePair<string, object[]>(S.COLUMNATTRIBUTES, new object[] { table.Name, column.Key, attribute.Key, attribute.Value }));
                }
            }
            foreach (PnPRelationshipType relationshipType in database.RelationshipTypes)
            {
                foreach (PnPRoleType role in relationshipType.RoleTypes)
                    schema.Add(new KeyValuePair<string, object[]>(S.ROLES, new object[] { relationshipType.Name, role.Name, role.ClassName, role.Cardinality.ToString(), ordinal++ }));
            }
            // Tab-joined values per entry, one line per entry; an unchanged signature on the
            // database's own engine means nothing is rewritten and no table counts as removed.
            string signature = string.Join("\n", schema.Select(e => e.Key + "\t" + string.Join("\t", e.Value)));
            if (signature == database.WrittenSchema && engine == database.DBEngine)
                return new List<string>();

            // Stored names are read before the schema rows are deleted, to find tables that are
            // gone.
            List<string> stored = ReadAll(engine, "SELECT " + C(engine, S.TABLES_TABLE.TABLENAME) + " FROM " + T(engine, S.TABLES)).Select(v => (string)v[0]).ToList();
            // Schema rows are replaced wholesale; DATABASE, ROWRELATIONS and TOMBSTONE keep their
            // rows.
            foreach (string name in new[] { S.TABLES, S.COLUMNS, S.TABLEATTRIBUTES, S.COLUMNATTRIBUTES, S.ROLES })
                engine.ExecuteNonQuery("DELETE FROM " + T(engine, name));
            Dictionary<string, DataTable> schemaTables = SchemaTables().ToDictionary(t => t.TableName);
            foreach (KeyValuePair<string, object[]> entry in schema)
                Insert(engine, entry.Key, schemaTables[entry.Key].Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray(), entry.Value);

            foreach (PnPTable table in database.Tables)
                CreateOrAlter(engine, LevelTable(table));
            foreach (PnPRelationshipType relationshipType in database.RelationshipTypes)
                CreateOrAlter(engine, relationshipType.DataTable.Clone());
            if (engine == database.DBEngine)
                database.WrittenSchema = signature;
            // Tables stored before this write that the database no longer has.
            return stored.Where(n => !database.Tables.Contains(n)).ToList();
        }

        /// <summary>
        /// Drops the SQL tables of tables taken out of the database, with what rows of theirs
        /// the root tables still hold.
        /// </summary>
        private static void DropTables(PnPDbEngine engine, PnPDatabase database, List<string> removed)
        {
            foreach (string name in removed)
            {
                foreach (PnPTable root in database.Tables.Where(t => t.BaseTable == null))
                    engine.ExecuteNonQuery("DELETE FROM " + T(engine, SqlName(root)) + " WHERE " + C(engine, PnPTable.ClassNameColumn) + " = @p0", name);
                if (engine.TableExists(name))
                    engine.ExecuteNonQuery("DROP TABLE " + T(engine, name));
            }
        }

        private static void CreateOrAlter(PnPDbEngine engine, DataTable table)
        {
            if (!engine.TableExists(table.TableName))
            {
                engine.CreateTable(table, null);
                return;
            }
            HashSet<string> existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // WHERE 1 = 0 returns no rows, only the column names of the existing table.
            using (DbDataReader reader = engine.ExecuteReader("SELECT * FROM " + T(engine, table.TableName) + " WHERE 1 = 0"))
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    existing.Add(reader.GetName(i));
            }
            foreach (DataColumn column in table.Columns)
            {
                // Adds only columns the SQL table lacks, compared ignoring case.
                if (!existing.Contains(column.ColumnName))
                    engine.ExecuteNonQuery(engine.MakeAddColumnSql(table.TableName, column));
            }
        }

        private static Dictionary<DataTable, object> Owners(PnPDatabase database)
        {
            Dictionary<DataTable, object> owners = new Dictionary<DataTable, object>();
            foreach (PnPTable table in database.Tables)
                owners[table.DataTable] = table;
            foreach (PnPRelationshipType relationshipType in database.RelationshipTypes)
                owners[relationshipType.DataTable] = relationshipType;
            // Removed tables come last, so their entries win over any earlier one for the same
            // DataTable.
            foreach (PnPTable table in database.RemovedTables)
                owners[table.DataTable] = table;
            return owners;
        }

        private static void InsertRow(PnPDbEngine engine, object owner, DataRow dataRow, DataRowVersion version)
        {
            PnPRelationshipType relationshipType = owner as PnPRelationshipType;
            if (relationshipType != null)
            {
                string[] names = dataRow.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                // A relationship is one row in its own table with all its DataTable columns.
                Insert(engine, relationshipType.Name, names, names.Select(n => dataRow[n, version]).ToArray());
                foreach (PnPRoleType role in relationshipType.RoleTypes)
                    Insert(engine, S.ROWRELATIONS, new[] { "RowId", "RelId", "RelationshipTypeName" }, new object[] { dataRow[role.Name, version], dataRow[PnPDatabase.PnPID, version], relationshipType.Name });
                return;
            }
            // One insert per level from the row's class up to its root, each with only that
            // level's columns and the same PnPID.
            for (PnPTable level = (PnPTable)owner; level != null; level = level.BaseTable)
            {
                string[] names = LevelTable(level).Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                Insert(engine, SqlName(level), names, names.Select(n => dataRow[n, version]).ToArray());
            }
        }

        private static void UpdateRow(PnPDbEngine engine, object owner, DataRow dataRow)
        {
            // Every non-PnPID column of each level is written with its current value, changed or
            // not.
            List<KeyValuePair<string, string[]>> levels = new List<KeyValuePair<string, string[]>>();
            if (owner is PnPRelationshipType)
                levels.Add(new KeyValuePair<string, string[]>(((PnPRelationshipType)owner).Name, dataRow.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray()));
            for (PnPTable level = owner as PnPTable; level != null; level = level.BaseTable)
                levels.Add(new KeyValuePair<string, string[]>(SqlName(level), level.Columns.Select(c => c.Name).ToArray()));
            foreach (KeyValuePair<string, string[]> level in levels)
            {
                string[] names = level.Value.Where(n => PnPDatabase.CompareIdentifiers(n, PnPDatabase.PnPID) != 0).ToArray();
                // A level holding only PnPID has nothing to set and is skipped.
                if (names.Length == 0)
                    continue;
                object[] values = names.Select(n => dataRow[n]).Concat(new object[] { dataRow[PnPDatabase.PnPID] }).ToArray();
                // For columns PnPID and Tag this gives SET Tag = @p0 WHERE PnPID = @p1, the id
                // bound last.
                engine.ExecuteNonQuery("UPDATE " + T(engine, level.Key) + " SET " + string.Join(", ", names.Select((n, i) => engine.QuoteIdentifier(n) + " = @p" + i))
                    + " WHERE " + C(engine, PnPDatabase.PnPID) + " = @p" + names.Length, values);
            }
        }

        /// <summary>
        /// Deletes a row from each level of its table (a tombstone kept when the table tracks
        /// them), or a relationship with its PnPRowRelations entries.
        /// </summary>
        private static void DeleteRow(PnPDbEngine engine, PnPDatabase database, object owner, int id, DataRow dataRow)
        {
            PnPRelationshipType relationshipType = owner as PnPRelationshipType;
            if (relationshipType != null)
            {
                engine.ExecuteNonQuery("DELETE FROM " + T(engine, relationshipType.Name) + " WHERE " + C(engine, PnPDatabase.PnPID) + " = @p0", id);
                // The relationship's ROWRELATIONS entries are found by RelId, its own PnPID.
                engine.ExecuteNonQuery("DELETE FROM " + T(engine, S.ROWRELATIONS) + " WHERE " + C(engine, "RelId") + " = @p0", id);
                return;
            }
            PnPTable table = (PnPTable)owner;
            for (PnPTable level = table; level != null; level = level.BaseTable)
                engine.ExecuteNonQuery("DELETE FROM " + T(engine, SqlName(level)) + " WHERE " + C(engine, PnPDatabase.PnPID) + " = @p0", id);
            if (database.TrackingTableTombstone(table.Name))
                Insert(engine, S.TOMBSTONE, new[] { PnPTable.GuidColumn, PnPTable.TimestampColumn, PnPTable.ClassNameColumn }, new object[] { dataRow[PnPTable.GuidColumn, DataRowVersion.Original], DateTime.UtcNow.Ticks, table.Name });
        }

        private static void Insert(PnPDbEngine engine, string table, string[] columns, object[] values)
        {
            // Values bind by position, so columns and values must have the same length and order.
            engine.ExecuteNonQuery("INSERT INTO " + T(engine, table) + " (" + C(engine, columns) + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")", values);
        }

        private static List<object[]> ReadAll(PnPDbEngine engine, string sql)
        {
            List<object[]> rows = new List<object[]>();
            using (DbDataReader reader = engine.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    // DBNull becomes null, so callers can use as string and null checks.
                    rows.Add(values.Select(v => v == DBNull.Value ? null : v).ToArray());
                }
            }
            return rows;
        }

        /// <summary>
        /// A table's rows by PnPID, each its values by column name; none when there is no table.
        /// </summary>
        private static Dictionary<int, Dictionary<string, object>> ReadLevel(PnPDbEngine engine, string table)
        {
            Dictionary<int, Dictionary<string, object>> rows = new Dictionary<int, Dictionary<string, object>>();
            // A missing SQL table gives no rows rather than an error.
            if (!engine.TableExists(table))
                return rows;
            using (DbDataReader reader = engine.ExecuteReader("SELECT * FROM " + T(engine, table)))
            {
                while (reader.Read())
                {
                    Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                        values[reader.GetName(i)] = reader.GetValue(i);
                    object id;
                    // A row without a PnPID value is left out; with a repeated PnPID the last one
                    // read wins.
                    if (values.TryGetValue(PnPDatabase.PnPID, out id) && id != DBNull.Value)
                        rows[Convert.ToInt32(id)] = values;
                }
            }
            return rows;
        }

        /// <summary>
        /// A value read from the engine as the column's type (SQLite gives back text, integers
        /// and reals).
        /// </summary>
        internal static object FromDb(object value, Type type)
        {
            if (value == null || value == DBNull.Value || type.IsInstanceOfType(value))
                return value ?? DBNull.Value;
            if (type == typeof(Guid))
                return value is byte[] ? new Guid((byte[])value) : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (type == typeof(DateTime))
                return DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(bool) && value is string)
                return bool.Parse((string)value);
            // Other conversions go through ChangeType, e.g. a long 5 read for an int column gives
            // 5.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
