/*
 * Keeps a list of values per key: Add creates a key's list on its first value, and Remove drops
 * the key once its list empties. Null keys are rejected with ArgumentNullException.
 */
namespace Autodesk.ProcessPower.ReportCreatorUtils
{
    using System;
    using System.Collections.Generic;

    public class MultiValueDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        public void Add(TKey key, TValue value)
        {
            if (key == null) throw new ArgumentNullException("key");
            List<TValue> items = null;
            if (!TryGetValue(key, out items))
            {
                items = new List<TValue>();
                // Resolves to the base Dictionary.Add because items is a List<TValue>. The stored
                // list is the same reference, so appending afterwards still updates the entry.
                Add(key, items);
            }
            items.Add(value);
        }

        public bool ContainsValue(TKey key, TValue value)
        {
            if (key == null) throw new ArgumentNullException("key");
            List<TValue> items = null;
            return TryGetValue(key, out items) && items.Contains(value);
        }

        public void Remove(TKey key, TValue value)
        {
            if (key == null) throw new ArgumentNullException("key");
            List<TValue> items = null;
            if (TryGetValue(key, out items))
            {
                items.Remove(value);
                // Drops the key once its last value goes, so ContainsKey stays false for keys with
                // no values. Remove(key) here is the base Dictionary.Remove.
                if (items.Count <= 0)
                {
                    Remove(key);
                }
            }
        }

        public List<TValue> GetValues(TKey key, bool returnEmptySet)
        {
            List<TValue> values = null;
            // For a missing key with returnEmptySet false, the result is null. The new empty list
            // is only returned and is never stored in the dictionary.
            if (!TryGetValue(key, out values) && returnEmptySet)
            {
                values = new List<TValue>();
            }
            return values;
        }
    }
}
