/*
 * Turns a space-separated search string into one regex per term, through
 * Helper_Column.MakePattern, and tied to a property name. A string matches only if every term's
 * pattern matches it.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

namespace Autodesk.ProcessPower.PnP3dCustomControlLibrary
{
    public class SearchRegex
    {
        readonly List<Regex> m_regexList = new List<Regex>();
        public SearchRegex(string propName, string searchstr = null)
        {
            PropertyName = propName;

            if (!string.IsNullOrEmpty(searchstr))
            {
                m_regexList.AddRange(searchstr.Split(' ').Select(x => Helper_Column.MakePattern(x)));
            }
        }

        public string PropertyName
        {
            get; private set;
        }

        public bool IsMatch(string str)
        {
            // All returns true on an empty list, so a search with no terms matches every string.
            return m_regexList.All(x => x.IsMatch(str));
        }

        public bool IsMatchAll()
        {
            // Becomes true when the search string was null or empty, so callers can skip per-row
            // matching.
            return m_regexList == null || m_regexList.Count == 0;
        }
    }
}
