// The .NET 6 Enumerable.Chunk call, for code built on net48.
namespace System.Linq
{
    using System.Collections.Generic;

    internal static class EnumerableChunkCompat
    {
        public static IEnumerable<TSource[]> Chunk<TSource>(this IEnumerable<TSource> source, int size)
        {
            // This is an iterator, so these checks run at the first MoveNext, not at the call.
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (size < 1) throw new ArgumentOutOfRangeException(nameof(size));
            var chunk = new List<TSource>(size);
            foreach (var item in source)
            {
                chunk.Add(item);
                if (chunk.Count == size)
                {
                    // The array is a copy, so clearing the list afterwards leaves the yielded
                    // chunk intact.
                    yield return chunk.ToArray();
                    chunk.Clear();
                }
            }

            // The last chunk may be shorter, e.g. 5 items by 2 give chunks of 2, 2 and 1.
            if (chunk.Count > 0) yield return chunk.ToArray();
        }
    }
}
