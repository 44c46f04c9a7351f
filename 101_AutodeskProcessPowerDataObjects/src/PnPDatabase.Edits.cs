namespace Autodesk.ProcessPower.DataObjects
{
    /// <summary>
    /// An edit session over the pending edits (the spec and catalog editor writes a property to every part of a
    /// family in one): EndEdits keeps what was written, CancelEdits rolls the pending edits back (RejectChanges).
    /// </summary>
    public partial class PnPDatabase
    {
        public bool IsInEdits { get; private set; }

        public void BeginEdits()
        {
            IsInEdits = true;
        }

        public void EndEdits()
        {
            IsInEdits = false;
        }

        public void CancelEdits()
        {
            IsInEdits = false;
            RejectChanges();
        }
    }

    public partial class PnPTable
    {
        /// <summary>Reads the database's rows anew from its engine (after others wrote to the file).</summary>
        public void RefreshCachedRows()
        {
            m_database.Reload();
        }
    }
}
