/*
 * Runs xperf.exe, which must be in the same folder as the agent executable, and reports success as
 * a bool. StopRegisteredLoggers builds one xperf command that stops each configured logger and
 * writes the merged trace to an ETL file. If that command succeeds, it deletes each logger's own
 * log file and returns the merged file's path; otherwise it returns null.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using PerfMonAgent.DataContract;

namespace PerfMonAgent.Utility
{
    static class XPerf
    {
        /// <summary>
        /// Returns true only when xperf exits with code 0 within timeout milliseconds; on timeout
        /// the process is killed, and any exception, including no xperf.exe being found, also gives
        /// false.
        /// </summary>
        public static bool ExecuteXperfWithArgs(string args, int timeout = 30000)
        {
            try
            {
                string executablePath = Application.ExecutablePath;
                executablePath = Path.GetDirectoryName(executablePath);
                string xperfPath = Directory.GetFiles(executablePath, "xperf.exe", SearchOption.TopDirectoryOnly).First();
                ProcessStartInfo startInfo = new ProcessStartInfo(xperfPath, args);
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.WorkingDirectory = executablePath;
                Logging.TraceMessage("Executing " + xperfPath + args);
                Process xperfProcess = Process.Start(startInfo);
                xperfProcess.WaitForExit(timeout);
                if (!xperfProcess.HasExited)
                {
                    Logging.TraceMessage("Timeout waiting to start " + xperfPath);
                    xperfProcess.Kill();
                    return false;
                }
                Logging.TraceMessage("Exited with code " + xperfProcess.ExitCode.ToString() + " " + xperfPath);

                return (xperfProcess.ExitCode == 0);
            }
            catch (Exception e)
            {
                Logging.ReportException(e);
                return false;
            }
        }
        public static string StopRegisteredLoggers(Config config, string etlFileName, int timeout)
        {
            Logging.TraceMessage("Stopping registered loggers");
            // With no name given, the merged trace goes to a random file name in the temp folder.
            if (etlFileName == null) etlFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                 StringBuilder builder = new StringBuilder();
                foreach (DataContract.XPerfSetting setting in config.LoggerSettings.Settings)
                {
                    // A logger name follows -stop only when the setting's Arg contains the
                    // $(ThisLoggerName) placeholder, so settings "A" (with it) and "B" (without)
                    // give " -stop A -stop  -d \"path\"".
                    string loggerName = setting.Arg.Contains("$(ThisLoggerName)") ? setting.Name : "";
                    builder.AppendFormat(" -stop {0}", loggerName);
                }
                builder.AppendFormat(" -d \"{0}\"", etlFileName);
                if (!ExecuteXperfWithArgs(builder.ToString(), timeout)) return null;

            }
            catch (Exception e)
            {
                Logging.ReportException(e);
                return null;
            }
            // The per-logger files are deleted only after xperf succeeded; each failed delete is
            // logged and the loop moves on.
            foreach (DataContract.XPerfSetting setting in config.LoggerSettings.Settings)
            {
                try
                {
                    Logging.TraceMessage("Deleting file " + setting.LogFileName);
                    File.Delete(setting.LogFileName);
                }
                catch (Exception e)
                {
                    Logging.ReportException(e);
                }
            }
            return etlFileName;
        }
    }
}
