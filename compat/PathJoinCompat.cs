// The .NET Core Path.Join(string, string) call, for code built on net48: joins with one separator, never treats the
// second part as rooted, and skips an empty part.
namespace System.IO
{
    internal static class PathJoinCompat
    {
        extension(Path)
        {
            public static string Join(string path1, string path2) =>
                string.IsNullOrEmpty(path1) ? path2 ?? string.Empty
                : string.IsNullOrEmpty(path2) ? path1
                : path1 + (IsSeparator(path1[path1.Length - 1]) || IsSeparator(path2[0]) ? string.Empty : Path.DirectorySeparatorChar.ToString()) + path2;
        }

        private static bool IsSeparator(char c) => c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar;
    }
}
