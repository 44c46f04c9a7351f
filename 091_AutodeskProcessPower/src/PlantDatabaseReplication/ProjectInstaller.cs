/*
 * Registers the replication process as a Windows service when the installer runs it. The process
 * installer makes the service run under the LocalService account, and the service installer
 * supplies its service name, display name and description.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Autodesk.ProcessPower.PlantDatabaseReplication
{
    /// <summary>
    /// RunInstaller(true) lets installutil and setup custom actions find and invoke this installer.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller PlantDbReplicationProcessInstaller;
        private System.ServiceProcess.ServiceInstaller PlantDbReplicationServiceInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }
        private void InitializeComponent()
        {
            this.PlantDbReplicationProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.PlantDbReplicationServiceInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // PlantDbReplicationProcessInstaller
            // 
            this.PlantDbReplicationProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalService;
            this.PlantDbReplicationProcessInstaller.Password = null;
            this.PlantDbReplicationProcessInstaller.Username = null;
            // 
            // PlantDbReplicationServiceInstaller
            // 
            this.PlantDbReplicationServiceInstaller.Description = "Performs Plant SQL Server databases synchronization";
            this.PlantDbReplicationServiceInstaller.DisplayName = "Plant Database Synchronization";
            this.PlantDbReplicationServiceInstaller.ServiceName = "PlantDatabaseReplication";
            this.Installers.AddRange(new Installer[] {
            this.PlantDbReplicationProcessInstaller,
            this.PlantDbReplicationServiceInstaller});
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
