// The .NET 7 Enumerable.Order call, for code built on net48.
namespace System.Linq
{
    using System.Collections.Generic;

    internal static class EnumerableOrderCompat
    {
        public static IOrderedEnumerable<T> Order<T>(this IEnumerable<T> source, IComparer<T> comparer = null) =>
            source.OrderBy(item => item, comparer);
    }
}
