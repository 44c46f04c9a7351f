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

        /// <summary>How the rows behind a drawing are merged (the data links manager's merge reads it).</summary>
        public DrawingBlobMergeType MergeType { get; set; }

        /// <summary>Raised as resolving begins; a listener may map rows or cancel.</summary>
        public event MergingConflictsEventHandler StartConflictMerging;

        /// <summary>Tells the StartConflictMerging listeners; resolving goes on unless one cancels.</summary>
        public virtual bool StartResolving(PnPSyncConflicts conflicts)
        {
            MergeConflictsEventArgs args = new MergeConflictsEventArgs(conflicts);
            StartConflictMerging?.Invoke(this, args);
            return !args.Cancel;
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
