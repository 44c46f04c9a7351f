/*
 * Runs one replication loop for the owning service. It first logs the master and client connection
 * strings, or that either one is offline. It then calls the replicator's Run repeatedly until the
 * service sets m_bStopping, or only once in run-once mode. Finally it signals the service's
 * stopped event and marks itself completed.
 */
using System;
using System.ServiceProcess;
using System.Timers;
using System.Data.SqlClient;

using Autodesk.ProcessPower.PlantDatabaseReplication;

namespace Autodesk.ProcessPower.ReplicationService
{
    public class PlantReplicationWorker
    {
        private PlantReplicationService m_service;
        private PnPDbReplicator         m_replicator;

        private bool m_runonce;
        private bool m_bCompleted;
        private bool m_verbose = true;
        private int  m_run_interval = 1 * (60*1000);

        public PlantReplicationWorker(PnPDbReplicator replicator, PlantReplicationService service, bool bRunOnce, bool bVerbose, int run_interval)
        {
            m_replicator = replicator;
            m_service    = service;
            m_runonce    = bRunOnce;
            m_verbose    = bVerbose;
            // The interval arrives in minutes. For example, 5 gives 5*60*1000 = 300000 ms, which
            // replaces the one-minute field default.
            m_run_interval = run_interval * 60 * 1000;
        }
        public bool Completed
        {
            get { return m_bCompleted; }
        }
        public void ServiceWorkerThread(Object state)
        {
            if (m_verbose) {
                PnPDbReplicator.Log(LogLevel.Detail, "Service thread started:");
            }

            if (m_replicator.MasterLink != null) {
                if (m_verbose) {
                    PnPDbReplicator.Log(LogLevel.Detail,
                        string.Format("    Master <{0}>", PnPDbReplicator.MakeConnectionString(m_replicator.MasterLink, true, true)));
                }
            }
            else {
                PnPDbReplicator.Log(LogLevel.Detail, "    Master is offline");
            }
            if (m_replicator.ClientLink != null) {
                if (m_verbose) {
                    PnPDbReplicator.Log(LogLevel.Detail,
                        string.Format("    Client <{0}>", PnPDbReplicator.MakeConnectionString(m_replicator.ClientLink, true, true)));
                }
            }
            else {
                PnPDbReplicator.Log(LogLevel.Detail, "    Client is offline");
            }

            while (!m_service.m_bStopping)
            {
                // In repeating mode the sleep comes before each run, so the first replication
                // starts one full interval after the thread begins. A stop requested during the
                // sleep still lets one more run happen.
                if (!m_runonce)
                    System.Threading.Thread.Sleep(m_run_interval);
                m_replicator.Run();

                if (m_runonce)
                    break;
            }

            // The stopped event is set before Completed turns true, so code waiting on the event
            // may resume while Completed still reads false.
            m_service.m_stoppedEvent.Set();
            m_bCompleted = true;
        }
    }
}
