/*
 * Suspends a DataLinksManager's operation-occurred and row-deleting event handling on construction
 * and resumes both on Dispose, so wrapping work in a using block restores them even when it
 * throws.
 */
using System;
using Autodesk.ProcessPower.DataLinks;

namespace Autodesk.ProcessPower.CloudService
{
    public class DatabaseEventsSuspender : IDisposable
    {
        private DataLinksManager m_dlm;
        public DatabaseEventsSuspender(DataLinksManager dlm)
        {
            m_dlm = dlm;
            m_dlm.SuspendOperationOccuredEventHandling();
            m_dlm.SuspendRowDeletingEvents();
        }
        public void Dispose()
        {
            m_dlm.ResumeOperationOccuredEventHandling();
            m_dlm.ResumeRowDeletingEvents();
        }
    }
}
