/*
 * Runs the replication manager either once or from a notification-area icon. Each run shows the
 * CreateAndReplicateDatabase dialog and, on OK, creates the client replica from the chosen master.
 * It then appends the client link and its run interval as a new instance to the replication
 * configuration file and reports success or failure in a message box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.ProcessPower.PlantDatabaseReplication;

namespace Autodesk.ProcessPower.PlantReplicationManager
{
    /// <summary>
    /// The replication manager: sets up a new replicated database pair with the
    /// CreateAndReplicateDatabase dialog, creates the client replica and adds it to the
    /// replication configuration the service reads. With bTray it waits in the notification area,
    /// its menu opening the dialog; with bDetailed the creation's progress is logged.
    /// </summary>
    public static class ReplicationManager
    {
        public static void RunManager(bool bTray, bool bDetailed)
        {
            // This has to run before any control is created, or the dialog and menu are drawn
            // without visual styles.
            Application.EnableVisualStyles();
            // Without the tray, the dialog is shown a single time and the process returns.
            if (!bTray)
            {
                CreateAndReplicate(bDetailed);
                return;
            }
            using (NotifyIcon icon = new NotifyIcon())
            using (ContextMenuStrip menu = new ContextMenuStrip())
            {
                // Each click opens a fresh dialog on the UI thread, so the menu stays unusable
                // until that dialog closes.
                menu.Items.Add("Create and Replicate Database...", null, (sender, e) => CreateAndReplicate(bDetailed));
                menu.Items.Add("Exit", null, (sender, e) => Application.Exit());
                icon.Icon = SystemIcons.Application;
                icon.Text = ManagerResources.ManagerTitle;
                icon.ContextMenuStrip = menu;
                icon.Visible = true;
                // With no form given, the message loop runs until the Exit item calls
                // Application.Exit.
                Application.Run();
                // The icon is hidden before disposal so it does not stay in the notification area
                // after exit.
                icon.Visible = false;
            }
        }

        private static void CreateAndReplicate(bool bDetailed)
        {
            using (CreateAndReplicateDatabase dlg = new CreateAndReplicateDatabase())
            {
                // Cancel leaves both the databases and the configuration untouched.
                if (dlg.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // The handler is kept in a variable so the same delegate can be removed in the
                // finally block.
                EventHandler<ReplicatonCreationProgressEventArgs> progress = (sender, e) => PnPDbReplicator.Log(LogLevel.Detail, e.Message);
                if (bDetailed)
                {
                    PnPDbReplicator.CreationProgress += progress;
                }
                try
                {
                    // If creation throws, the configuration below is never written, so a failed
                    // replica is never scheduled.
                    PnPDbReplicator.CreateReplica(dlg.MasterDbLink, dlg.ClientDbLink);

                    // This is a read-modify-write of the whole file, so instances already
                    // configured are kept.
                    ReplicationConfig config = PnPDbReplicator.ReadReplicationConfig();
                    ReplicationInstance inst = new ReplicationInstance();
                    inst.DbLink = dlg.ClientDbLink;
                    inst.RunInterval = dlg.Frequency;
                    config.ReplicationInstances.Add(inst);
                    config.ToXmlFile(PnPDbReplicator.ReplicationConfigFile);

                    MessageBox.Show(ManagerResources.ReplicaCreated, ManagerResources.ManagerTitle);
                }
                catch (Exception e)
                {
                    PnPDbReplicator.LogException(e);
                    MessageBox.Show(ManagerResources.ReplicaFailed + Environment.NewLine + e.Message, ManagerResources.ManagerTitle);
                }
                finally
                {
                    // Unsubscribing keeps handlers from piling up across repeated menu clicks.
                    PnPDbReplicator.CreationProgress -= progress;
                }
            }
        }
    }
}
