// The .NET Core string.Split(string) and Split(char, int) calls, for code built on net48.
namespace System
{
    internal static class StringSplitCompat
    {
        public static string[] Split(this string text, string separator) =>
            text.Split(new[] { separator }, StringSplitOptions.None);

        public static string[] Split(this string text, char separator, int count) =>
            text.Split(new[] { separator }, count);
    }
}
