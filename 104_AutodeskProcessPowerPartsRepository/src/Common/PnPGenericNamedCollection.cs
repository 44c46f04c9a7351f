using System.Collections;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// An ordered collection of named items, found by index or by name (names compare without
    /// case; the first item of a name is found). It is written and read by XmlSerializer as a
    /// list of its items.
    /// </summary>
    [Serializable]
    public class PnPGenericNamedCollection<T> : IEnumerable<T> where T : PnPCollectionItem
    {
        private List<T> m_items = new List<T>();

        public int Count
        {
            get { return m_items.Count; }
        }

        public T this[int index]
        {
            get { return m_items[index]; }
        }

        /// <summary>
        /// The item of that name, or null.
        /// </summary>
        public T this[string name]
        {
            get { return m_items.FirstOrDefault(item => string.Compare(item.Name, name, StringComparison.OrdinalIgnoreCase) == 0); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }

        public bool Contains(T item)
        {
            return m_items.Contains(item);
        }

        public virtual void Add(T item)
        {
            m_items.Add(item);
        }

        public bool Remove(T item)
        {
            return m_items.Remove(item);
        }

        public virtual void Clear()
        {
            m_items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
