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

        /// <summary>What is wrong with a file or path name (015's project dialogs read it under several names).</summary>
        public enum ErrorStatus
        {
            OK,
            InvalidChar,
            LongFileName,
            Success = OK,
            INVALID_CHARS = InvalidChar,
            FilenameTooLong = LongFileName,
            PATH_EXCEEDS_260_CHARS = LongFileName
        }

        /// <summary>A file name (no folder): no character a file name can't hold, at most 255 characters.</summary>
        public static ErrorStatus IsValidFilename(string fileName)
        {
            if (fileName == null || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || fileName.IndexOfAny(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
                return ErrorStatus.InvalidChar;
            return fileName.Length > 255 ? ErrorStatus.LongFileName : ErrorStatus.OK;
        }

        /// <summary>A full path: no character a path can't hold, shorter than 260 characters.</summary>
        public static ErrorStatus IsValidPathname(string path)
        {
            if (path == null || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return ErrorStatus.InvalidChar;
            return path.Length >= 260 ? ErrorStatus.LongFileName : ErrorStatus.OK;
        }

        /// <summary>
        /// The file a project file element names: its relativeFileName below directory when that file is there, else
        /// its fileName (the absolute path it was saved with).
        /// </summary>
        public static string ResolveFileName(string directory, System.Xml.XmlNode node)
        {
            System.Xml.XmlElement element = node as System.Xml.XmlElement;
            if (element == null)
                return string.Empty;
            string relative = element.GetAttribute("relativeFileName").Replace('\\', Path.DirectorySeparatorChar);
            string fileName = element.GetAttribute("fileName");
            if (!string.IsNullOrEmpty(relative) && !string.IsNullOrEmpty(directory))
            {
                string resolved = Path.Combine(directory, relative);
                if (File.Exists(resolved) || string.IsNullOrEmpty(fileName))
                    return resolved;
            }
            return fileName;
        }
    }
}
