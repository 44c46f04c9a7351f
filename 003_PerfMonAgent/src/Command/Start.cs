using PerfMonAgent.DataContract;
using PerfMonAgent.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;

namespace PerfMonAgent.Command
{
    /// <summary>
    /// Start command: checks arguments, makes sure the events are registered, starts every logger,
    /// saves the config, and launches the monitor process.
    /// </summary>
    public class Start: ICommand
    {
        public virtual int Invoke(Dictionary<int, object> args)
        {
            DataContract.Config c;

            // Build config data from the command line. Exit if there are any problems
            var buildConfigResult = BuildConfigData(args, out c);
            if (buildConfigResult != ReturnCode.kOk)
                return (int)buildConfigResult;

            // Ensure the host application generates the Etl events
            if (!EtlEventsRegistered() &&
                !RegisterETLEvents(c.ProcessId))
                return (int)ReturnCode.kNoAcEvents;

             // now spin up all the requested loggers with their switches, filters and parameters
            IDictionary<string, string> paramDictionary = new Dictionary<string, string>
            {
                { "$(ThisPid)", c.ProcessId.ToString() },
                { "$(ThisLoggerName)", "" }
            };

            int retVal = 0;
            foreach (XPerfSetting setting in c.LoggerSettings.Settings)
            {
                // create the name for the logger output file
                setting.LogFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                paramDictionary["$(ThisLoggerName)"] = setting.Name;

                // Replace free variables on the XPerf command line with instance specific values
                StringBuilder xperfArgs = new StringBuilder(SubstituteXperfParams(setting.Arg, paramDictionary));

                // Append the name of the file receiving data
                xperfArgs.AppendFormat(" -f \"{0}\"", setting.LogFileName);

                // If any logger fails to start, the loop stops and every logger already started is
                // stopped below.
                if (!XPerf.ExecuteXperfWithArgs(xperfArgs.ToString(), 30000))
                {
                    retVal = (int)ReturnCode.kLoggerFailed;
                    break;
                }
            }

            // copy the configuration to a temp file and send it to the located process through args
            string configFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Logging.TraceMessage("Start is saving config file to " + configFile);
                // CreateNew fails if the file already exists, so an existing file is never
                // overwritten.
                using (var fileStream = new FileStream(configFile, FileMode.CreateNew))
                {
                    DataContract.Config.WriteToStream(fileStream, c);
                }
            }
            catch (Exception e)
            {
                Logging.ReportException(e);

                retVal = (int)ReturnCode.kCantSaveConfig;
            }

            // stop all the loggers and abort if there was a problem
            if (retVal != 0)
            {
                Logging.TraceMessage("Start is aborting due to error code " + retVal.ToString());
                // Passing null asks for the loggers to be stopped without producing a merged file.
                var etlFile = XPerf.StopRegisteredLoggers(c, null, 60000);

                // etlFile should be null due to passing null to XPerf.StopRegisteredLoggers
                if (etlFile != null)
                    File.Delete(etlFile);

                return retVal;
            }

            // other instance properties to send over command line
            Process monitor = null;
            try
            {
                string monitorArgs = string.Format("/monitor /config=\"{0}\"", configFile);
                if (Logging.TraceEnabled)
                {
                    monitorArgs += " /trace";
                }
                Logging.TraceMessage("Start is invoking the monitor with args " + monitorArgs);
                var startInfo = new ProcessStartInfo("AcPerfMonAgent.exe", monitorArgs);
                startInfo.UseShellExecute = false;
                monitor = Process.Start(startInfo);
            }
            catch (Exception e)
            {
                Logging.ReportException(e);
                retVal = (int)ReturnCode.kCantLaunchMonitor;
                return retVal;
            }

            if (monitor != null && !monitor.HasExited)
            {
                Logging.TraceMessage("Start started monitor process id " + monitor.Id.ToString());

                // The monitor's id is returned negated, so positive values are error codes and
                // negative ones mean success.
                return -monitor.Id;
            }

            // monitor is null here if Process.Start returned null, so this line would then throw.
            Logging.TraceMessage("Start failed to start monitor process, monitor exited with " + monitor.ExitCode.ToString());

            return (int)ReturnCode.kCantLaunchMonitor;
        }
        /// <summary>
        /// Argument keys: 0 user id, 1 process id, 4 version, 5 merged file, 6 do-not-send, 7
        /// token, 8 analyze-only, 9 result file, 11 product data. A wrong type makes the cast
        /// throw, and that gives kNoConfig.
        /// </summary>
        ReturnCode BuildConfigData(Dictionary<int, object> args, out DataContract.Config config)
        {
            config = new DataContract.Config();
            try
            {
                if (args.ContainsKey(0))
                {
                    config.UserId = (string)args[0];
                }

                if(args.ContainsKey(1))
                {
                    config.ProcessId = (int)args[1];
                }

                // version
                if (args.ContainsKey(4))
                {
                    config.Vernum = (string)args[4];
                }
                else
                {
                    config.Vernum = null;
                }

                // if an etl file is provided (full pathname), use it as the output location
                // otherwise (when not set) a temp file will be used
                if (args.ContainsKey(5))
                {
                    config.MergedLogFileName = (string)args[5];
                }
                else
                {
                    config.MergedLogFileName = null;
                }

                // If the flag is set, the zip file will not be produced or sent to the CER.
                // This is suited for an analysis session when results will be reported locally
                if (args.ContainsKey(6))
                {
                    config.DoNotSend = (bool)args[6];
                }
                else
                {
                    config.DoNotSend = false;
                }

                // Authentication token, used on the [7] argument as numbers can be reused.
                if (args.ContainsKey(7))
                {
                    config.Authentication = (string)args[7];
                }

                // opposed to capture data, when AnalyzeOnly is true then the monitor should parse and produce results
                if (args.ContainsKey(8))
                {
                    config.AnalyzeOnly = (bool)args[8];
                }

                // destination file for the generated results
                if (args.ContainsKey(9))
                {
                    config.ResultFile = (string)args[9];
                }

                // The product release info sent as - Productline;release;master;build
                if(args.ContainsKey(11))
                {
                    config.UPIData = (string)args[11];
                }

            }
            catch (Exception e)
            {
                Logging.ReportException(e);
                config = null;
            }

            var success = false;
            if (config != null)
            {
                // A user id is required unless running in analyze-only mode; a process id is
                // always required.
                success = config.AnalyzeOnly || 
                    (config.UserId != null && config.UserId.Length != 0);
            }
             // verify (almost - the version argument is optional) all required arguments have been captured
            if (config == null || !success || config.ProcessId == 0)
            {
                return ReturnCode.kNoConfig;
            }

            // Add the xperf settings
            
            // For analyzing sessions, we only capture the application events and kernel IO
            if (config.AnalyzeOnly)
            {
                var settings = new XPerfSettings();
                settings.Settings = new XPerfSetting[2];
                settings.Settings[0] = new XPerfSetting();
                settings.Settings[0].Name = "AcPerfMonAcad";
                settings.Settings[0].Arg = "-start $(ThisLoggerName) -on \"Autodesk-AutoCAD\" -Buffersize 1024";
                settings.Settings[1] = new XPerfSetting();
                settings.Settings[1].Name = "AcPerfMonKernel";
                // This logger has no -start, so it is the kernel session; for it $(ThisLoggerName)
                // is not used.
                settings.Settings[1].Arg = "-on PROC_THREAD+FILE_IO+FILE_IO_INIT+FILENAME -Buffersize 1024";
                config.LoggerSettings = settings;
            }
            else
            {
                XPerfSettings xperfSettings = null;
                ReturnCode ret = DataContract.Config.GetXPerfSettingsFromHost(out xperfSettings);
                if (ret != ReturnCode.kOk)
                {
                    config = null;
                    return ret;
                }

                 // verify we're loading a non empty list of loggers
                if (xperfSettings.Settings.Length == 0)
                {
                    config = null;
                    return ReturnCode.kNoConfig;
                }
                config.LoggerSettings = xperfSettings;
            }
            return ReturnCode.kOk;
        }
        /// <summary>
        /// Plain text replacement of each key; keys that are not present leave the string
        /// unchanged.
        /// </summary>
        private string SubstituteXperfParams(string args, IDictionary<string, string> parameters)
        {
            StringBuilder result = new StringBuilder(args);

            foreach (string key in parameters.Keys)
            {
                result.Replace(key, parameters[key]);
            }

            return result.ToString();
        }

        private bool EtlEventsRegistered()
        {
            var processEtw = new ProcessStartInfo("wevtutil.exe");
            processEtw.Arguments = "gp Autodesk-AutoCAD";

            processEtw.UseShellExecute = false;
            processEtw.CreateNoWindow = true;
            processEtw.RedirectStandardOutput = true;

            try
            {
                bool result = false;
                Logging.TraceMessage("Start is checking if ETL events are registered");

                Process etw = Process.Start(processEtw);
                while (!etw.StandardOutput.EndOfStream)
                {
                    var state = etw.StandardOutput.ReadLine();
                    // Registration is detected by finding this provider GUID in the wevtutil
                    // output.
                    if (state.Contains("7a787fa2-d448-4bd1-8958-4c5be9f8c6bb"))
                    {
                        result = true;
                    }
                }

                // Output is read to the end before waiting, so a full pipe cannot block the child
                // process.
                etw.WaitForExit(10000);
                if(etw.HasExited == false)
                {
                    // it has taken too long, consider this failed
                    etw.Kill();
                    return false;   
                }

                Logging.TraceMessage(string.Format("Start found ETL events are {0} registered", (etw.ExitCode == 0) ? "" : "not"));

                return ((etw.ExitCode == 0) && result);
            }
            catch (Exception e)
            {
                Logging.ReportException(e);
                return false;
            }
        }

        private bool RegisterETLEvents(int processId)
        {
            try
            {
                Logging.TraceMessage(string.Format("Start is registering ETL events for process {0}", processId));

                //Find the folder containing the application to multiplex
                Process ctx = Process.GetProcessById(processId);
                if(ctx == null)
                    return false;

                var executablePath = Path.GetDirectoryName(ctx.MainModule.FileName);
                var scripts = Directory.GetFiles(executablePath, "acad-etw.bat");

                // bit the bullet and start running the event mani. from there
                string etw = null;
                if (scripts.Length > 0)
                    etw = scripts[0];
                else
                {
                    Logging.TraceMessage(string.Format("Start did not find acad.etw.bat"));
                    return false;
                }

                var processEtw = new ProcessStartInfo(etw);
                processEtw.WorkingDirectory = executablePath;
                processEtw.Arguments = "/register";

                processEtw.UseShellExecute = false;
                processEtw.CreateNoWindow = true;

                Logging.TraceMessage(string.Format("Start is starting acad-etw.bat from {0}", processEtw.WorkingDirectory));

                var etwProcess = Process.Start(processEtw);
                etwProcess.WaitForExit(30000);
                if(etwProcess.HasExited == false)
                {
                    Logging.TraceMessage("Start failed to register ETL events, timeout");
                    // it has taken too long, consider this failed
                    etwProcess.Kill();
                    return false;
                }
                // Only a timeout counts as failure; the script's exit code is not checked.
                return true;
            }
            catch (Exception e)
            {
                Logging.ReportException(e);
                return false;
            }
        }
    }
}
