/*
 * Groups a port, key and process handle, defaulting to -1, empty and null.
 */
using System.Diagnostics;

namespace AcDasLocalLauncherLib
{
    class DasLocalProcessInfo
    {
        public int Port = -1;
        public string ApiKey = "";
        public Process DasLocalProcess = null;
    }
}
