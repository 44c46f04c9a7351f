using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// A dictionary keyed by two keys, as the cloud services keep one client per region and session.
    /// </summary>
    public class MultiKeyDictionary<K1, K2, V>
    {
        private readonly Dictionary<Tuple<K1, K2>, V> m_items = new Dictionary<Tuple<K1, K2>, V>();

        public V this[K1 key1, K2 key2] => m_items[Tuple.Create(key1, key2)];

        public bool ContainsKey(K1 key1, K2 key2) => m_items.ContainsKey(Tuple.Create(key1, key2));

        public void Add(K1 key1, K2 key2, V value) => m_items.Add(Tuple.Create(key1, key2), value);

        public bool Remove(K1 key1, K2 key2) => m_items.Remove(Tuple.Create(key1, key2));
    }
}
