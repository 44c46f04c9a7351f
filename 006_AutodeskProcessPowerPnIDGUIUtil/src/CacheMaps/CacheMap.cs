/*
 * Wraps a dictionary as a cache that tallies, on each TryGetValue call, whether the key was found,
 * and exposes those tallies with the entry count.
 */
using System.Collections.Generic;

namespace Autodesk.ProcessPower.PnIDGUIUtil.CacheMaps
{
    internal class CacheMap<T_KEY, T_VALUE> : ICacheStatistics
    {
        private Dictionary<T_KEY, T_VALUE> m_map;
        private ulong m_hits = 0;
        private ulong m_misses = 0;

        public CacheMap()
        {
            m_map = new Dictionary<T_KEY, T_VALUE>();
        }

        /// <summary>
        /// Adds or replaces the entry for the key; writes leave the hit and miss counters
        /// unchanged.
        /// </summary>
        public void SetValue(T_KEY key, T_VALUE value)
        {
            m_map[key] = value;
        }

        /// <summary>
        /// The out parameter comes before the key.
        /// </summary>
        public bool TryGetValue(out T_VALUE value, T_KEY key)
        {
            bool isValueFound = m_map.TryGetValue(key, out value);
            if (isValueFound)
            {
                m_hits++;
            }
            else
            {
                m_misses++;
            }

            return isValueFound;
        }

        public int Count
        {
            get 
            {
                return m_map.Count;
            }
        }

        public ulong Hits
        {
            get { return m_hits; }
        }

        public ulong Misses
        {
            get { return m_misses; }
        }
    }
}
