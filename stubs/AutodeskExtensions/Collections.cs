// Stands in for the maker's Autodesk.Extensions.Collections (sequence helpers) and its exception helper.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Extensions.Collections
{
    public static class EnumerableExtensions
    {
        // The items in lists of at most size, in order; the last list holds what is left.
        public static IEnumerable<IList<T>> Chunk<T>(this IEnumerable<T> source, int size)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (size < 1) throw new ArgumentOutOfRangeException(nameof(size));
            var chunk = new List<T>(size);
            foreach (var item in source)
            {
                chunk.Add(item);
                if (chunk.Count == size)
                {
                    yield return chunk;
                    chunk = new List<T>(size);
                }
            }

            if (chunk.Count > 0) yield return chunk;
        }

        public static Maybe<T> FirstOrMaybe<T>(this IEnumerable<T> source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            foreach (var item in source) return new Maybe<T>(item);
            return Maybe<T>.None;
        }
    }
}

namespace Autodesk.Extensions
{
    public static class ExceptionExtensions
    {
        // The messages of the exception and all it wraps (inner and aggregated), each on its own line after the first.
        public static string ExtractAllMessage(this Exception exception)
        {
            var messages = new List<string>();
            void Collect(Exception ex)
            {
                if (ex == null) return;
                messages.Add(ex.Message);
                if (ex is AggregateException aggregate) aggregate.InnerExceptions.ToList().ForEach(Collect);
                else Collect(ex.InnerException);
            }

            Collect(exception);
            return string.Join(Environment.NewLine, messages);
        }
    }
}
