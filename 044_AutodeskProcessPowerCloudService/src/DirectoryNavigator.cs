/*
 * Holds de-duplicated lists of directory and file paths and answers, from those lists alone and
 * without touching the disk, which entries sit directly under a given folder. A caller walks a
 * tree by calling GetDirectories again on each path it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.ProcessPower.CloudService
{
    public class DirectoryNavigator
    {
        private string[] m_dirs;
        private string[] m_files;

        public DirectoryNavigator(string[] dirs, string[] files)
        {
            // filter directory and file lists to make them unique
            {
                // Case-insensitive keys collapse paths that differ only in letter case, such as
                // "C:\A" and "c:\a"; the indexer keeps the spelling seen first.
                var dict = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
                foreach (var d in dirs) { dict[d] = true; }
                m_dirs = dict.Keys.ToArray();

                dict.Clear();
                foreach (var c in files) { dict[c] = true; }
                m_files = dict.Keys.ToArray();
            }
        }

        public string[] GetDirectories(string root)
        {
            var pattern = root + Path.DirectorySeparatorChar;
            var len = pattern.Length;
            // Keeps only direct children: with root "C:\P", "C:\P\A" matches, "C:\P\A\B" is
            // rejected because the remainder holds another separator, and "C:\P\" itself is
            // rejected by the length check.
            var retval =
                from k in m_dirs
                where (k.StartsWith(pattern, StringComparison.OrdinalIgnoreCase)
                    && k.Length > len && !k.Substring(len).Contains(Path.DirectorySeparatorChar))
                select k;
            return retval.ToArray();
        }

        public string[] GetFiles(string root)
        {
            var pattern = root + Path.DirectorySeparatorChar;
            var len = pattern.Length;
            var retval =
                from k in m_files
                where (k.StartsWith(pattern, StringComparison.OrdinalIgnoreCase)
                    && k.Length > len && !k.Substring(len).Contains(Path.DirectorySeparatorChar))
                select k;
            return retval.ToArray();
        }

        public string[] AllDirectories
        {
            get
            {
                return m_dirs;
            }
        }

        public string[] AllFiles
        {
            get
            {
                return m_files;
            }
        }
    }
}
