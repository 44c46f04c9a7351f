// The .NET Core string.Contains(char) call, for code built on net48.
namespace System
{
    internal static class StringContainsCharCompat
    {
        public static bool Contains(this string text, char value) => text.IndexOf(value) >= 0;
    }
}
