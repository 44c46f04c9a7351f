/*
 * Measures how long a using block takes and, on Dispose, appends the message and elapsed
 * milliseconds to the file named by the P360Log app setting. A line is written only when the
 * VaultTimingSwitch diagnostic switch is enabled and more than 5 ms have elapsed.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Autodesk.ProcessPower.CloudService
{
    internal class Timer : IDisposable
    {
        private string m_msg;
        private Stopwatch sw = new Stopwatch();
        private static BooleanSwitch s_ReportTimeSwitch;
        private static string s_logfile;

        internal Timer(string msg)
        {
            // The switch and log path are read only by the first Timer created and are shared by
            // every later instance.
            if (s_ReportTimeSwitch == null)
            {
                s_ReportTimeSwitch = new BooleanSwitch("VaultTimingSwitch", "Report vault ops timing Switch");
                s_logfile = System.Configuration.ConfigurationManager.AppSettings["P360Log"];
            }
            m_msg = msg;
            sw.Start();
        }

        public string Message
        {
            get { return m_msg; }
            set { m_msg = value; }
        }

        public void Dispose()
        {
            sw.Stop();
            if (sw.ElapsedMilliseconds > 5 && s_ReportTimeSwitch != null && s_ReportTimeSwitch.Enabled)
            {
                if (!string.IsNullOrEmpty(s_logfile))
                {
                    File.AppendAllLines(s_logfile, new string[] { string.Format("{0}: {1} {2};\n", DateTime.Now, m_msg, sw.ElapsedMilliseconds) });
                }
            }
        }
    }
}
