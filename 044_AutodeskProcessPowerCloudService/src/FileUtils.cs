using System;
using System.IO;

namespace Autodesk.ProcessPower.CloudService
{
    class FileUtils
    {
        /// <summary>
        /// Returns 0 when the file is missing or unreadable.
        /// </summary>
        public static Int32 GetFileSize(string fname)
        {
            try
            {
                FileInfo fi = new FileInfo(fname);
                // The cast overflows for files of 2 GB or more.
                return (Int32)fi.Length;
            }
            catch
            {
                return 0;
            }
        }
    }
}
