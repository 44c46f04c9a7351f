// Stand-in for the CAD host's object list (Autodesk.AutoCAD.DatabaseServices.DBObjectCollection).
using System.Collections;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DBObjectCollection : IList<DBObject>, IList, IDisposable
    {
        private readonly List<DBObject> m_objects = new List<DBObject>();

        public DBObjectCollection() { }
        internal DBObjectCollection(IEnumerable<DBObject> objects) { m_objects.AddRange(objects); }

        public int Count => m_objects.Count;
        public bool IsReadOnly => false;
        public DBObject this[int index] { get => m_objects[index]; set => m_objects[index] = value; }

        public int Add(DBObject obj) { m_objects.Add(obj); return m_objects.Count - 1; }
        void ICollection<DBObject>.Add(DBObject obj) => m_objects.Add(obj);
        public void Clear() => m_objects.Clear();
        public bool Contains(DBObject obj) => m_objects.Contains(obj);
        public void CopyTo(DBObject[] array, int index) => m_objects.CopyTo(array, index);
        public int IndexOf(DBObject obj) => m_objects.IndexOf(obj);
        public void Insert(int index, DBObject obj) => m_objects.Insert(index, obj);
        public bool Remove(DBObject obj) => m_objects.Remove(obj);
        void IList.Remove(object value) => m_objects.Remove((DBObject)value);
        public void RemoveAt(int index) => m_objects.RemoveAt(index);
        public IEnumerator<DBObject> GetEnumerator() => m_objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_objects.GetEnumerator();
        /// <summary>
        /// Dispose does nothing in this stub, whereas the host's Dispose releases the collection's
        /// native array.
        /// </summary>
        public void Dispose() { }

        bool IList.IsFixedSize => false;
        object IList.this[int index] { get => m_objects[index]; set => m_objects[index] = (DBObject)value; }
        int IList.Add(object value) => Add((DBObject)value);
        bool IList.Contains(object value) => m_objects.Contains(value as DBObject);
        int IList.IndexOf(object value) => m_objects.IndexOf(value as DBObject);
        void IList.Insert(int index, object value) => Insert(index, (DBObject)value);
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => this;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)m_objects).CopyTo(array, index);
    }
}
