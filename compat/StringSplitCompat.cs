// The .NET Core string.Split(string) call, for code built on net48.
namespace System
{
    internal static class StringSplitCompat
    {
        public static string[] Split(this string text, string separator) =>
            text.Split(new[] { separator }, StringSplitOptions.None);
    }
}
