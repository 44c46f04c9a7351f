using Autodesk.Plant.Common.Entities;

namespace Autodesk.ProcessPower.CloudService
{
    partial class CloudItemsCache
    {
        /// <summary>
        /// Marks the files and the project details as changed, so the next build fetches them again.
        /// </summary>
        internal void Expire()
        {
            bool bLocked = false;
            try
            {
                m_spinLock.Enter(ref bLocked);
                m_Status |= (int)(PlantNotificationJob.DBImpact.FilesTable | PlantNotificationJob.DBImpact.AppletsTable);
            }
            finally
            {
                if (bLocked) m_spinLock.Exit(false);
            }
        }
    }
}
