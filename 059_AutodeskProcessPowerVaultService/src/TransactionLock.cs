/*
 * Serializes document operations across clients by combining an optional project checkout with a
 * SQL Server row lock held inside an open transaction. The constructor finds the master project
 * part and checks the project out when its replicated variable is 1. It then opens a separate
 * connection and updates dbo.tlock under a serializable transaction, so a competing update blocks
 * until this one ends. Dispose rolls that transaction back, which frees the row lock without
 * changing data, expires the file cache and undoes a checkout this instance made. Use it in a
 * using block so Dispose runs even when the protected work throws.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataObjects.DbEngine;
using Autodesk.ProcessPower.ProjectManager;
using System.Threading;

namespace Autodesk.ProcessPower.VaultService
{
    #region Document transaction and acquiring lock

    internal class TransactionLock : IDisposable
    {
        PlantProject m_plantprj;
        VaultDocumentServer m_docsrv;
        /// <summary>
        /// Separate connection that carries m_trans; opened in AcquireLock and closed in Dispose.
        /// </summary>
        SqlConnection m_conn;
        /// <summary>
        /// Open serializable transaction whose update on dbo.tlock forms the lock; null when no
        /// database lock is held.
        /// </summary>
        SqlTransaction m_trans;
        /// <summary>
        /// Set when CheckInTimeout is 0, so the lock counts as held without a database transaction;
        /// Dispose still expires the file cache for it.
        /// </summary>
        bool m_locked;
        /// <summary>
        /// True only when this instance made the checkout, so Dispose undoes its own checkout and
        /// leaves one the user already had.
        /// </summary>
        bool m_checkout;
        /// <summary>
        /// Label that tells operations apart in the lock log lines.
        /// </summary>
        string m_msg = string.Empty;
        /// <summary>
        /// Shared by all instances and created on first construction; when enabled it turns on the
        /// acquire and release log lines.
        /// </summary>
        static System.Diagnostics.BooleanSwitch s_ReportLocksSwitch = null;

        /// <summary>
        /// Part name that the shorter constructors use to find the master project part.
        /// </summary>
        public static string ContolingPartPart = "PnId";

        internal TransactionLock(PlantProject prj, VaultDocumentServer docsrv, string msg)
            : this(prj, docsrv, ContolingPartPart, msg, false)
        { }

        internal TransactionLock(PlantProject prj, VaultDocumentServer docsrv, string partname, string msg)
            : this(prj, docsrv, partname, msg, false)
        { }

        /// <summary>
        /// With bNoLock true only the context is stored, so Dispose finds nothing to release.
        /// </summary>
        internal TransactionLock(PlantProject plantprj, VaultDocumentServer docsrv, string partname, string msg, bool bNoLock)
        {
            if (s_ReportLocksSwitch == null)
                s_ReportLocksSwitch = new System.Diagnostics.BooleanSwitch("VaultTimingSwitch", "Report vault ops timing Switch");

            m_msg = msg;
            m_docsrv = docsrv;
            m_plantprj = plantprj;

            if (bNoLock)
                return;

            // A null part skips both the checkout and the database lock, giving an instance that
            // holds nothing.
            Project project = m_docsrv.GetMasterProjectPart(partname, false);
            try
            {
                if (project != null)
                {
                    // The checkout is taken first, so if it fails no SQL connection has been
                    // opened yet.
                    AcquireProjectLock(project, partname);
                    PnPDatabase pnpdb = project.DataLinksManager.GetPnPDatabase();
                    AcquireLock(pnpdb);
                }
            }
            catch (Exception)
            {
                // Releases whatever was already taken, such as a checkout made before AcquireLock
                // failed, because the caller gets no instance to dispose when the constructor
                // throws.
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            if (m_trans != null)
            {
                try
                {
                    if ((s_ReportLocksSwitch != null) && (s_ReportLocksSwitch.Enabled == true))
                        m_docsrv.WriteLog(string.Format("Release lock for {0};", m_msg));

                    // Rollback ends the transaction and frees the dbo.tlock row locks; no Commit
                    // is issued, so the table content never changes.
                    m_trans.Rollback();
                    if (m_conn != null)
                        m_conn.Close();
                    m_conn = null;
                    m_docsrv.ExpireFileCache();
                }
                catch { }
                // Cleared even when rollback or close threw, so a second Dispose does not try
                // again.
                m_trans = null;
            }

            if (m_locked == true)
            {
                m_docsrv.ExpireFileCache();
                m_locked = false;
            }

            if (m_checkout == true)
            {
                try
                {
                    // Undo errors are swallowed and m_checkout then stays true, so a later Dispose
                    // call tries the undo again.
                    m_docsrv.UndoCheckOutProject_Light(m_plantprj);
                    m_checkout = false;
                }
                catch { }
            }
        }

        internal void AcquireProjectLock(Project prj, string partname)
        {
            if ((m_plantprj != null))
            {
                // A null value means the variable is absent; only the value 1 requires a checkout.
                long? master_status = m_docsrv.GetReplicatedProjectVariable(prj, partname, true);
                if (master_status != null)
                {
                    if ((master_status == 1) && (m_plantprj != null))
                    {
                        try
                        {
                            // If the user already has the project checked out nothing is taken,
                            // and m_checkout stays false.
                            if (!m_docsrv.ProjectCheckedOutByMe(m_plantprj))
                            {
                                m_docsrv.CheckOutProject_Light(m_plantprj);
                                m_checkout = true;
                            }
                        }
                        catch (Exception e)
                        {
                            if ((s_ReportLocksSwitch != null) && (s_ReportLocksSwitch.Enabled == true))
                                m_docsrv.WriteLog(string.Format("Project is locked.", e.Message));
                            // Any checkout failure is reported as HOST_PROJECT_LOCK with the
                            // original exception inside.
                            throw new DocumentServiceException(ErrorCode.HOST_PROJECT_LOCK, e);
                        }
                    }
                }
            }
        }

        internal void AcquireLock(PnPDatabase db)
        {
            // Engines other than MS SQL have no dbo.tlock, so no lock is taken.
            SqlConnection origconn = GetSqlConnection(db);
            if (origconn == null)
                return;

            int timeout = m_docsrv.CheckInTimeout;
            // A CheckInTimeout of 0 turns database locking off.
            if (timeout == 0)
            {
                m_locked = true;
                return;
            }

            // A separate connection keeps the long-lived lock transaction off the engine's shared
            // connection.
            m_conn = ((ICloneable)origconn).Clone() as SqlConnection;
            m_conn.Open();

            bool locked = false;
            // Milliseconds spent sleeping after deadlocks; only deadlock retries count toward it.
            long totaltotaltimeout = 0;
            // The loop ends by success, by break on a missing table, or by an exception.
            while (locked == false)
            {
                try
                {
                    if ((s_ReportLocksSwitch != null) && (s_ReportLocksSwitch.Enabled == true))
                        m_docsrv.WriteLog(string.Format("Acquiring lock for {0};", m_msg));

                    m_docsrv.NotifyDocOperationProgessLocking();
                    // A transaction ended by a deadlock is dropped in the handler below, so a new
                    // one is begun whenever none is held.
                    if (m_trans == null)
                        m_trans = m_conn.BeginTransaction(IsolationLevel.Serializable);
                    using (SqlCommand cmd = m_conn.CreateCommand())
                    {
                        cmd.Transaction = m_trans;
                        // Updating every row under Serializable isolation holds exclusive locks
                        // until rollback, so another session running the same update waits here;
                        // the value 0 is never kept.
                        cmd.CommandText = string.Format("update dbo.tlock set userId = 0");
                        // CommandTimeout is in seconds; when it runs out SqlClient raises error
                        // -2, handled below.
                        cmd.CommandTimeout = timeout;
                        cmd.ExecuteNonQuery();
                        // Cached file data is expired once the lock is held, so it is fetched
                        // again rather than reused.
                        m_docsrv.ExpireFileCache();

                        if ((s_ReportLocksSwitch != null) && (s_ReportLocksSwitch.Enabled == true))
                            m_docsrv.WriteLog(string.Format("Acquired lock for {0};", m_msg));

                        locked = true;
                    }
                }
                catch (SqlException ex)
                {
                    // -2 is the SqlClient timeout: the lock stayed busy for the whole
                    // CommandTimeout, so there is no retry.
                    if (ex.Number == -2)
                    {
                        if ((s_ReportLocksSwitch != null) && (s_ReportLocksSwitch.Enabled == true))
                            m_docsrv.WriteLog(string.Format("Acquired lock timeout expired for {0};", m_msg));
                        throw new DocumentServiceException(ErrorCode.LOCK_TIMEOUT, null);
                    }
                    else if (ex.Number == 1205)
                    {
                        if ((s_ReportLocksSwitch != null) && (s_ReportLocksSwitch.Enabled == true))
                            m_docsrv.WriteLog(string.Format("Acquired lock deadlock for {0};", m_msg));
                        // 1205 marks this session as the deadlock victim and SQL Server has rolled
                        // its transaction back, so it is dropped and a fresh one is begun on the
                        // next pass.
                        if (m_trans != null)
                        {
                            try { m_trans.Dispose(); } catch { }
                            m_trans = null;
                        }
                        Thread.Sleep(200);
                        totaltotaltimeout += 200;
                        // Example: CheckInTimeout 30 gives 30000 ms, so after 150 deadlocks of 200
                        // ms each LOCK_TIMEOUT is thrown with the deadlock inside.
                        if (totaltotaltimeout >= (timeout * 1000))
                            throw new DocumentServiceException(ErrorCode.LOCK_TIMEOUT, ex);
                    }
                    else if (ex.Number == 208)
                    {
                        if ((s_ReportLocksSwitch != null) && (s_ReportLocksSwitch.Enabled == true))
                            m_docsrv.WriteLog(string.Format("Acquired lock error. tlock table not found {0};", ex.Message));
                        // 208 means dbo.tlock does not exist; the loop ends without a lock, the
                        // work goes on unlocked, and Dispose rolls back the open transaction.
                        break;
                    }
                    else
                    {
                        if ((s_ReportLocksSwitch != null) && (s_ReportLocksSwitch.Enabled == true))
                            m_docsrv.WriteLog(string.Format("Acquired lock error {0};", ex.Message));
                        // Other SQL errors propagate unchanged, and the constructor's handler then
                        // disposes.
                        throw;
                    }
                }
            }
        }

        internal static void AddLockTable(PnPDatabase db)
        {
            SqlConnection origconn = GetSqlConnection(db);
            if (origconn == null)
                return;

            using (SqlCommand cmd = origconn.CreateCommand())
            {
                // Creates dbo.tlock only when no user table of that name exists, so repeated calls
                // leave it as it is; runs on the engine's own connection with no transaction.
                cmd.CommandText = "if not exists (select * from sys.objects where object_id=object_id(N'[dbo].tlock') and type in (N'U')) begin create table [dbo].tlock (userId bigint, machine varchar (256))end";
                cmd.ExecuteNonQuery();
            }
        }

        internal static SqlConnection GetSqlConnection(PnPDatabase db)
        {
            // Only the MS SQL engine yields a connection; for other engines null is returned and
            // callers skip locking.
            if (!(db.DBEngine is PnPMsSQLDbEngine))
                return null;

            return db.DBEngine.Connection as SqlConnection;
        }
    }

    #endregion
}
