/*
 * Runs a command-line tool that converts PCF piping files into output files, and can also be
 * called as a library. Main parses the arguments, Process sets the host language and registry
 * root, and ProcessInput expands the input path to a list of PCF files. It then hands them to a
 * controller-driven pipeline: a PCF reader feeds the controller, and a composite writer produces
 * DWG, report and PCF output. The pipeline runs inside an AutoCAD runtime and a temporary working
 * database that are torn down after the batch. Whatever the outcome, onExit sends the success
 * flag, file count, elapsed time and process names as one usage event through ADPSDKManager.
 */
using Autodesk.ProcessPower.Common;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.Iso.Common;
using Autodesk.ProcessPower.Iso.Core;
using Autodesk.ProcessPower.Iso.Data;
using Autodesk.ProcessPower.Iso.Generator;
using Autodesk.ProcessPower.Iso.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using Exception = System.Exception;

namespace Autodesk.ProcessPower.Iso.Runtime
{
    ///<summary>PnPIso, an ISO conversion utility.</summary>
    public class PnPIso
    {
        /// <summary>PCF document type name.</summary>
        public const string PCF = "pcf";
        /// <summary>
        /// The values follow the Win32 console control event codes, which skip 3 and 4.
        /// </summary>
        public enum CtrlTypes
        {
            CTRL_C_EVENT = 0,
            CTRL_BREAK_EVENT,
            CTRL_CLOSE_EVENT,
            CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT
        }
        /// <summary>
        /// Stays -1 when the run ends before any input was counted, such as with no arguments or an
        /// empty input path, so the usage data can tell that case apart from zero files found.
        /// </summary>
        private static int PcfCount = -1;
        /// <summary>
        /// Started first thing in Main and stopped in onExit, so the reported duration covers the
        /// whole run.
        /// </summary>
        private static Stopwatch StopWatch;

        public delegate bool HandlerRoutine(CtrlTypes CtrlType);

        [System.Runtime.InteropServices.DllImport("Kernel32")]
        public static extern bool SetConsoleCtrlHandler(HandlerRoutine Handler, bool Add);

        /// <summary>
        /// Installs assembly resolution and environment updates before Main or any library caller
        /// touches dependent types; failures are ignored so the program can still start.
        /// </summary>
        static PnPIso()
        {            
            try
            {
                PnPAssemblyLoader.AddAssemblyResolveHandler();
                PnPAssemblyLoader.UpdateEnvironmentVariable();
            }
            catch
            {
            }
        }

        [STAThread]
        private static void Main(string[] args)
        {
            StopWatch = Stopwatch.StartNew();
            // With no arguments, the usage text is printed and the run is still reported as a
            // failure.
            if (args == null || args.Length < 1)
            {
                Console.WriteLine(Runtime.Properties.Resources.Usage);
                onExit(false);
                return;
            }

            onExit(Process(new ApplicationArgs(args)));
        }

        private static bool Process(ApplicationArgs commands)
        {
            // The host settings are assigned before the input check so they are in place for the
            // runtime started later.
            PnPIsoHost.LanguageCode = commands.CurrentLanguageCode;
            PnPIsoHost.ProductRegRoot = commands.RegRoot;
            if (string.IsNullOrEmpty(commands.InputPath))
            {
                Console.WriteLine(Runtime.Properties.Resources.Usage);
                return false;
            }
            else
            {
                return ProcessInput(commands);
            }
        }

        public static Uri BuildAddress(string pid,string service)
        {
            string format="{0}{1}{2}/{3}";
            string address=string.Format(format,Uri.UriSchemeNetPipe, Uri.SchemeDelimiter, "localhost",pid);
            if (!string.IsNullOrEmpty(service))
            {
                address=string.Format("{0}/{1}",address,service);
            }
            return new Uri(address);
        }

        private static bool ProcessInput(ApplicationArgs commands)
        {
            string inputPath = commands.InputPath;
            // Output goes to the current directory when none is given.
            string outputPath = string.IsNullOrEmpty(commands.OutputPath) ? "." : commands.OutputPath;

            try
            {
                IEnumerable<string> inputPaths = GetInputPaths(inputPath, PCF);
                // Recorded before the empty check, so a run that finds no files reports 0 rather
                // than -1.
                PcfCount = inputPaths == null ? 0 : inputPaths.Count();
                if (inputPaths.Count() == 0)
                {
                    Console.Error.WriteLine(Properties.Resources.InvalidInput, inputPath);
                    return false;
                }

                Console.WriteLine(Properties.Resources.Processing, inputPath);
                var generatedFiles = ProcessInput(inputPaths, outputPath, commands.ConfigFilePath);
                foreach (string file in generatedFiles)
                {
                    Console.WriteLine(Properties.Resources.Indent, file);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception during conversion is printed and turned into a false result, so
                // Main still reaches onExit.
                Console.Error.WriteLine(Runtime.Properties.Resources.Error, ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Process all the input pcf files and convert then to dwg and xml format.
        /// </summary>
        /// <param name="inputPaths">Input PCF paths.</param>
        /// <param name="outputPath">Output directory.</param> 
        /// <param name="configPath">Configuration file path.</param> 
        /// <returns>A collection of the file paths that were generated.</returns> 
        public static IEnumerable<string> ProcessInput(IEnumerable<string> inputPaths, string outputPath, string configPath)
        {
            if (inputPaths == null)
            {
                throw new ArgumentNullException("inputPaths");
            }
            if (string.IsNullOrEmpty(outputPath))
            {
                throw new ArgumentNullException("outputPath");
            }

            var controller = new DefaultController();
            // Inserted at positions 0 and 1, the weld generator comes first and the end-flange
            // generator second, ahead of every filter the controller already holds.
            controller.Filters.Insert(0, new WeldGenerator(controller));
            controller.Filters.Insert(1, new EndFlangeGenerator(controller));

            // The default configuration (a setting, relative to the program's folder) ships beside the program.
            controller.Config.ConfigFilePath = string.IsNullOrEmpty(configPath) ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Properties.Settings.Default.ConfigFile) : configPath;
            // Relative paths used by the controller are resolved from the folder that holds the
            // configuration file.
            controller.WorkingDirectory = Path.GetDirectoryName(controller.Config.ConfigFilePath);

            return ProcessInput(inputPaths, outputPath, controller, null, null);
        }

        /// <summary>
        /// Process all the input pcf files and convert then to dwg and xml format.
        /// </summary>
        /// <param name="inputPaths">Input PCF paths.</param>
        /// <param name="outputPath">Output directory.</param> 
        /// <param name="controller">IO controller.</param> 
        /// <returns>A collection of the file paths that were generated.</returns> 
        public static IEnumerable<string> ProcessInput(IEnumerable<string> inputPaths, string outputPath, Controller controller, System.Action<string> BeginProcessInput, System.Action<string> EndProcessInput)
        {
            if (inputPaths == null)
            {
                throw new ArgumentNullException("inputPaths");
            }
            if (string.IsNullOrEmpty(outputPath))
            {
                throw new ArgumentNullException("outputPath");
            }
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            #region IO
            //Reader get from controller
            PCFReader pcfReader = null;
            // An input or output already set on the controller is reused only if it has the
            // expected reader or writer type; any other type throws InvalidOperationException
            // rather than being replaced.
            if (controller.Input != null)
            {
                pcfReader = controller.Input as PCFReader;
                if (pcfReader == null)
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                pcfReader = new PCFReader(controller);
                controller.Input = pcfReader;
            }

            //Writer get from controller
            IFileWriter<IsoModel> fileWriter = null;
            if (controller.Output != null)
            {
                fileWriter = controller.Output as IFileWriter<IsoModel>;
                if (fileWriter == null)
                {
                    throw new InvalidOperationException();
                }
            }
            else
            {
                // When it builds its own writer, each model is written as DWG, as a report and
                // back out as PCF into outputPath; an output supplied by the controller ignores
                // outputPath.
                fileWriter = new CompositeFileWriter<IsoModel>(controller)
                {
                    Writers = 
                    {
                        new DWGWriter(controller),
                        new ReportWriter(controller),
                        new PCFWriter.PnPIsoPCFWriter(controller),
                    },
                    OutputPath = outputPath,
                };

                controller.Output = fileWriter;
            }
            #endregion


            var log = controller.Log.GetLogger(typeof(PnPIso));
            // The runtime and the new working database must exist before controller.Init, and the
            // finally block undoes both in reverse order even when conversion fails.
            RuntimeSystem.Initialize(new PnPIsoHost(), PnPIsoHost.GetResourceLocaleId());

            var database = new Database(true, true);
            HostApplicationServices.WorkingDatabase = database;
            var generatedFiles = new List<string>();
            try
            {
                controller.Init();
                foreach (string input in inputPaths)
                {
                    if (BeginProcessInput!=null)
                    {
                        BeginProcessInput.Invoke(input);
                    }

                    //Start IO

                    pcfReader.FilePath = input;
                    // The reader is initialized only when needed, and it is terminated after every
                    // file, so each new file path starts from a fresh Init.
                    if (!pcfReader.IsInitialized)
                    {
                        pcfReader.Init();
                    }

                    controller.ProcessInput();
                    // The writer's list of generated files is read after each file and added to
                    // the batch result.
                    generatedFiles.AddRange(fileWriter.GeneratedFiles);

                    pcfReader.Terminate();
                    if (EndProcessInput!=null)
                    {
                        EndProcessInput.Invoke(input);
                    }
                }

                return generatedFiles;
            }
            catch (Exception ex)
            {
                if (log != null)
                {                    
                    // The message is logged at error level and the full exception at debug level
                    // before it is rethrown to the caller.
                    log.Message(LogLevel.ERROR, ex.Message);
                    log.Message(LogLevel.DEBUG, ex);
                }

                throw;
            }
            finally
            {
                controller.Terminate();
                HostApplicationServices.WorkingDatabase = null;
                database.Dispose();
                RuntimeSystem.Terminate();
            }
        }

        public static IEnumerable<string> GetInputPaths(string path, string extension)
        {
            if (string.IsNullOrEmpty(path))
                return new string[0];

            if (Directory.Exists(path))
            {
                // A folder is searched only at its top level for files named with the extension; a
                // missing path or an empty string gives an empty list rather than an error.
                return Directory.GetFiles(path, string.Format("*.{0}", extension));
            }

            if (File.Exists(path))
            {
                return new string[] { path };
            }
            return new string[0];
        }

        /// <summary>
        /// Gets the process name of the current application
        /// </summary>
        private static string GetCurrentProcessName()
        {
            return System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        }

        /// <summary>
        /// Gets the process name of the process which launched this application
        /// </summary>
        private static string GetParentProcessName()
        {
            try
            {
                // A pid of 0 means the lookup failed, and any failure here yields an empty name
                // instead of an exception.
                int pid = GetParentProcessId(System.Diagnostics.Process.GetCurrentProcess());
                if (pid > 0)
                {
                    System.Diagnostics.Process parentProcess = System.Diagnostics.Process.GetProcessById(pid);
                    return parentProcess.ProcessName;
                }
            }
            catch { }

            return string.Empty;
        }

        private static int GetParentProcessId(Process process)
        {
            try
            {
                // Queries WMI for the current process's row and returns the parent id from the
                // first result; it returns 0 when there are no rows or the query fails.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {process.Id}"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        return Convert.ToInt32(obj["ParentProcessId"]);
                    }
                }
            }
            catch { }

            return 0;
        }

        private static void onExit(bool successed)
        {
            StopWatch.Stop();
            // The milliseconds are cast to int for the usage attribute.
            int durationMs = (int)StopWatch.ElapsedMilliseconds;
            CollectUtilityUsageData(successed, PcfCount, durationMs);
        }

        private static void CollectUtilityUsageData(bool successed, int pcfCount, int durationMs)
        {
            try
            {
                // The SDK session is opened only here, at exit, and is always closed in the
                // finally block; a failed initialization makes Reached return false and prints an
                // empty session id.
                ADPSDKManager.Instance.Intialize();
                Console.WriteLine("SessionId: " + ADPSDKManager.Instance.SessionId);
                ADPSDKManager.ADPWaypoint waypoint = new ADPSDKManager.ADPWaypoint("api_usage_metrics");
                waypoint.AddComponentAttribute("name", GetCurrentProcessName());
                waypoint.AddComponentAttribute("parent_process", GetParentProcessName());
                // Success is sent as 1 or 0, and pcf_count may be -1 when no input was counted.
                waypoint.AddComponentAttribute("success", successed == true ? 1 : 0);
                waypoint.AddComponentAttribute("pcf_count", pcfCount);
                waypoint.AddComponentAttribute("duration", durationMs);
                waypoint.Reached();
            }
            catch (Exception)
            {
                //no throw
            }
            finally
            {
                // Releases the session only if initialization succeeded, and resets the singleton.
                ADPSDKManager.Instance.UnInitialize();
            }
        }
    }
}
