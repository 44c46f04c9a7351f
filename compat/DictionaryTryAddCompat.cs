// The .NET Core 2 Dictionary.TryAdd call, for code built on net48.
namespace System.Collections.Generic
{
    internal static class DictionaryTryAddCompat
    {
        public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
                return false;
            dictionary.Add(key, value);
            return true;
        }
    }
}
