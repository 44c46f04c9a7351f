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

        public void Clear()
        {
            m_conflicts.Clear();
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
