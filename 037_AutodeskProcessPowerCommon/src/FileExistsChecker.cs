using System;
using System.IO;
using System.Threading.Tasks;

namespace Autodesk.ProcessPower.Common
{
    /// <summary>
    /// Whether a file exists, asked with a time limit: a path on an unreachable share can hang the check,
    /// so a check that has not answered in time counts as not found.
    /// </summary>
    public static class FileExistsChecker
    {
        public static bool FileExists(string path, int timeoutMilliseconds)
        {
            if (String.IsNullOrEmpty(path))
                return false;
            Task<bool> check = Task.Run(() => File.Exists(path));
            return check.Wait(timeoutMilliseconds) && check.Result;
        }
    }
}
