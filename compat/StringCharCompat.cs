// The .NET Core string.StartsWith(char) call, for code built on net48.
namespace System
{
    internal static class StringCharCompat
    {
        public static bool StartsWith(this string text, char value) => text.Length > 0 && text[0] == value;
    }
}
