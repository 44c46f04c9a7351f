namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    /// <summary>
    /// Resolves the conflicts of a synchronization one by one; a failure is recorded on its conflict
    /// (OnError) and the others go on.
    /// </summary>
    public abstract class PnPSyncConflictResolver
    {
        protected PnPSyncConflictResolver(PnPSyncDirection dir, PnPSyncConflictResolution res)
        {
            Direction = dir;
            Resolution = res;
        }

        public PnPSyncDirection Direction { get; private set; }

        public PnPSyncConflictResolution Resolution { get; private set; }

        public virtual bool StartResolving(PnPSyncConflicts conflicts)
        {
            return true;
        }

        public virtual void DoneResolving(PnPSyncConflicts conflicts, bool bCanceled)
        {
        }

        public virtual void Resolve(PnPSyncConflicts conflicts)
        {
            foreach (PnPSyncConflict conflict in conflicts)
            {
                try
                {
                    Resolve(conflict);
                }
                catch (Exception ex)
                {
                    OnError(conflict, ex);
                }
            }
        }

        public abstract void Resolve(PnPSyncConflict conflict);

        public virtual void OnError(PnPSyncConflict c, Exception ex)
        {
            c.Status = PnPSyncConflict.SYNC_ERROR;
            c.Error = ex;
        }
    }
}
