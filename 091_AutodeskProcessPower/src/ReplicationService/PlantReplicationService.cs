using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;

using Autodesk.ProcessPower.PlantDatabaseReplication;

namespace Autodesk.ProcessPower.ReplicationService
{
    /// <summary>
    /// The replication service: one worker per configured replication instance, each on its own
    /// thread, running its replicator once or every RunInterval minutes until the service stops.
    /// </summary>
    public class PlantReplicationService : ServiceBase
    {
        /// <summary>
        /// Set when the service is asked to stop; workers leave their loop when they see it.
        /// </summary>
        internal volatile bool m_bStopping;

        /// <summary>
        /// Set by each worker as it leaves its loop.
        /// </summary>
        internal ManualResetEvent m_stoppedEvent = new ManualResetEvent(false);

        private bool m_bOnce;
        private bool m_bVerbose;
        private List<PlantReplicationWorker> m_workers = new List<PlantReplicationWorker>();

        public PlantReplicationService()
            : this(false, false)
        {
        }

        public PlantReplicationService(bool bOnce, bool bVerbose)
        {
            this.ServiceName = "PlantDatabaseReplication";
            m_bOnce = bOnce;
            m_bVerbose = bVerbose;
        }

        /// <summary>
        /// Reads the replication configuration and starts a worker for each instance.
        /// </summary>
        public void Start()
        {
            m_bStopping = false;
            m_stoppedEvent.Reset();
            ReplicationConfig config = PnPDbReplicator.ReadReplicationConfig();
            foreach (ReplicationInstance inst in config.ReplicationInstances)
            {
                PlantReplicationWorker worker = new PlantReplicationWorker(new PnPDbReplicator(inst), this, m_bOnce, m_bVerbose, inst.RunInterval);
                m_workers.Add(worker);
                ThreadPool.QueueUserWorkItem(worker.ServiceWorkerThread);
            }
        }

        public bool WorkersCompleted
        {
            get { return m_workers.All(w => w.Completed); }
        }

        /// <summary>
        /// Tells the workers to stop and lets them go.
        /// </summary>
        public void Finish()
        {
            m_bStopping = true;
            m_workers.Clear();
        }

        protected override void OnStart(string[] args)
        {
            Start();
        }

        protected override void OnStop()
        {
            m_bStopping = true;
            if (m_workers.Count > 0)
            {
                m_stoppedEvent.WaitOne(TimeSpan.FromSeconds(30));
            }
            Finish();
        }
    }
}
