/*
 * Starts a process for the given string and ignores any failure to start it. With the default
 * UseShellExecute false, the string has to name an executable to run rather than a document or web
 * address.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Autodesk.ProcessPower.PnPCommonUIMgdCs
{
    public class ProcessUtils
    {
        public static void StartProcess(string url, bool bUseShellExecute = false)
        {
            if (string.IsNullOrEmpty(url))
                return;

            try
            {
                Process proc = new Process();
                proc.StartInfo = new ProcessStartInfo(url);
                proc.StartInfo.UseShellExecute = bUseShellExecute;
                proc.Start();
            }
            catch
            {
            }
        }
    }
}
