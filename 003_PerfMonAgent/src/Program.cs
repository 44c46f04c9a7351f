using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using PerfMonAgent.Command;
using PerfMonAgent.Utility;
using PerfMonAgent.DataContract;
using PerfMonAgent.Properties;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace PerfMonAgent
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main()
        {
            // Sometimes when Agent is run from Qt Widget, Windows decides to emulate IE7
            // instead of using the most up to date available IE.
            // Make sure that doesn't happen.
            Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", "AcPerfMonAgent.exe", 10001);
            // The emulation value above is keyed by executable name, so it only applies while the
            // file is named AcPerfMonAgent.exe.
            CommandLineParser parser = new CommandLineParser();
            int err = 0;
            bool parseOK = parser.Parse(Environment.GetCommandLineArgs());
            // Must be set before InitTraces, which creates the trace buffer only when tracing is
            // on.
            Logging.TraceEnabled = parser.Options.ContainsKey(CommandOption.kTrace);
            Logging.InitTraces();
            Logging.TraceMessage("Starting AcPerfMonAgent process " + Process.GetCurrentProcess().Id.ToString());
            // A failed parse prints usage and exits with 1. The usage command's own result is
            // ignored.
            if (parseOK)
            {
                err = CommandDispatcher.DispatchCommand(parser.Action, parser.Options);
            }
            else
            {
                CommandDispatcher.DispatchCommand(CommandAction.kUsage, null);
                err = 1;
            }
            Logging.TraceMessage("Stopping AcPerfMonAgentProcess " + Process.GetCurrentProcess().Id.ToString() + " with code " + err.ToString());
            // Traces stay in memory until this flush.
            Logging.FlushTraces();
            return err;
        }
    }
}
