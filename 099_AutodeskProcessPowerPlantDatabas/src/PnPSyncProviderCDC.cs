/*
 * Reads SQL Server change data capture (CDC) table-valued functions to find component,
 * relationship, tag and metadata rows changed in a fixed time window, and turns each changed row
 * into a PnPSyncData that carries the CDC operation code. The MakeChanged…SelectCommand methods
 * build the query text and the Process… methods run it on the database's SqlConnection inside the
 * shared transaction m_trans; an empty window (error 313) gives no rows rather than an error. The
 * same class applies incoming changes locally: tag lookups and deletes go through a
 * case-insensitive cache that PreloadTags fills, and metadata items are found, added, updated or
 * removed in Database.Tables. Every SQL path silently does nothing when the connection is not a
 * SqlConnection.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using Microsoft.Data.SqlClient;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    /// <summary>
    /// The window m_from_time to m_to_time is fixed at construction, and every query this provider
    /// runs uses it with the same transaction.
    /// </summary>
    public class PnPSyncProviderCDC : PnPSyncProvider
    {
       /// <summary>
       /// Passed to every SqlCommand through an "as SqlTransaction" cast, so a transaction of
       /// another type reaches the command as null.
       /// </summary>
       private IDbTransaction m_trans;
       private PnPSyncItemProviderCDC m_itemsprovider;
       /// <summary>
       /// Window start: changes at or before this time are excluded, because its mapped LSN is
       /// incremented before use (see the query builders).
       /// </summary>
       private DateTime m_from_time;
       /// <summary>
       /// Window end: changes up to and including this time are read.
       /// </summary>
       private DateTime m_to_time;
       /// <summary>
       /// Maps a tag name, compared case-insensitively, to its registry id. CacheTags, CacheAllTags
       /// and InsertTag fill it; DeleteTag and DeleteTagById remove from it; GetTagItem and
       /// DeleteTag only find tags already here.
       /// </summary>
       private Dictionary<string, PnPTagSyncId> m_tagCache = new Dictionary<string, PnPTagSyncId>(StringComparer.InvariantCultureIgnoreCase);
       /// <summary>
       /// The error SQL Server's CDC functions give for a window they hold no change in (no transaction captured since
       /// the start time, or none before it yet): the window has no change, and the sync goes on.
       /// </summary>
       private const int EmptyWindowError = 313;

       /// <summary>
       /// The item provider is created last, after the window and transaction fields are set.
       /// </summary>
       public PnPSyncProviderCDC(PnPDatabase db, IPnPSyncXlateProvider xlate, IDbTransaction trans, DateTime from_time, DateTime to_time)
           : base(db, xlate)
       {
           m_from_time = from_time;
           m_to_time = to_time;
           m_trans = trans;
           m_itemsprovider = new PnPSyncItemProviderCDC(this);
       }

       /// public methods.
       internal PnPSyncItemProviderCDC ItemsProvider
       {
           get { return m_itemsprovider; }
       }

       /// <summary>
       /// need to detect if any metadata is changed
       /// </summary>
       internal bool MetadataChanged
       {
           // Only reports whether any CDC row exists in the window; an empty window or a non-SQL
           // Server connection counts as "no change".
           get
           {
               SqlConnection conn = Database.DBEngine.Connection as SqlConnection;
               if (conn == null)
               {
                   return false;
               }

               try
               {
                   // All-changes query on the PnPDatabase capture instance, typed as Table with a
                   // null key, so no order by clause is added even though bOrderBy is true:
                   // "select __$operation, ct.* from cdc.fn_cdc_get_all_changes_dbo_PnPDatabase
                   // (…) ct".
                   string cmdtxt0 = MakeChangedDataSelectCommand("PnPDatabase", PnPSyncObjectType.Table, CDCChanges.All, null, true);

                   // Log the command
                   PnPDbReplicator.Log(LogLevel.Debug, cmdtxt0);

                   // A single Read is enough to answer; the reader is disposed without reading
                   // further rows.
                   using (SqlCommand cmd = new SqlCommand(cmdtxt0, conn, m_trans as SqlTransaction))
                   using (SqlDataReader reader = cmd.ExecuteReader())
                   {
                       // we just need to detect is any changes
                       // here detect is any more LSN generated between $from_lsn to $to_lsn
                       if (reader.Read())
                       {
                           return true;
                       }
                   }
               }
               catch (SqlException e) when (e.Number == EmptyWindowError) { }
               catch (Exception e)
               {
                   // The exception is logged and then rethrown with its original stack.
                   PnPDbReplicator.LogException(e);
                   throw;
               }

               return false;
           }
       }


       /// <summary>
       /// process the changed Metadata data,
       /// create the batch items list for synchronization
       /// return the list of all the column names that are changed
       /// </summary>
       public PnPSyncData[] SelectChangedMetadata(string MTableName, string[] key)
       {
           // Replaced below by the collected list; the caller gets a zero-length array, never
           // null, when nothing changed.
           PnPSyncData[] retitems = new PnPSyncData[0];

           List<PnPSyncData> changelst = new List<PnPSyncData>();
           
           // process the changed table data here

           // in case there is no changes at all
           string cmdtxt1 = MakeChangedDataSelectCommand(MTableName, PnPSyncObjectType.Table, CDCChanges.Net, key, true);
           // Failures inside ProcessChangedMetadata are logged and passed on to the caller.
           ProcessChangedMetadata(cmdtxt1, changelst, MTableName, key);

           // Rows arrive ordered by the key columns, because the Table query adds an order by
           // built from key when bOrderBy is true.
           retitems = changelst.ToArray();

           return retitems;
       }

        /// <summary>
        /// process the changed Table data,
        /// create the batch items list for synchronization
        /// return the list of all the column names that are changed
        /// </summary>
        public PnPSyncData[] SelectChangedTableData()
        {
            PnPSyncData[] retitems = new PnPSyncData[0];

            List<PnPSyncData> changelst = new List<PnPSyncData>();
                
            //  process the changed table data here

            // in case there is no changes at all
            string cmdtxt1 = MakeChangedDataSelectCommand("PnPBase", PnPSyncObjectType.Component, CDCChanges.Net, null, false);
            // Net changes of the PnPBase capture instance, typed as components and left unordered
            // in SQL; ProcessChangedData sorts them by SyncId before adding them.
            ProcessChangedData(cmdtxt1, changelst, PnPSyncObjectType.Component);

            retitems = changelst.ToArray();

            return retitems;
        }

        /// <summary>
        /// process the changed data of all the relationship tables
        /// </summary>
        public PnPSyncData[] SelectChangedRelationshipData()
        {
            PnPSyncData[] retitems = new PnPSyncData[0];
            List<PnPSyncData> changelst = new List<PnPSyncData>();

            // process the changed table data here

            // in case there is no changes at all
            string cmdtxt1 = MakeChangedRelationshipDataSelectCommand();

            // one shot
            ProcessChangedData(cmdtxt1, changelst, PnPSyncObjectType.Relationship);

            // Relationship changes of every type come back in one array, sorted together by
            // SyncId.
            retitems = changelst.ToArray();

            return retitems;
        }

        /// <summary>
        /// Joins one net-changes query per relationship type with "union all". Each part is built
        /// with bOrderBy false, because SQL Server rejects order by inside a union member. Example:
        /// types A and B give "select … from cdc.fn_cdc_get_net_changes_dbo_A (…) ct  union all
        /// select … dbo_B (…) ct ". With no relationship types, or a non-SQL connection (every part
        /// empty), the result is an empty string, which ProcessChangedData treats as nothing to
        /// read.
        /// </summary>
        private string MakeChangedRelationshipDataSelectCommand()
        {
            StringBuilder sb = new StringBuilder(1024);
            foreach (PnPRelationshipType relt in Database.RelationshipTypes)
            {
                // The separator goes only between parts, so no leading "union all".
                if (sb.Length != 0)
                {
                    sb.Append(" union all ");
                }
                string cmdtxt = MakeChangedDataSelectCommand(relt.Name, PnPSyncObjectType.Relationship, CDCChanges.Net, null, false);
                sb.Append(cmdtxt);
            }
            return sb.ToString();
        }


        /// <summary>
        /// process the changed Tag data,
        /// create the batch items list for synchronization
        /// return the list of all the column names that are changed
        /// </summary>
        public PnPSyncData[] SelectChangedTagData()
        {
            List<PnPSyncData> changelst = new List<PnPSyncData>();

            // get the select command to retrieve changed data
            string cmdtxt = MakeChangedTagsSelectCommand();

            // Each changed tag becomes a PnPTagSyncId, in tag name order from the query.
            ProcessChangedTags(cmdtxt, changelst);

            return changelst.ToArray();
        }

        /// <summary>
        /// Chooses the CDC function family from changes and the column list from type, appending
        /// name as the capture-instance suffix (dbo_ plus name). Component and Relationship queries
        /// return the five fixed columns that ProcessChangedData reads by position; Table queries
        /// return all captured columns for reading by name. Returns an empty string for a non-SQL
        /// connection.
        /// </summary>
        private string MakeChangedDataSelectCommand(string name, PnPSyncObjectType type, CDCChanges changes, string[] key, bool bOrderBy)
        {
            SqlConnection conn = Database.DBEngine.Connection as SqlConnection;
            if (conn == null)
            {
                return string.Empty;
            }

            // start time
            DateTime starttime = m_from_time;

            // return value
            string cmdtxt = string.Empty;

            // build the sql query from net changes
            string stdname = string.Empty;
            // Net changes give one row per changed source row with its final operation; all
            // changes give one row per individual change.
            if (changes == CDCChanges.Net)
            {
                stdname = "cdc.fn_cdc_get_net_changes_dbo_";
            }
            else if (changes == CDCChanges.All)
            {
                stdname = "cdc.fn_cdc_get_all_changes_dbo_";
            }

            // IF object type is Component, build custom sql
            /* 
                select __$operation,PnPId, PnPClassName,PnPGuid,PnPTimestamp from 
                cdc.fn_cdc_get_net_changes_dbo_PnPComponents ($from_lsn2, $to_lsn2, N'all') ct order by PnPGuid, __$operation 
            */

            string leftstr = string.Format("[sys].[fn_cdc_increment_lsn]([sys].[fn_cdc_map_time_to_lsn]('largest less than or equal','{0}'))",
                                            PnPDbReplicator.DatetimeToLiteral(starttime));

            // The start is the largest LSN at or before m_from_time, incremented by one; the end
            // is the largest LSN at or before m_to_time. Changes committed at the start time
            // itself are left out and those at the end time are included, so consecutive windows
            // that share a boundary read no change twice.
            string rightstr = string.Format("[sys].[fn_cdc_map_time_to_lsn]('largest less than or equal','{0}')",
                                            PnPDbReplicator.DatetimeToLiteral(m_to_time));

            // The column order operation, PnPId, class name, guid, timestamp must match the
            // positional reads in ProcessChangedData.
            if (type == PnPSyncObjectType.Component)
            {
                // pnp base
                cmdtxt = string.Format("select __$operation,PnPId, PnPClassName,PnPGuid,PnPTimestamp from {0}{1} ({2}, {3}, N'all') ct ",
                                        stdname, name, leftstr, rightstr);
                if (bOrderBy)
                {
                    cmdtxt += "order by PnPGuid asc";
                }

            }

            if (type == PnPSyncObjectType.Relationship)
            {
                 // The relationship name serves both as the function suffix and as a string
                 // literal standing in for the class name. For example, name X gives "select
                 // __$operation,PnPId,'X' as PnPClassName,… from cdc.fn_cdc_get_net_changes_dbo_X
                 // (…) ct ".
                 cmdtxt = string.Format("select __$operation,PnPId,'{1}' as PnPClassName,PnPGuid,PnPTimestamp from {0}{1} ({2}, {3}, N'all') ct ",
                                        stdname, name, leftstr, rightstr);
                 if (bOrderBy)
                 {
                     cmdtxt += "order by PnPGuid asc";
                 }
            }

            // metadata, use the orginal sql
            if (type == PnPSyncObjectType.Table)
            {
                // system table and other tables
                StringBuilder orderby = new StringBuilder(256);
                // An order by clause is added only when a key is given and ordering is requested.
                // Key {"T","C"} gives " order by [T] asc,[C] asc".
                if ((key != null) & bOrderBy)
                {
                    orderby.Append(" order by ");
                    bool bfirst = false;
                    foreach (string col in key)
                    {
                        // The flag turns true after the first column, so a comma goes before every
                        // column but the first.
                        if (bfirst)
                        {
                            orderby.Append(",");
                        }
                        orderby.Append(string.Format("[{0}] asc", col));  
                        bfirst = true;
                    }
                }

                // The order by text starts with a space, so appending it directly after "ct" still
                // forms valid SQL; it is empty when there is no key.
                cmdtxt = string.Format("select __$operation, ct.* from {0}{1} ({2},{3}, N'all') ct{4}",
                                        stdname, name, leftstr, rightstr, orderby.ToString()
                                        );
            }

            return cmdtxt;
        }

        /// <summary>
        /// Unlike MakeChangedDataSelectCommand, this resolves the window LSNs with separate round
        /// trips through m_trans at build time and embeds them as hex literals, so building the
        /// command already queries the server.
        /// </summary>
        private string MakeChangedTagsSelectCommand()
        {
            SqlConnection conn = Database.DBEngine.Connection as SqlConnection;
            if (conn == null)
            {
                return string.Empty;
            }
           
            // start time
            DateTime starttime = m_from_time;

            // return value
            string cmdtxt = string.Empty;

            // system table and other tables
            byte[] from_lsnbk = PnPDbReplicator.CDCMapTimeToLsn(conn, m_trans, starttime, "largest less than or equal");
            // Incrementing the start LSN excludes changes at the start time, the same window rule
            // used by the other queries.
            byte[] from_lsn = PnPDbReplicator.CDCIncrementLsn(conn, m_trans, from_lsnbk);
            byte[] to_lsn = PnPDbReplicator.CDCMapTimeToLsn(conn, m_trans, m_to_time, "largest less than or equal");
            // from cdc table
            cmdtxt = string.Format("select __$operation,PnPId,[RowId],[Tag] from cdc.fn_cdc_get_net_changes_dbo_PnPTagRegistry ({0},{1},N'all') ct order by [Tag] asc",
                                    PnPDbReplicator.BytesToHexLiteral(from_lsn), PnPDbReplicator.BytesToHexLiteral(to_lsn));
      
            return cmdtxt;
        }

        /// <summary>
        /// Reads the five-column rows produced for components and relationships, by position: int
        /// operation, bigint PnPId, string class name, guid and bigint timestamp. A column of
        /// another SQL type makes the typed getter throw, and the error is logged and rethrown. The
        /// __$operation number is cast directly to PnPChangeDataOp, so the enum's numbers are what
        /// give it meaning.
        /// </summary>
        public void ProcessChangedData(string cmdtxt, List<PnPSyncData> lst, PnPSyncObjectType type)
        {
            SqlConnection conn = Database.DBEngine.Connection as SqlConnection;
            if (conn == null)
            {
                return;
            }

            // Rows are gathered here and added to lst only after the reader finishes, sorted by
            // SyncId, so a failure partway through leaves lst unchanged.
            List<PnPSyncData> items = new List<PnPSyncData>();

            // An empty command (non-SQL connection, or no relationship types) returns before any
            // query runs.
            if (string.IsNullOrEmpty(cmdtxt))
            {
                return;
            }

            try
            {
                // Log the command
                PnPDbReplicator.Log(LogLevel.Debug, cmdtxt);

                using (SqlCommand cmd = new SqlCommand(cmdtxt, conn, m_trans as SqlTransaction))
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int opindex = reader.GetInt32(0);
                        long rowid = reader.GetInt64(1);
                        string pnpclass = reader.GetString(2);
                        Guid guid = reader.GetGuid(3);
                        long timestamp = reader.GetInt64(4);
                        // PnPId is read as a long but narrowed to int for the sync id.
                        PnPSyncDbId syncid = new PnPSyncDbId(pnpclass, type, guid, (int)rowid);
                        // PnPTimestamp is taken as DateTime ticks; a value outside DateTime's
                        // range throws, and the catch below logs and rethrows it.
                        PnPSyncData syncdata = new PnPSyncData(syncid, new DateTime(timestamp),
                                                                (PnPChangeDataOp)opindex);

                        items.Add(syncdata);
                    }
                }
                // always use the primary key to do ordering

                // sort here by guid
                lst.AddRange(items.OrderBy(f => f.SyncId));
             }
             catch (SqlException e) when (e.Number == EmptyWindowError) { }
             catch (Exception e)
             {
                 PnPDbReplicator.LogException(e);
                 throw;
             }
        }

        // mostly for metadata changes
        public void ProcessChangedMetadata(string cmdtxt, List<PnPSyncData> lst, string mtabname, string[] key)
        {
            // Unlike ProcessChangedData, this adds each row to lst as it is read, so a failure
            // partway through leaves the rows read so far in the caller's list. The timestamp of
            // every change is the time it is read (DateTime.Now), not a stored value.
            SqlConnection conn = Database.DBEngine.Connection as SqlConnection;
            if (conn == null)
            {
                return;
            }

            try
            {
                // Log the command
                PnPDbReplicator.Log(LogLevel.Debug, cmdtxt);

                using (SqlCommand cmd = new SqlCommand(cmdtxt, conn, m_trans as SqlTransaction))
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // get the key of the metadata
                        List<object> colvals = new List<object>();
                        // Every key column must be present in the result row. A null key throws
                        // here, and the catch below logs it and passes it on.
                        foreach (string col in key)
                        {
                            // The values are kept as the reader returns them, so a NULL key column
                            // goes into the id as DBNull.Value.
                            colvals.Add(reader[col]);
                        }

                        int opindex = reader.GetInt32(0);
                        // The id is the captured table name plus the key values in key order,
                        // which GetMetadataItem later reads by position.
                        PnPMetadataSyncId syncId = new PnPMetadataSyncId(mtabname, colvals.ToArray());

                        PnPSyncData change = new PnPSyncData(syncId,
                                                             DateTime.Now,
                                                             (PnPChangeDataOp)opindex);

                        lst.Add(change);
                    }
                }
            }
            catch (SqlException e) when (e.Number == EmptyWindowError) { }
            catch (Exception e)
            {
                PnPDbReplicator.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Reads, by position, an int operation, a bigint registry PnPId, an int referenced RowId
        /// and a string Tag. Rows are added to lst as they are read, in tag order, and each gets
        /// its timestamp from the time of reading.
        /// </summary>
        public void ProcessChangedTags(string cmdtxt, List<PnPSyncData> lst)
        {
            SqlConnection conn = Database.DBEngine.Connection as SqlConnection;
            if (conn == null)
            {
                return;
            }

            try
            {
                // Log the command
                PnPDbReplicator.Log(LogLevel.Debug, cmdtxt);

                using (SqlCommand cmd = new SqlCommand(cmdtxt, conn, m_trans as SqlTransaction))
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int opindex = reader.GetInt32(0);
                        long tagrowid = reader.GetInt64(1);
                        // RowId is read with GetInt32, while PnPId is read with GetInt64, so the
                        // two columns must be int and bigint respectively.
                        int rowid = reader.GetInt32(2);
                        string tag = reader.GetString(3);

                        PnPTagSyncId syncId = new PnPTagSyncId(tag, tagrowid, rowid);
                        PnPSyncData change = new PnPSyncData(syncId,
                                                             DateTime.Now,
                                                            (PnPChangeDataOp)opindex);

                        lst.Add(change);
                    }
                }
            }
            catch (SqlException e) when (e.Number == EmptyWindowError) { }
            catch (Exception e)
            {
                PnPDbReplicator.LogException(e);
                throw;
            }
        }

       #region utility

       /// <summary>
       /// The cached PnPTagSyncId is itself the sync item. Null means only that the tag is not
       /// cached, not that the registry lacks it, so only tags loaded by PreloadTags or added by
       /// InsertTag are found.
       /// </summary>
       internal IPnPSyncItem GetTagItem(PnPTagSyncId tagsyncid)
       {
            // first get from the cache
            PnPTagSyncId item = null;
            if (m_tagCache.TryGetValue(tagsyncid.Tag, out item))
            {
                // found in cache
                return item;
            }

            return null;
       }

       // insert the tag into the table, remove the cache, and possible others
       internal void InsertTag(PnPTagSyncId tagsyncid)
       {
           // When the mapped id is -1, no row is added and the cache is left unchanged.
           int refrowid = GetMappedId(tagsyncid.RefRowId);
           if (refrowid != -1)
           {
               PnPTable t = Database.Tables["PnPTagRegistry"];

               PnPRow r = t.NewRow();
               r["Tag"] = tagsyncid.Tag;
               r["RowId"] = refrowid;

               // The cache entry is built after the row is added, so that it records the new row's
               // RowId with the mapped referenced row id; it replaces any entry for the same tag.
               t.Rows.Add(r);

               // update the cache
               m_tagCache[tagsyncid.Tag] = new PnPTagSyncId(tagsyncid.Tag, r.RowId, refrowid);
           }
       }

       /// <summary>
       /// Deletes only tags present in the cache, locating the row by the cached RowId rather than
       /// the incoming one. If that row is not found, the cache entry is kept.
       /// </summary>
       internal void DeleteTag(PnPTagSyncId tagsyncid)
       {
            PnPTagSyncId tag = null;
            if (m_tagCache.TryGetValue(tagsyncid.Tag, out tag))
            {
                PnPTable t = Database.Tables["PnPTagRegistry"];

                //  find the row by row id
                PnPRow r = t.Rows.Find((int)tag.RowId);
                if (r != null)
                {
                    r.Delete();

                    m_tagCache.Remove(tagsyncid.Tag);
                }
            }
       }

        /// <summary>
        /// Locates the row by the incoming RowId without consulting the cache. After the delete,
        /// the loop checks whether any cached value has that RowId and, if so, removes the entry
        /// keyed by the incoming tag name.
        /// </summary>
        internal void DeleteTagById(PnPTagSyncId tagid)
        {
            PnPTable t = Database.Tables["PnPTagRegistry"];

            //  find the row by row id
            PnPRow r = t.Rows.Find((int)tagid.RowId);
            if (r != null)
            {
                r.Delete();

                foreach (KeyValuePair<string, PnPTagSyncId> kv in m_tagCache)
                {
                    if (kv.Value != null && kv.Value.RowId == tagid.RowId)
                    {
                        m_tagCache.Remove(tagid.Tag);
                        // Stopping right after the Remove keeps the loop from advancing an
                        // enumerator over a dictionary that has just changed, which would throw.
                        break;
                    }
                }
            }
        }

       /// <summary>
       /// Branches on the captured table name, compared case-insensitively, and reads the key by
       /// position: PnPTables [table]; PnPProperties [table, column]; PnPTableAttributes [table,
       /// attribute]; PnPColumnAttributes [table, column, attribute]. It returns null when the
       /// table, or for properties the column, is missing locally, and also for any other table
       /// name. Key values that are not strings become null through the as casts.
       /// </summary>
       internal IPnPSyncItem GetMetadataItem(PnPMetadataSyncId syncId)
       {
           // 1. get the metadata based on table type and metadata type
           // 2. check if the metadata exists to the database, if not return null

           if (string.Compare(syncId.TableName, "PnPTables", StringComparison.OrdinalIgnoreCase) == 0)
           {
               string tabname = syncId.Key[0] as string;
               if (Database.Tables.Contains(tabname))
               {
                   PnPTable t = Database.Tables[tabname];
                   return new PnPMetadataTableSyncItem(syncId, t);
               }
           }
           else if (string.Compare(syncId.TableName, "PnPProperties", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string tabname = syncId.Key[0] as string;
                string colname = syncId.Key[1] as string;
                if (Database.Tables.Contains(tabname))
                {
                    PnPTable t = Database.Tables[tabname];
                    if (t.Columns.Contains(colname))
                    {
                        return new PnPMetadataColumnSyncItem(syncId, t.Columns[colname]);
                    }
                }
            }
            else if (string.Compare(syncId.TableName, "PnPTableAttributes", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string tabname = syncId.Key[0] as string;
                string attrname = syncId.Key[1] as string;
                if (Database.Tables.Contains(tabname))
                {
                    PnPTable t = Database.Tables[tabname];
                    string attrtype = t.GetTableAttributeType(attrname);
                    string attrvalue = t.GetTableAttributeValue(attrname);
                    return new PnPMetadataTableAttrSyncItem(syncId, attrtype, attrvalue);
                }
            }
            else if (string.Compare(syncId.TableName, "PnPColumnAttributes", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string tabname = syncId.Key[0] as string;
                string colname = syncId.Key[1] as string;
                string attrname = syncId.Key[2] as string;
                if (Database.Tables.Contains(tabname))
                {
                    PnPTable t = Database.Tables[tabname];
                    string attrvalue = t.GetColumnAttribute(colname, attrname);
                    return new PnPMetadataColumnAttrSyncItem(syncId, attrvalue);
                }
            }

            return null;
        }

        /// <summary>
        /// Removes depth-first, so derived tables go before their base. For example, if A has
        /// derived B and B has derived C, the order is C, B, A. A name not present locally is
        /// ignored.
        /// </summary>
        internal void DeleteTableAndDerived(string tabname)
        {
            if (Database.Tables.Contains(tabname))
            {
                PnPTable t = Database.Tables[tabname];
                if (t.HasDerivedTables)
                {
                    foreach (string derivedtabname in t.DerivedTables)
                    {
                        DeleteTableAndDerived(derivedtabname);
                    }
                }
                Database.Tables.Remove(tabname);
            }
        }

        /// <summary>
        /// Copies a table from another database. Missing base tables are added recursively first,
        /// so the base lookup below succeeds. For example, if the source chain is C→B→A and only A
        /// exists locally, AddTable(C) first calls AddTable(B), which finds A, creates B, and then
        /// C is created. A table that already exists is left as it is, columns included.
        /// </summary>
        internal void AddTable(PnPTable stab)
        {
            if (Database.Tables.Contains(stab.Name))
                return;

            if (stab != null && !Database.Tables.Contains(stab.BaseTableName))
            {
                PnPDatabase db = stab.Database;
                PnPTable basetab = db.Tables[stab.BaseTableName];
                AddTable(basetab);
            }

            // add basetable
            PnPTable bt = Database.Tables[stab.BaseTableName];
            PnPTable newt = new PnPTable(stab.Name, bt, stab.IsAbstract);
            foreach (PnPColumn col in stab.Columns)
            {
                PnPColumn newcol = (PnPColumn)col.Clone();
                newt.Columns.Add(newcol);
            }
            Database.Tables.Add(newt);
        }

        /// <summary>
        /// Looks up the local table by the source column's table name. Nothing happens if that
        /// table is missing or already has the column, so inserting the same column twice adds it
        /// once.
        /// </summary>
        private void AddColumn(PnPColumn col)
        {
            if (Database.Tables.Contains(col.Table.Name))
            {
                PnPTable t = Database.Tables[col.Table.Name];
                if (!t.Columns.Contains(col.Name))
                {
                    PnPColumn newcol = (PnPColumn)col.Clone();
                    t.Columns.Add(newcol);
                }
            }
        }

        private void DeleteColumn(string tabname, string colname)
        {
            if (Database.Tables.Contains(tabname))
            {
                PnPTable t = Database.Tables[tabname];
                if (t.Columns.Contains(colname))
                {
                    t.Columns.Remove(colname);
                }
            }
        }

        /// <summary>
        /// Does nothing when the table is missing. Note that the callee takes the value before the
        /// type.
        /// </summary>
        private void SetTableAttribute(string tabname, string attrname, string atype, string val)
        {
            if (Database.Tables.Contains(tabname))
            {
                PnPTable t = Database.Tables[tabname];
                t.SetTableAttribute(attrname, val, atype);
            }
        }

        private void SetColumnAttribute(string tabname, string colname, string attrname, string val)
        {
            if (Database.Tables.Contains(tabname))
            {
                PnPTable t = Database.Tables[tabname];
                t.SetColumnAttribute(colname, attrname, val);
            }
        }
      
        /// <summary>
        /// Only table deletes (with their derived tables) and column deletes change anything;
        /// deleting a table or column attribute has no effect here.
        /// </summary>
        internal void DeleteMetadataItem(PnPMetadataSyncId syncId)
        {
            // Table scope has to remove the derived table
            if (string.Compare(syncId.TableName, "PnPTables", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string tabname = syncId.Key[0] as string;
                DeleteTableAndDerived(tabname);
            }

            if (string.Compare(syncId.TableName, "PnPProperties", StringComparison.OrdinalIgnoreCase) == 0)
            {
                string tabname = syncId.Key[0] as string;
                string colname = syncId.Key[1] as string;
                DeleteColumn(tabname, colname);
            }
        }

        /// <summary>
        /// Only attribute items are applied, and the values come from src; table and column items
        /// pass through without any change.
        /// </summary>
        internal void UpdateMetadataItem(PnPMetadataSyncItem src, PnPMetadataSyncItem dst)
        {
            if (src is PnPMetadataTableAttrSyncItem)
            {
                PnPMetadataTableAttrSyncItem i = (src as PnPMetadataTableAttrSyncItem);
                SetTableAttribute(i.Table, i.Name, i.AType, i.Value);
            }
            if (src is PnPMetadataColumnAttrSyncItem)
            {
                PnPMetadataColumnAttrSyncItem i = (src as PnPMetadataColumnAttrSyncItem);
                SetColumnAttribute(i.Table, i.Column, i.Name, i.Value);
            }
        }

        /// <summary>
        /// For attribute items an insert is the same as an update. The returned id is src's own
        /// SyncId, so the id is unchanged by the insert.
        /// </summary>
        internal PnPSyncId InsertMetadataItem(PnPMetadataSyncItem src)
        {
            if (src is PnPMetadataTableSyncItem)
            {
                // add a new table
                PnPMetadataTableSyncItem item = (src as PnPMetadataTableSyncItem);
                AddTable(item.Table);

            }
            else if (src is PnPMetadataColumnSyncItem)
            {
                PnPMetadataColumnSyncItem item = (src as PnPMetadataColumnSyncItem);
                AddColumn(item.Column);
            }
            else if (src is PnPMetadataTableAttrSyncItem)
            {
                PnPMetadataTableAttrSyncItem item = (src as PnPMetadataTableAttrSyncItem);
                SetTableAttribute(item.Table, item.Name, item.AType, item.Value);
            }
            else if (src is PnPMetadataColumnAttrSyncItem)
            {
                PnPMetadataColumnAttrSyncItem item = (src as PnPMetadataColumnAttrSyncItem);
                SetColumnAttribute(item.Table, item.Column, item.Name, item.Value);
            }

            return src.SyncId;
        }
        #endregion

        #region cache

        /// <summary>
        /// A null or empty id array skips the preload.
        /// </summary>
        internal void PreloadLocalCache(PnPRowIdArray rowids)
        {
            if (rowids != null && rowids.Count > 0)
            {
                Database.PreloadRows(rowids);
            }
        }

        /// <summary>
        /// An empty collection skips loading, a null one loads the whole registry, and otherwise
        /// tags are loaded in batches of 100. For example, 250 tags give CacheTags(0,100),
        /// (100,200) and (200,300); the last batch stops at 250.
        /// </summary>
        internal void PreloadTags(StringCollection tags)
        {
            if (tags != null && tags.Count == 0)
            {
                // no need to perload tag
                return;
            }
            // preload them
            if (tags == null)
            {
                CacheAllTags();
            }
            else
            {
                for (int i = 0; i < tags.Count; i += 100)
                {
                    CacheTags(tags, i, i + 100);
                }
            }
        }

        /// <summary>
        /// Requires start &lt; tags.Count: with no tags in range the builder stays null and
        /// building the query throws. PreloadTags only calls it with a valid start.
        /// </summary>
        private void CacheTags(StringCollection tags, int start, int end)
        {
            SqlConnection conn = Database.DBEngine.Connection as SqlConnection;
            if (conn == null)
            {
                return;
            }

            // Use tagregistry index to improve query speed
            StringBuilder sb = null;
            List<SqlParameter> parms = new List<SqlParameter>();

            for (int i = start; i < Math.Min(end, tags.Count); i++)
            {
                if (sb == null)
                {
                    sb = new StringBuilder(1024);
                }
                else
                {
                    sb.Append(",");
                }
                // Parameter names are numbered from the batch start, so tags[100] in the second
                // batch becomes @tag0. A null tag is sent as DBNull, which matches no row in an IN
                // list.
                string pname = string.Format("@tag{0}", i - start);
                sb.Append(pname);
                parms.Add(new SqlParameter(pname, (object)tags[i] ?? DBNull.Value));
            }
            string cmdtxt = string.Format("select PnPId,Tag,RowId from dbo.PnPTagRegistry where Tag in ({0})",
                                            sb.ToString());

            using (Swatch s = new Swatch(string.Format("preload tags <{0}>", cmdtxt)))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdtxt, conn, m_trans as SqlTransaction))
                    {
                        cmd.Parameters.AddRange(parms.ToArray());
                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                long tagrowid = reader.GetInt64(0);
                                string tag = reader.GetString(1);
                                int rowid = reader.GetInt32(2);
                                PnPTagSyncId syncid = new PnPTagSyncId(tag, tagrowid, rowid);

                                // Rows with the same tag name, ignoring case, overwrite one
                                // another, so the last one read wins.
                                m_tagCache[tag] = syncid;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    PnPDbReplicator.LogException(e);
                    throw e;
                }
            }
        }

        /// <summary>
        /// Loads every registry row into the cache in one query, with the same overwrite rule as
        /// CacheTags.
        /// </summary>
        private void CacheAllTags()
        {
            SqlConnection conn = Database.DBEngine.Connection as SqlConnection;
            if (conn == null)
            {
                return;
            }

            string cmdtxt = "select PnPId,Tag,RowId from dbo.PnPTagRegistry";

            using (Swatch s = new Swatch(string.Format("preload all tags <{0}>", cmdtxt)))
            {
                try
                {
                    using (SqlCommand cmd = new SqlCommand(cmdtxt, conn, m_trans as SqlTransaction))
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            long tagrowid = reader.GetInt64(0);
                            string tag = reader.GetString(1);
                            int rowid = reader.GetInt32(2);
                            PnPTagSyncId syncid = new PnPTagSyncId(tag, tagrowid, rowid);

                            m_tagCache[tag] = syncid;
                        }
                    }
                }
                catch (Exception e)
                {
                    PnPDbReplicator.LogException(e);
                    throw e;
                }
            }
        }

        #endregion


    }
}
