// The .NET Core string.Split(string) call, for code built on net48 whose files import System.Text but not System.
namespace System.Text
{
    internal static class StringSplitTextCompat
    {
        public static string[] Split(this string text, string separator) =>
            text.Split(new[] { separator }, StringSplitOptions.None);
    }
}
