/*
 * Returns a file's length in bytes, and 0 instead of throwing when the file is missing,
 * inaccessible or badly named.
 */
using System;
using System.IO;

namespace Autodesk.ProcessPower.CloudService
{
    class FileUtils
    {
        public static Int64 GetFileSize(string fname)
        {
            try
            {
                FileInfo fi = new FileInfo(fname);
                return fi.Length;
            }
            catch
            {
                return 0;
            }
        }
    }
}
