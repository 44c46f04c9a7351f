using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.CloudService
{
    internal static class CollectionExtensions
    {
        /// <summary>Runs the action on each element, in the collection's order.</summary>
        internal static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
                action(item);
        }
    }
}
