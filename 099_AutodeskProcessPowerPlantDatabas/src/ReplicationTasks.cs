/*
 * Defines units of work for a replication run. An abstract Task exposes Execute. Database-bound
 * tasks find the time window, take a lock or accept changes. Provider-bound tasks collect changed
 * table, relationship, tag or metadata rows from a CDC sync provider, or preload its caches. Each
 * task keeps its result in a field that callers read after Execute returns, such as
 * StartTime/EndTime or SyncData. Swatch times steps and logs the elapsed time at Debug level when
 * disposed. SyncLock serializes clients by updating the row of dbo.tlock inside the SQL Server
 * engine's current transaction.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Specialized;
using System.Diagnostics;
using Microsoft.Data.SqlClient;
using System.Threading;

using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.DbEngine;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.Common;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    /// <summary>
    /// Different kind of table changes that can be stored in the synchronization store.
    /// </summary>
    public enum CDCChanges : int
    {
        All = 1,
        Net = 2
    }


    /// <summary>
    /// Pairs one capture instance with server and client LSN byte arrays and timestamps. The
    /// constructor stores the array references it is given.
    /// </summary>
    public class SyncInstance
    {
        /// <summary>
        /// Create a new instance.
        /// </summary>
        public SyncInstance(string capture_instance, byte[] server_lsn, byte[] local_lsn, DateTime server_ts, DateTime client_ts)
        {
            CaptureInstance = capture_instance;
            ServerLsn = server_lsn;
            ClientLsn = local_lsn;
            ServerTs = server_ts;
            ClientTs = client_ts;
        }
        public String CaptureInstance {get; set;}
        public byte[] ServerLsn {get; set;}
        public byte[] ClientLsn { get; set; }
        public DateTime ServerTs { get; set; }
        public DateTime ClientTs { get; set; }
    }

    #region timer class

    /// <summary>
    /// Log time for an operation
    /// Usage:
    /// using (Swatch s = new Swatch("change detection"))
    /// {
    ///     do something;
    /// }
    /// </summary>
    public class Swatch : IDisposable
    {
        string m_msg;
        Stopwatch m_sw;
        /// <summary>
        /// Timing starts at construction, and the time is logged only when Dispose runs, so it
        /// should be used in a using block.
        /// </summary>
        public Swatch(string m)
        {
            m_msg = m;
            m_sw = new Stopwatch();
            m_sw.Start();
        }

        public void Dispose()
        {
            m_sw.Stop();
            PnPDbReplicator.Log(LogLevel.Debug, String.Format("{0}: {1}", m_msg, m_sw.Elapsed));
        }
    }

    #endregion

    #region task classes

    /// <summary>
    /// Task class to be executed asynchronously.
    /// </summary>
    public abstract class Task
    {
        public abstract void Execute();
    }
    /// <summary>
    /// Convenience class with a common database member
    /// </summary>
    public abstract class DatabaseTask : Task
    {
        protected PnPDatabase m_db;
        public DatabaseTask(PnPDatabase db)
        {
            m_db = db;
        }
    }
    /// <summary>
    /// Find sync boundary, server time as of now and the previous session time.
    /// </summary>
    public class FindCollectionBoundaries : DatabaseTask
    {
        public FindCollectionBoundaries(PnPDatabase db, DateTime start_time, bool bSync) : base(db)
        {
            m_start_time = start_time;
            m_bSync = bSync;
        }

        /// <summary>
        /// EndTime starts as the server time and is lowered to the CDC session time only if that
        /// time is earlier. For example, server 10:00:05 and session 10:00:02 give 10:00:02, while
        /// a null or later session time leaves 10:00:05. StartTime keeps the constructor value
        /// unless bSync is set and a transaction end time is found.
        /// </summary>
        public override void Execute()
        {
            using (Swatch s = new Swatch("Collection Boundaries"))
            {
                // Find the server time
                m_end_time = PnPDbReplicator.GetServerTime(m_db);

                // Find highest Capture session time less than server time.
                // A session ending after the server time leaves the server time, up to which the capture is complete.
                DateTime? et = PnPDbReplicator.GetCDCSessionTime(m_db, m_end_time, 200);
                if (et != null && et < m_end_time)
                {
                    m_end_time = (DateTime)et;
                }

                // Find highest capture session time less than client time
                if (m_bSync)
                {
                    DateTime? st = PnPDbReplicator.GetTransactionEndTime(m_db, m_start_time, 10);
                    if (st != null)
                    {
                        m_start_time = (DateTime)st;
                    }
                }
            }
        }
        public DateTime StartTime { get { return m_start_time; } }
        public DateTime EndTime { get { return m_end_time; } }

        DateTime m_start_time;
        DateTime m_end_time;
        bool m_bSync;
    }

    public class AcquireLock : DatabaseTask
    {
        /// <summary>
        /// Stays null until Execute runs, which makes Acquired false before that point.
        /// </summary>
        SyncLock m_lock;
        string m_msg = string.Empty;
        public AcquireLock(PnPDatabase db, string msg)
            : base(db)
        {
            m_msg = msg;
        }

        public override void Execute()
        {
            using (Swatch g = new Swatch("Lock"))
            {
                // Passing true makes the SyncLock constructor try to acquire at once. A
                // SqlException is caught and ends with Acquired false and a FailureReason, so it
                // is not thrown.
                m_lock = new SyncLock(m_db, m_msg, true);
            }
        }
        public bool Acquired
        {
            get
            {
                return m_lock != null && m_lock.Acquired;
            }
        }

        /// <summary>
        /// SyncLock.Dispose only clears its references and neither commits nor rolls back. The row
        /// lock taken by the update is held by the engine's transaction until that transaction ends
        /// elsewhere.
        /// </summary>
        public void ReleaseLock()
        {
            if (m_lock != null)
            {
                using (Swatch s = new Swatch("release Lock"))
                {
                    m_lock.Dispose();
                }
            }
        }
    }

    public class AcceptChanges : DatabaseTask
    {
        public AcceptChanges(PnPDatabase db) : base (db)
        { 
        }
        public override void Execute()
        {
            using (Swatch s = new Swatch("Accept changes"))
            {
                m_db.AcceptChanges();
            }
        }
    }

    /// <summary>
    /// Convenience class with a common synchronization provider member.
    /// </summary>
    public abstract class ReplicationTask : Task
    {
        /// <summary>
        /// Create the instance.
        /// </summary>
        public ReplicationTask(PnPSyncProviderCDC provider)
        {
            m_prov = provider;
        }
        /// <summary>
        /// Null until Execute has run.
        /// </summary>
        public PnPSyncData[] SyncData { get { return m_sdlst; } }
        protected PnPSyncProviderCDC m_prov;
        protected PnPSyncData[] m_sdlst;
    }
    /// <summary>
    /// Tasks that collect net row changes
    /// </summary>
    public class CollectTableChanges : ReplicationTask
    {
        public CollectTableChanges(PnPSyncProviderCDC provider) : base(provider)
        {
        }

        public override void Execute()
        {
            using (Swatch slct = new Swatch("CollectTableChanges"))
            {
                m_sdlst = m_prov.SelectChangedTableData();
            }
        }
    }

    public class CollectRelationshipChanges : ReplicationTask
    {
        public CollectRelationshipChanges(PnPSyncProviderCDC provider, bool hasData)
            : base(provider)
        {
            m_bHasData = hasData;
        }

        public override void Execute()
        {
            using (Swatch slct = new Swatch("CollectRelationshipChanges"))
            {
                if (m_bHasData)
                {
                    m_sdlst = m_prov.SelectChangedRelationshipData();
                }
                else
                {
                    // An empty array instead of null lets callers enumerate the result without a
                    // null check.
                    m_sdlst = new PnPSyncData[]{};
                }
            }
        }

        bool m_bHasData = true;
    }

    public class CollectTagChanges : ReplicationTask
    {
        public CollectTagChanges(PnPSyncProviderCDC provider, bool bHasData) : base(provider)
        {
            m_bHasData = bHasData;
        }

        public override void Execute()
        {
            using (Swatch slct = new Swatch("CollectTagChanges"))
            {
                if (m_bHasData)
                {
                    m_sdlst = m_prov.SelectChangedTagData();
                }
                else
                {
                    m_sdlst = new PnPSyncData[]{};
                }
            }
        }
        bool m_bHasData;
    }
    /// <summary>
    /// select changed metadata.
    /// </summary>
    public class CollectMetadataItemChanges : ReplicationTask
    {
        public CollectMetadataItemChanges(PnPSyncProviderCDC provider, string tabname, string[] key) : base(provider)
        {
            m_tabname = tabname;
            m_key = key;
        }

        public override void Execute()
        {
            // Unlike the other collectors, this step is not timed with a Swatch.
            m_sdlst = m_prov.SelectChangedMetadata(m_tabname, m_key);
        }

        string m_tabname;
        string[] m_key;
    }

    /// <summary>
    /// Preload the cache provided it's not already loaded.
    /// </summary>
    public class PreloadCache : ReplicationTask
    {
        public PreloadCache(PnPSyncProviderCDC provider, PnPRowIdArray rids)
            : base(provider)
        {
            m_rids = rids;
        }

        public override void Execute()
        {
            m_prov.PreloadLocalCache(m_rids);
        }

        PnPRowIdArray m_rids;
    }

    public class PreloadTags : ReplicationTask
    {
        public PreloadTags(PnPSyncProviderCDC provider, StringCollection tags) : base(provider)
        {
            m_tags = tags;
        }

        public override void Execute()
        {
            m_prov.PreloadTags(m_tags);
        }

        StringCollection m_tags;
    }


    /// <summary>
    /// Serialize a client lock so that replication occurs one client at a time.
    /// and doesn't block other applications that need the data.
    /// </summary>
    public class SyncLock : IDisposable
    {
        public SyncLock(PnPDatabase db, string msg, bool bAcquire)
        {
            m_msg = msg;
            m_db = db;
            if (bAcquire)
            {
                this.AcquireLock();
            }
        }

        public bool Acquired
        {
            get { return m_bAcquired; }
        }

        public LockFailureReason FailureReason { get { return m_reason; } }
        /// <summary>
        /// Only drops the references to the connection and transaction taken from db.DBEngine. It
        /// does not close or end them.
        /// </summary>
        public void Dispose()
        {
            m_conn = null;
            m_trans = null;
        }

        /// <summary>
        /// For any engine other than MS SQL this returns at once, leaving Acquired false and
        /// FailureReason at NoFailure.
        /// </summary>
        public void AcquireLock()
        {
            // we only know how to acquire tlock in SqlServer.
            SqlConnection conn = GetSqlConnection(m_db);
            if (conn == null) return;

            m_conn = conn;
            m_bAcquired = false;

            long start_wait = 0;
            // Only a deadlock (1205) loops for another attempt. Every other SqlException sets a
            // reason and leaves the loop.
            while (!m_bAcquired)
            {
                try
                {
                    if (m_trans == null)
                    {
                        // Running the update in the engine's transaction keeps its lock on the
                        // tlock row until that transaction ends. Another client issuing the same
                        // update blocks until then.
                        m_trans = m_db.DBEngine.Transaction as SqlTransaction;
                    }
                    using (SqlCommand lockcmd = m_conn.CreateCommand())
                    {
                        lockcmd.Transaction = m_trans;

                        lockcmd.CommandText = "update dbo.tlock set userId = 0";
                        // A client blocked by another lock holder for more than 5 seconds gets
                        // error -2, which is reported as TimeoutExpired.
                        lockcmd.CommandTimeout = 5;
                        lockcmd.ExecuteNonQuery();
                        m_bAcquired = true;
                    }
                }
                catch (SqlException se)
                {
                    // -2 is the timeout number SqlClient uses, 1205 is SQL Server's
                    // deadlock-victim error, and 208 is its invalid-object-name error.
                    if (se.Number == -2) // timeout expired; probably due to deadlock.
                    {
                        PnPDbReplicator.Log(LogLevel.Debug, String.Format("Acquired lock timeout expired for {0};",  m_msg));
                        m_reason = LockFailureReason.TimeoutExpired; 
                        break;
                    }
                    else if (se.Number == 1205)
                    {
                        PnPDbReplicator.Log(LogLevel.Debug, String.Format("Acquired lock deadlock for {0};",  m_msg));
                        // put sleep to spin the app and let deadlock get clear quicker.
                        Thread.Sleep(200);

                        // Each deadlock adds 200 ms. The tenth consecutive deadlock brings
                        // start_wait to 2000 and gives up with DeadLock.
                        start_wait += 200;
                        if (start_wait >= 2000)
                        {
                            m_reason = LockFailureReason.DeadLock; 
                            break;
                        }
                    }
                    else if (se.Number == 208)
                    {
                        PnPDbReplicator.Log(LogLevel.Debug, String.Format("Acquired lock error. tlock table not found {0};",  se.Message));
                        m_reason = LockFailureReason.LockTableMissing; 
                        break;
                    }
                    else
                    {
                        PnPDbReplicator.Log(LogLevel.Debug, String.Format("Acquired lock error {0};",  se.Message));
                        m_reason = LockFailureReason.GeneralFailure;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Create the lock table
        /// </summary>
        static internal void AddLockTable(SqlConnection conn, SqlTransaction trans)
        {
            // Creates the table with one row (0, 'local') only if it does not exist, so calling it
            // twice is harmless. It runs inside the given transaction.
            if (conn == null) return;
            using (SqlCommand setup = conn.CreateCommand())
            {
                setup.CommandText = "if not exists "
                                    + "(select * from sys.objects where object_id=object_id(N'[dbo].tlock') and type in (N'U')) "
                                    + "begin create table [dbo].tlock (userId bigint, machine varchar (256)) insert into [dbo].tlock (userId, machine) values (0, 'local') end";
                setup.Transaction = trans;
                setup.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// drop the lock table
        /// </summary>
        static internal void DropLockTable(SqlConnection conn, SqlTransaction trans)
        {
            // Drops the table only if it exists, inside the given transaction. A null connection
            // makes this a no-op.
            if (conn == null) return;
            using (SqlCommand setup = conn.CreateCommand())
            {
                setup.CommandText = "if exists "
                                    + "(select * from sys.objects where object_id=object_id(N'[dbo].tlock') and type in (N'U')) "
                                    + "begin drop table [dbo].tlock end";
                setup.Transaction = trans;
                setup.ExecuteNonQuery();
            }
        }
        #region helpers

        /// <summary>
        /// Get the sql connection
        /// </summary>
        static internal SqlConnection GetSqlConnection(PnPDatabase db)
        {
            // Returns null for non-MS SQL engines, which AcquireLock treats as no lock being
            // possible.
            if (!(db.DBEngine is PnPMsSQLDbEngine))
            {
                return null;
            }
            return db.DBEngine.Connection as SqlConnection;
        }
        #endregion

        SqlConnection m_conn;
        SqlTransaction m_trans;
        PnPDatabase m_db;
        bool m_bAcquired;
        string m_msg = string.Empty;
        /// <summary>
        /// Stays NoFailure after a successful acquire and when the engine is not SQL Server.
        /// </summary>
        LockFailureReason m_reason = LockFailureReason.NoFailure;
    }

    #endregion
}
