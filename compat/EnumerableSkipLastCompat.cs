// The .NET Core Enumerable.SkipLast call, for code built on net48.
namespace System.Linq
{
    using System.Collections.Generic;

    internal static class EnumerableSkipLastCompat
    {
        public static IEnumerable<T> SkipLast<T>(this IEnumerable<T> source, int count)
        {
            List<T> items = source.ToList();
            return items.Take(Math.Max(0, items.Count - count));
        }
    }
}
