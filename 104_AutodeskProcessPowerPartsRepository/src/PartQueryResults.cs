using System.Collections;

namespace Autodesk.ProcessPower.PartsRepository
{
    /// <summary>
    /// The parts a query found, read one after another with NextPart (null after the last) or
    /// enumerated.
    /// </summary>
    public class PartQueryResults : IEnumerable<Part>, IDisposable
    {
        private Part[] m_parts;
        private int m_next;

        internal PartQueryResults(Part[] parts)
        {
            m_parts = parts;
        }

        public int Count
        {
            get { return m_parts.Length; }
        }

        public Part NextPart()
        {
            return m_next < m_parts.Length ? m_parts[m_next++] : null;
        }

        public IEnumerator<Part> GetEnumerator()
        {
            return ((IEnumerable<Part>)m_parts).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            m_parts = new Part[0];
        }
    }
}
