/*
 * Collects the conflicts of one synchronization in two separate lists: row conflicts, which the
 * collection counts, indexes and enumerates, and metadata conflicts, reached only through the
 * MetadataConflict members. Enumerating yields only row conflicts, so a resolver's loop over this
 * collection never sees metadata conflicts.
 */
using System.Collections;

namespace Autodesk.ProcessPower.DataObjects.Synchronization
{
    public class PnPSyncConflicts : IEnumerable<PnPSyncConflict>
    {
        private List<PnPSyncConflict> m_conflicts = new List<PnPSyncConflict>();

        public int Count
        {
            get { return m_conflicts.Count; }
        }

        public PnPSyncConflict this[int index]
        {
            get { return m_conflicts[index]; }
        }

        public void Add(PnPSyncConflict conflict)
        {
            m_conflicts.Add(conflict);
        }

        /// <summary>
        /// Empties only the row conflicts; metadata conflicts added earlier stay.
        /// </summary>
        public void Clear()
        {
            m_conflicts.Clear();
        }

        private List<PnPSyncMetadataConflict> m_metadataConflicts = new List<PnPSyncMetadataConflict>();

        /// <summary>The classes and properties the two sides changed differently.</summary>
        public int MetadataConflictsCount
        {
            get { return m_metadataConflicts.Count; }
        }

        public void AddMetadataConflict(PnPSyncMetadataConflict conflict)
        {
            m_metadataConflicts.Add(conflict);
        }

        public PnPSyncMetadataConflict GetMetadataConflict(int index)
        {
            return m_metadataConflicts[index];
        }

        /// <summary>
        /// Removes the first entry that is the same object, since the metadata conflict does not
        /// override equality; an absent entry is ignored.
        /// </summary>
        public void RemoveMetadataConflict(PnPSyncMetadataConflict conflict)
        {
            m_metadataConflicts.Remove(conflict);
        }

        public IEnumerator<PnPSyncConflict> GetEnumerator()
        {
            return m_conflicts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
