// The .NET Core Path.TrimEndingDirectorySeparator call, for code built on net48.
namespace System.IO
{
    internal static class PathCompat
    {
        extension(Path)
        {
            public static string TrimEndingDirectorySeparator(string path) =>
                path.Length > 1 && (path[path.Length - 1] == Path.DirectorySeparatorChar || path[path.Length - 1] == Path.AltDirectorySeparatorChar)
                    && Path.GetPathRoot(path) != path
                    ? path.Substring(0, path.Length - 1)
                    : path;
        }
    }
}
