using System;
using System.IO;

namespace Autodesk.ProcessPower.ProjectManager
{
    /// <summary>
    /// Keeps a file's path relative to a base folder in step with its absolute path: Normalize(absolute) makes
    /// RelativePath the absolute path's path below the folder (with ..\ steps where it lies outside it); false, leaving
    /// RelativePath as it was, when the absolute path is empty or on another root.
    /// </summary>
    public class FileRelativePathSolver
    {
        private readonly string m_baseDirectory;

        public FileRelativePathSolver(string baseDirectory, string relativePath)
        {
            m_baseDirectory = baseDirectory;
            RelativePath = relativePath;
        }

        public string RelativePath { get; private set; }

        public bool Normalize(string absolutePath)
        {
            if (string.IsNullOrEmpty(absolutePath) || string.IsNullOrEmpty(m_baseDirectory) || !Path.IsPathRooted(absolutePath))
                return false;
            string relative = FileHelper.RelativePathTo(m_baseDirectory, absolutePath);
            if (Path.IsPathRooted(relative))
                return false;
            RelativePath = relative;
            return true;
        }
    }

    /// <summary>The same for a folder (FileRelativePathSolver's rules).</summary>
    public class DirectoryRelativePathSolver : FileRelativePathSolver
    {
        public DirectoryRelativePathSolver(string baseDirectory, string relativePath)
            : base(baseDirectory, relativePath)
        {
        }
    }
}
