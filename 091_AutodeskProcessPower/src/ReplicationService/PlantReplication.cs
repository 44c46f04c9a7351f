/*
 * Entry point that chooses one of three modes from its command-line words: a management UI, a
 * single on-demand replication run in the console, or hosting the replication Windows service
 * under the service control manager. Any exception that escapes these paths is logged and not
 * rethrown.
 */
using System;
using System.ServiceProcess;
using System.Threading;

using Autodesk.ProcessPower.PlantDatabaseReplication;

namespace Autodesk.ProcessPower.ReplicationService
{
    internal static class PlantReplication
    {
        static void Main(string[] args)
        {
            try {
                bool bRunNowAndExit = false;
                bool bOnce = true;
                bool bManage = false;
                bool bTray = false;
                bool bDetailed = false;
                bool bVerbose = false;

                // Words match case-insensitively and unknown words are ignored. For example, "RUN
                // forever" sets bRunNowAndExit and clears bOnce, so the worker loops instead of
                // running once.
                foreach (string arg in args)
                {
                    if (string.Compare(arg, "manage", true)==0)
                        bManage = true;
                    else if (string.Compare(arg, "tray", true)==0)
                        bTray = true;
                    else if (string.Compare(arg, "detailed", true)==0)
                        bDetailed = true;
                    else if (string.Compare(arg, "run", true)==0)
                        bRunNowAndExit = true;
                    else if (string.Compare(arg, "forever", true)==0)
                        bOnce = false;
                    else if (string.Compare(arg, "verbose", true)==0)
                        bVerbose = true;
                }
                // manage takes precedence over run. With neither word, the process assumes the
                // service control manager launched it.
                if (bManage)
                    PlantReplicationManager.ReplicationManager.RunManager(bTray, bDetailed);
                else if (bRunNowAndExit)
                    RunNow(bOnce, bVerbose);
                else {
                    PnPDbReplicator.Log(LogLevel.Detail, "Plant Database Replicator Starting");

                    ServiceBase[] ServicesToRun;
                    ServicesToRun = new ServiceBase[] { new PlantReplicationService() };
                    ServiceBase.Run(ServicesToRun);
                }
            }
            catch (Exception e) {
                PnPDbReplicator.LogException(e);
            }
        }

        static void RunNow(bool bOnce, bool bVerbose)
        {
            if (bVerbose) {
                PnPDbReplicator.Log(LogLevel.Detail, "Plant Database Replicator is Running on Demand ...");
            }

            ReplicationConfig rConfig = PnPDbReplicator.ReadReplicationConfig();

            PlantReplicationService service = new PlantReplicationService(bOnce, bVerbose);

            service.Start();
            // Polls once a second until the workers report completion. With forever, this wait
            // lasts until the service's stopping flag is set.
            while (!service.WorkersCompleted)
                System.Threading.Thread.Sleep(1000);
            service.Finish();

            if (bVerbose) {
                PnPDbReplicator.Log(LogLevel.Detail, "Done");
            }
        }
    }
}
