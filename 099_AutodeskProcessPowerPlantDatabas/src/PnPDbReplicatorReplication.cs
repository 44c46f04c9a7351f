using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.Synchronization;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    /// <summary>
    /// Replicates one client database with its master. The client database names its master, and
    /// the capture times up to which both were last synchronized, in its PnPSyncDatabaseLinks
    /// table. Each Run takes the master's tlock row, finds the change data capture window of each
    /// side, merges the changes of the window (the master wins a clash), accepts both databases and
    /// records the new window ends.
    /// </summary>
    public class PnPDbReplicator
    {
        /// <summary>
        /// The client's table holding its master link and sync times.
        /// </summary>
        public const string SyncLinksTable = "PnPSyncDatabaseLinks";

        private ReplicationInstance m_instance;

        /// <summary>
        /// Opens the instance's client database to find its master. A side that cannot be reached
        /// stays null, and is reported as offline.
        /// </summary>
        public PnPDbReplicator(ReplicationInstance instance)
        {
            m_instance = instance;
            try
            {
                using (PnPDatabase client = PnPDatabase.Open(instance.DbLink))
                {
                    ClientLink = instance.DbLink;
                    SyncDatabaseLink sync = ReadSyncDatabaseLink(client);
                    if (sync != null)
                    {
                        MasterLink = sync.DatabaseLink;
                    }
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        public PnPDatabaseLink MasterLink { get; private set; }

        public PnPDatabaseLink ClientLink { get; private set; }

        public ReplicationInstance Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// One synchronization of the client with its master. Failures are logged, not thrown.
        /// </summary>
        public void Run()
        {
            if (MasterLink == null || ClientLink == null)
            {
                Log(LogLevel.Warn, "Replication skipped: the master or the client is offline");
                return;
            }
            try
            {
                using (PnPDatabase master = PnPDatabase.Open(MasterLink))
                using (PnPDatabase client = PnPDatabase.Open(ClientLink))
                {
                    SyncDatabaseLink sync = ReadSyncDatabaseLink(client);

                    AcquireLock lockTask = new AcquireLock(master, MakeConnectionString(ClientLink, true, true));
                    lockTask.Execute();
                    if (!lockTask.Acquired)
                    {
                        Log(LogLevel.Warn, "Replication skipped: the master's synchronization lock was not acquired");
                        return;
                    }
                    try
                    {
                        FindCollectionBoundaries masterWindow = new FindCollectionBoundaries(master, sync.MasterTime, true);
                        FindCollectionBoundaries clientWindow = new FindCollectionBoundaries(client, sync.ClientTime, true);
                        masterWindow.Execute();
                        clientWindow.Execute();

                        PnPSyncProviderCDC server = new PnPSyncProviderCDC(master, new ReplXLateProvider(), master.DBEngine.Transaction, masterWindow.StartTime, masterWindow.EndTime);
                        PnPSyncProviderCDC local = new PnPSyncProviderCDC(client, new ReplXLateProvider(), client.DBEngine.Transaction, clientWindow.StartTime, clientWindow.EndTime);

                        PnPSyncAgentCDC agent = new PnPSyncAgentCDC(PnPSyncDirection.PNP_SYNC_DIR_MERGE, PnPSyncConflictResolution.ServerWins);
                        agent.ConflictResolver = new PnPConflictResolverCDC(PnPSyncDirection.PNP_SYNC_DIR_MERGE, PnPSyncConflictResolution.ServerWins);
                        agent.ServerProvider = server;
                        agent.ClientProvider = local;
                        using (Swatch s = new Swatch("Synchronize"))
                        {
                            agent.Synchronize();
                        }

                        sync.MasterTime = masterWindow.EndTime;
                        sync.ClientTime = clientWindow.EndTime;
                        sync.LastRun = DateTime.Now;
                        if (agent.HasServerChanges) sync.MasterSync++;
                        if (agent.HasClientChanges) sync.ClientSync++;
                        WriteSyncDatabaseLink(client, sync);

                        new AcceptChanges(client).Execute();
                        new AcceptChanges(master).Execute();
                        Log(LogLevel.Info, string.Format("Replicated {0} with {1}", MakeConnectionString(ClientLink, true, true), MakeConnectionString(MasterLink, true, true)));
                    }
                    finally
                    {
                        lockTask.ReleaseLock();
                    }
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        #region replica creation

        /// <summary>
        /// Progress messages while a replica is created.
        /// </summary>
        public static event EventHandler<ReplicatonCreationProgressEventArgs> CreationProgress;

        /// <summary>
        /// Creates the client database as a copy of the master, with the tlock table on the master
        /// and the master link and start times recorded in the client. The client must not exist.
        /// </summary>
        public static void CreateReplica(PnPDatabaseLink master, PnPDatabaseLink client)
        {
            ReportProgress(string.Format("Opening master {0}", MakeConnectionString(master, true, true)));
            using (PnPDatabase masterDb = PnPDatabase.Open(master))
            {
                DateTime masterTime = GetServerTime(masterDb);
                SyncLock.AddLockTable(SyncLock.GetSqlConnection(masterDb), masterDb.DBEngine.Transaction as SqlTransaction);

                ReportProgress(string.Format("Copying to client {0}", MakeConnectionString(client, true, true)));
                using (PnPDatabase clientDb = PnPDatabase.CreateCopy(client, masterDb))
                {
                    DateTime now = DateTime.Now;
                    WriteSyncDatabaseLink(clientDb, new SyncDatabaseLink(Guid.NewGuid(), master, masterTime, GetServerTime(clientDb), now, now, 0, 0));
                    clientDb.AcceptChanges();
                }
            }
            ReportProgress("Replica created");
        }

        private static void ReportProgress(string msg)
        {
            Log(LogLevel.Debug, msg);
            EventHandler<ReplicatonCreationProgressEventArgs> handler = CreationProgress;
            if (handler != null)
            {
                handler(null, new ReplicatonCreationProgressEventArgs(msg));
            }
        }

        #endregion

        #region sync links

        /// <summary>
        /// The client's master link and sync state, or null when the database is no replica.
        /// </summary>
        public static SyncDatabaseLink ReadSyncDatabaseLink(PnPDatabase client)
        {
            if (!client.Tables.Contains(SyncLinksTable))
            {
                return null;
            }
            PnPRow[] rows = client.Tables[SyncLinksTable].Select();
            if (rows.Length == 0)
            {
                return null;
            }
            PnPRow r = rows[0];
            PnPDatabaseLink master;
            using (StringReader reader = new StringReader((string)r["MasterLink"]))
            {
                master = (PnPDatabaseLink)s_linkSerializer.Deserialize(reader);
            }
            return new SyncDatabaseLink(r.RowGuid, master, (DateTime)r["MasterTime"], (DateTime)r["ClientTime"],
                (DateTime)r["Created"], (DateTime)r["LastRun"], (int)r["MasterSync"], (int)r["ClientSync"]);
        }

        /// <summary>
        /// Records the master link and sync state in the client, adding the table on first use.
        /// </summary>
        public static void WriteSyncDatabaseLink(PnPDatabase client, SyncDatabaseLink sync)
        {
            if (!client.Tables.Contains(SyncLinksTable))
            {
                PnPTable t = new PnPTable(SyncLinksTable);
                t.Columns.Add(new PnPColumn("MasterLink", typeof(string), 0));
                t.Columns.Add(new PnPColumn("MasterTime", typeof(DateTime), 0));
                t.Columns.Add(new PnPColumn("ClientTime", typeof(DateTime), 0));
                t.Columns.Add(new PnPColumn("Created", typeof(DateTime), 0));
                t.Columns.Add(new PnPColumn("LastRun", typeof(DateTime), 0));
                t.Columns.Add(new PnPColumn("MasterSync", typeof(int), 0));
                t.Columns.Add(new PnPColumn("ClientSync", typeof(int), 0));
                client.Tables.Add(t);
            }
            PnPTable table = client.Tables[SyncLinksTable];
            PnPRow[] rows = table.Select();
            PnPRow r = rows.Length > 0 ? rows[0] : table.NewRow();
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                s_linkSerializer.Serialize(writer, sync.DatabaseLink);
                r["MasterLink"] = writer.ToString();
            }
            r["MasterTime"] = sync.MasterTime;
            r["ClientTime"] = sync.ClientTime;
            r["Created"] = sync.Created;
            r["LastRun"] = sync.LastRun;
            r["MasterSync"] = sync.MasterSync;
            r["ClientSync"] = sync.ClientSync;
            if (rows.Length == 0)
            {
                table.Rows.Add(r);
            }
        }

        private static XmlSerializer s_linkSerializer = new XmlSerializer(typeof(PnPDatabaseLink));

        #endregion

        #region configuration and logging

        /// <summary>
        /// The replication configuration file: the "ReplicationConfig" setting, else
        /// ReplicationConfig.xml beside the program.
        /// </summary>
        public static string ReplicationConfigFile
        {
            get
            {
                string file = ConfigurationManager.AppSettings["ReplicationConfig"];
                if (string.IsNullOrEmpty(file))
                {
                    file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReplicationConfig.xml");
                }
                return file;
            }
        }

        /// <summary>
        /// The configured replication instances; none when the file is not there yet.
        /// </summary>
        public static ReplicationConfig ReadReplicationConfig()
        {
            string file = ReplicationConfigFile;
            if (!File.Exists(file))
            {
                Log(LogLevel.Info, string.Format("No replication configuration at {0}", file));
                return new ReplicationConfig();
            }
            return ReplicationConfig.FromXmlFile(file);
        }

        /// <summary>
        /// Messages below this level are not written: the "LogLevel" setting, else Detail.
        /// </summary>
        public static LogLevel Threshold
        {
            get
            {
                LogLevel level;
                string setting = ConfigurationManager.AppSettings["LogLevel"];
                if (string.IsNullOrEmpty(setting) || !Enum.TryParse(setting, true, out level))
                {
                    level = LogLevel.Detail;
                }
                return level;
            }
        }

        public static void Log(LogLevel level, string msg)
        {
            if (level < Threshold)
            {
                return;
            }
            lock (s_logLock)
            {
                Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}", DateTime.Now, level, msg);
            }
        }

        public static void LogException(Exception e)
        {
            Log(LogLevel.Error, e.ToString());
        }

        private static object s_logLock = new object();

        /// <summary>
        /// The link as a connection string, without its engine entries. bIncludeCatalog keeps the
        /// catalog; bHidePassword writes the password as stars, for logging.
        /// </summary>
        public static string MakeConnectionString(PnPDatabaseLink link, bool bIncludeCatalog, bool bHidePassword)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            foreach (var parameter in link.ToDictionary())
            {
                if (string.Compare(parameter.Key, PnPDatabaseLink.DatabaseEngineParam, StringComparison.OrdinalIgnoreCase) == 0 ||
                    string.Compare(parameter.Key, PnPDatabaseLink.EncryptedPassword, StringComparison.OrdinalIgnoreCase) == 0 ||
                    (!bIncludeCatalog && string.Compare(parameter.Key, "Initial Catalog", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    continue;
                }
                object value = parameter.Value;
                if (bHidePassword && string.Compare(parameter.Key, PnPDatabaseLink.PasswordParam, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    value = "*****";
                }
                builder[parameter.Key] = value;
            }
            return builder.ConnectionString;
        }

        #endregion

        #region change data capture

        /// <summary>
        /// The server's clock; the local one for an engine without a server.
        /// </summary>
        public static DateTime GetServerTime(PnPDatabase db)
        {
            SqlConnection conn = db.DBEngine.Connection as SqlConnection;
            if (conn == null)
            {
                return DateTime.Now;
            }
            using (SqlCommand cmd = new SqlCommand("select getdate()", conn, db.DBEngine.Transaction as SqlTransaction))
            {
                return (DateTime)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Waits, up to retries times 100 ms, for the capture job to have scanned the log past
        /// time, so the window up to time is complete. Returns the last scan session's end time.
        /// </summary>
        public static DateTime? GetCDCSessionTime(PnPDatabase db, DateTime time, int retries)
        {
            SqlConnection conn = db.DBEngine.Connection as SqlConnection;
            if (conn == null)
            {
                return null;
            }
            DateTime? end = null;
            for (int i = 0; i < retries; i++)
            {
                using (SqlCommand cmd = new SqlCommand("select max(end_time) from sys.dm_cdc_log_scan_sessions", conn, db.DBEngine.Transaction as SqlTransaction))
                {
                    object o = cmd.ExecuteScalar();
                    end = o is DateTime ? (DateTime?)o : null;
                }
                if (end != null && end >= time)
                {
                    break;
                }
                Thread.Sleep(100);
            }
            return end;
        }

        /// <summary>
        /// The end time of the last captured transaction at or before time, or null when none is
        /// found in retries attempts.
        /// </summary>
        public static DateTime? GetTransactionEndTime(PnPDatabase db, DateTime time, int retries)
        {
            SqlConnection conn = db.DBEngine.Connection as SqlConnection;
            if (conn == null)
            {
                return null;
            }
            for (int i = 0; i < retries; i++)
            {
                using (SqlCommand cmd = new SqlCommand("select max(tran_end_time) from cdc.lsn_time_mapping where tran_end_time <= @time", conn, db.DBEngine.Transaction as SqlTransaction))
                {
                    cmd.Parameters.AddWithValue("@time", time);
                    object o = cmd.ExecuteScalar();
                    if (o is DateTime)
                    {
                        return (DateTime)o;
                    }
                }
                Thread.Sleep(100);
            }
            return null;
        }

        /// <summary>
        /// The time as SQL Server reads a datetime literal, e.g. 2024-05-01 13:45:10.250.
        /// </summary>
        public static string DatetimeToLiteral(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static byte[] CDCMapTimeToLsn(SqlConnection conn, IDbTransaction trans, DateTime time, string relation)
        {
            using (SqlCommand cmd = new SqlCommand("select sys.fn_cdc_map_time_to_lsn(@relation, @time)", conn, trans as SqlTransaction))
            {
                cmd.Parameters.AddWithValue("@relation", relation);
                cmd.Parameters.AddWithValue("@time", time);
                return cmd.ExecuteScalar() as byte[];
            }
        }

        public static byte[] CDCIncrementLsn(SqlConnection conn, IDbTransaction trans, byte[] lsn)
        {
            using (SqlCommand cmd = new SqlCommand("select sys.fn_cdc_increment_lsn(@lsn)", conn, trans as SqlTransaction))
            {
                cmd.Parameters.Add("@lsn", SqlDbType.Binary, 10).Value = (object)lsn ?? DBNull.Value;
                return cmd.ExecuteScalar() as byte[];
            }
        }

        /// <summary>
        /// The bytes as a binary literal, e.g. 0x0000002A000000F00003; NULL for none.
        /// </summary>
        public static string BytesToHexLiteral(byte[] bytes)
        {
            if (bytes == null)
            {
                return "NULL";
            }
            StringBuilder sb = new StringBuilder("0x", 2 + bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        #endregion
    }
}
