// Stand-in for the CAD host's id list (Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection).
using System.Collections;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class ObjectIdCollection : IList<ObjectId>, IList, IDisposable
    {
        private readonly List<ObjectId> m_ids = new List<ObjectId>();

        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { m_ids.AddRange(ids); }

        public int Count => m_ids.Count;
        public bool IsReadOnly => false;
        public ObjectId this[int index] { get => m_ids[index]; set => m_ids[index] = value; }

        public int Add(ObjectId id) { m_ids.Add(id); return m_ids.Count - 1; }
        void ICollection<ObjectId>.Add(ObjectId id) => m_ids.Add(id);
        public void Clear() => m_ids.Clear();
        public bool Contains(ObjectId id) => m_ids.Contains(id);
        public void CopyTo(ObjectId[] array, int index) => m_ids.CopyTo(array, index);
        public int IndexOf(ObjectId id) => m_ids.IndexOf(id);
        public void Insert(int index, ObjectId id) => m_ids.Insert(index, id);
        public bool Remove(ObjectId id) => m_ids.Remove(id);
        void IList.Remove(object value) => m_ids.Remove((ObjectId)value);
        public void RemoveAt(int index) => m_ids.RemoveAt(index);
        public IEnumerator<ObjectId> GetEnumerator() => m_ids.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_ids.GetEnumerator();
        /// <summary>
        /// This frees nothing here, while disposing the host's collection releases the native id
        /// array it wraps.
        /// </summary>
        public void Dispose() { }

        bool IList.IsFixedSize => false;
        object IList.this[int index] { get => m_ids[index]; set => m_ids[index] = (ObjectId)value; }
        int IList.Add(object value) => Add((ObjectId)value);
        bool IList.Contains(object value) => value is ObjectId id && Contains(id);
        int IList.IndexOf(object value) => value is ObjectId id ? IndexOf(id) : -1;
        void IList.Insert(int index, object value) => Insert(index, (ObjectId)value);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)m_ids).CopyTo(array, index);
    }
}
