using System;
using System.IO;

namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>File path helpers of the project manager.</summary>
    public static class FileHelper
    {
        /// <summary>The path relative to the folder (with ..\ steps where it lies outside it); a path on another root stays as it is.</summary>
        public static string RelativePathTo(string fromDirectory, string toPath)
        {
            var from = new Uri(Path.GetFullPath(fromDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar);
            var to = new Uri(Path.GetFullPath(toPath));
            if (from.Scheme != to.Scheme || !string.Equals(Path.GetPathRoot(from.LocalPath), Path.GetPathRoot(to.LocalPath), StringComparison.OrdinalIgnoreCase))
                return toPath;
            string relative = Uri.UnescapeDataString(from.MakeRelativeUri(to).ToString()).Replace('/', Path.DirectorySeparatorChar);
            return relative.Length == 0 ? "." : relative;
        }
    }
}
