using System;

namespace IsoConfigEditor
{
    /// <summary>
    /// To make a class in static and also to have extentions for those methods 
    /// which are not available as string class inherited methods.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// An empty toCheck always matches because IndexOf returns 0 for it. A null source throws.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            return source.IndexOf(toCheck, comp) >= 0;
        }
    }
}
