// The .NET Core KeyValuePair<TKey, TValue>.Deconstruct, so `foreach (var (key, value) in dictionary)` builds on net48.
namespace System.Collections.Generic
{
    internal static class KeyValuePairCompat
    {
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }
    }
}
