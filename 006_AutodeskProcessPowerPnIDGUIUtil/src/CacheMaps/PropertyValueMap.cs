/*
 * Caches string values by row id and then by property name in a two-level dictionary, and counts
 * lookup hits and misses. SetValue never changes the counters; only TryGetValue does.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDGUIUtil.CacheMaps
{
    internal class PropertyValueMap : ICacheStatistics
    {
        private ulong m_hits = 0UL;
        Dictionary<int, Dictionary<string, string>> m_map;
        private ulong m_misses = 0UL;

        public PropertyValueMap()
        {
            m_map = new Dictionary<int, Dictionary<string, string>>();
        }

        /// <summary>
        /// Counts row ids, not name/value pairs, so one row holding three names counts as 1.
        /// </summary>
        public int Count => m_map.Count;

        public ulong Hits => m_hits;

        public ulong Misses => m_misses;

        public void SetValue(int rowId, string name, string value)
        {
            Dictionary<string, string> map = null;
            if (!m_map.TryGetValue(rowId, out map))
            {
                // Creates a row's inner map on its first write, so later names for that row go
                // into it.
                map = m_map[rowId] = new Dictionary<string, string>();
            }
            // Replaces any value already stored under this name.
            map[name] = value;
        }

        /// <summary>
        /// Counts a miss whether the row is absent or the row lacks the name, and leaves value null
        /// on a miss.
        /// </summary>
        public bool TryGetValue(out string value, int rowId, string name)
        {
            value = null;
            Dictionary<string, string> map = null;
            bool b = m_map.TryGetValue(rowId, out map);
            if (b)
            {
                b = map.TryGetValue(name, out value);
            }
            if (b)
            {
                m_hits++;
            }
            else
            {
                m_misses++;
            }
            return b;
        }
    }
}
