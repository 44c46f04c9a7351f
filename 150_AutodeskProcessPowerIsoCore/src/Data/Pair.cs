/*
 * Bundles two values of the same type, with a helper that builds one without naming the type.
 */
namespace Autodesk.ProcessPower.Iso.Data
{
    /// <summary>
    /// Two values of one type.
    /// </summary>
    public struct Pair<T>
    {
        public Pair(T first, T second)
        {
            First = first;
            Second = second;
        }

        public T First { get; set; }

        public T Second { get; set; }
    }
}

namespace Autodesk.ProcessPower.Iso.Data
{
    public static class Pair
    {
        /// <summary>
        /// T is inferred from the arguments: Pair.Create(1, 2) gives a Pair&lt;int&gt;.
        /// </summary>
        public static Pair<T> Create<T>(T first, T second) => new Pair<T>(first, second);
    }
}
