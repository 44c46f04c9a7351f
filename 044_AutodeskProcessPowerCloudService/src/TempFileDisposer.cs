using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.ProcessPower.CloudService
{
    /// <summary>
    /// Deletes registered temp files on Dispose unless each one was added with keep set to true.
    /// </summary>
    public class TempFileDisposer : IDisposable
    {
        // a list of filenames to try to delete
        // and a boolean flag to see if we should keep the temporary files
        List<Tuple<string, bool>> m_files = new List<Tuple<string, bool>>();

        public TempFileDisposer()
        {

        }

        public void Dispose()
        {
            // deal with left over temp files
            foreach (var f in m_files)
            {
                // Each deletion is isolated so that a locked or vanished file does not stop
                // cleanup of the rest.
                try
                {
                    if (File.Exists(f.Item1))
                    {
                        if (!f.Item2) { File.Delete(f.Item1); }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Duplicate names are allowed; the second delete attempt just finds the file gone.
        /// </summary>
        public void Add(string filename, bool keep = false)
        {
            m_files.Add(new Tuple<string, bool>(filename, keep));
        }

        public void AddRange(IEnumerable<string> fileNames)
        {
            // Files added in bulk are always deleted on Dispose.
            m_files.AddRange(fileNames.Select(c => new Tuple<string, bool>(c, false)));
        }
    }
}
