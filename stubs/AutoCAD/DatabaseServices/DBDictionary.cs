// Stand-in for the CAD host's dictionary object (Autodesk.AutoCAD.DatabaseServices.DBDictionary): named entries that
// own their objects; the named objects dictionary and extension dictionaries are of this kind.
using System.Collections;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public class DBDictionary : DBObject, IEnumerable<DBDictionaryEntry>
    {
        private List<KeyValuePair<string, ObjectId>> m_entries = new List<KeyValuePair<string, ObjectId>>();

        private IEnumerable<KeyValuePair<string, ObjectId>> Live => m_entries.Where(e => !e.Value.IsErased);

        public int Count => Live.Count();

        public bool Contains(string key) => Live.Any(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));

        public bool Contains(ObjectId id) => Live.Any(e => e.Value == id);

        public ObjectId GetAt(string key)
        {
            foreach (var entry in Live)
                if (string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase))
                    return entry.Value;
            throw new Runtime.Exception(ErrorStatus.KeyNotFound, key);
        }

        public string NameAt(ObjectId id) => Live.FirstOrDefault(e => e.Value == id).Key;

        /// <summary>Adds (or replaces) an entry; an object not yet in the database is added to it, owned by this dictionary.</summary>
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (newValue == null)
                throw new Runtime.Exception(ErrorStatus.NullObjectPointer);
            if (string.IsNullOrEmpty(searchKey))
                throw new Runtime.Exception(ErrorStatus.InvalidInput);
            AssertWriteEnabled();
            if (newValue.Database == null)
                Database.AddDBObject(newValue, ObjectId);
            int index = m_entries.FindIndex(e => string.Equals(e.Key, searchKey, StringComparison.OrdinalIgnoreCase));
            var entry = new KeyValuePair<string, ObjectId>(searchKey, newValue.ObjectId);
            // Replacing an entry only swaps the id, and the old object stays in the database;
            // AutoCAD's SetAt erases the object that the key held before.
            if (index >= 0)
                m_entries[index] = entry;
            else
                m_entries.Add(entry);
            return newValue.ObjectId;
        }

        public ObjectId Remove(string key)
        {
            AssertWriteEnabled();
            int index = m_entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new Runtime.Exception(ErrorStatus.KeyNotFound, key);
            ObjectId id = m_entries[index].Value;
            m_entries.RemoveAt(index);
            return id;
        }

        public void Remove(ObjectId id)
        {
            AssertWriteEnabled();
            if (m_entries.RemoveAll(e => e.Value == id) == 0)
                throw new Runtime.Exception(ErrorStatus.KeyNotFound);
        }

        public void SetName(string oldName, string newName)
        {
            AssertWriteEnabled();
            int index = m_entries.FindIndex(e => string.Equals(e.Key, oldName, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new Runtime.Exception(ErrorStatus.KeyNotFound, oldName);
            m_entries[index] = new KeyValuePair<string, ObjectId>(newName, m_entries[index].Value);
        }

        internal void AddEntry(string key, ObjectId id) => m_entries.Add(new KeyValuePair<string, ObjectId>(key, id));

        internal string KeyOf(ObjectId id) => m_entries.FirstOrDefault(e => e.Value == id).Key;

        public DbDictionaryEnumerator GetEnumerator() => new DbDictionaryEnumerator(Live.Select(e => new DBDictionaryEntry(e.Key, e.Value)).ToList());
        IEnumerator<DBDictionaryEntry> IEnumerable<DBDictionaryEntry>.GetEnumerator() => GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class DbDictionaryEnumerator : IEnumerator<DBDictionaryEntry>
    {
        private readonly List<DBDictionaryEntry> m_entries;
        private int m_index = -1;

        internal DbDictionaryEnumerator(List<DBDictionaryEntry> entries) { m_entries = entries; }

        public DBDictionaryEntry Current => m_entries[m_index];
        public string Key => Current.Key;
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++m_index < m_entries.Count;
        public void Reset() => m_index = -1;
        public void Dispose() { }
    }
}
