using System;
using Autodesk.ProcessPower.DataObjects.Synchronization;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.ProcessPower.ProjectManagerUI;

namespace Autodesk.ProcessPower.Migration
{
    /// <summary>
    /// The server side of a minor project migration: Prepare checks that the project's document service can take the
    /// changes (a local project needs nothing); Complete hands the files the migration touched to the service (new ones
    /// added, known ones checked in).
    /// </summary>
    internal sealed class ServerProjectMigrationMinor : IDisposable
    {
        private readonly PlantProject m_plantProject;
        private readonly DocumentServer m_server;

        public ServerProjectMigrationMinor(PlantProject plantProject)
        {
            m_plantProject = plantProject;
            m_server = DocumentServerUtils.IsVaultBasedProject(plantProject) ? plantProject.DocumentService : null;
        }

        public bool Prepare()
        {
            return m_server == null || m_server.SignedIn;
        }

        public void Complete(MinorMigrationResults result)
        {
            if (m_server == null || result == null || !result.Success)
                return;
            foreach (PnPProjectFile file in result.ProjectFilesAffected)
            {
                if (file == null)
                    continue;
                PnPSyncConflicts conflicts;
                if (m_server.WasAddedToServer(file))
                    m_server.CheckIn(file, LocalResources.IDS_MIGRATE_PROJECT_TITLE, false, null, null, out conflicts);
                else
                    m_server.AddProjectItem(file, LocalResources.IDS_MIGRATE_PROJECT_TITLE, false, null, null, out conflicts);
            }
        }

        public void Dispose()
        {
        }
    }
}
