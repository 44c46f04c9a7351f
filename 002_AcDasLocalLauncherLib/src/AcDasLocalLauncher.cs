/*
 * Finds or starts a local Das.Local server and hands back its WebSocket URL, API key and process.
 * Launch first scans running das.local processes, reading each one's port and API key from its
 * command line. It reuses the server that belongs to the preferred port. Otherwise it takes a
 * lock, scans again, and starts a new server on the preferred port or a free one. The chosen port,
 * key and process are kept on the shared instance, where Url, ApiKey and DasLocalProcess read
 * them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace AcDasLocalLauncherLib
{
    public class AcDasLocalLauncher
    {
        private AcDasLocalLauncher() { }

        /// <summary>
        /// Lazy builds the single instance on first use of Instance, and only once even when
        /// several threads ask at the same time.
        /// </summary>
        private static readonly Lazy<AcDasLocalLauncher> lazy = new Lazy<AcDasLocalLauncher>(() => new AcDasLocalLauncher());

        public static string ConfigFile { get { return DASLOCAL_CONFIG_FILENAME; } }
        public static AcDasLocalLauncher Instance { get { return lazy.Value; } }
        private static Mutex mut = new Mutex();
        private static string DASLOCAL_CONFIG_FILENAME = "das.local.config.json";


        /// <summary>
        /// Port, key and process are written only by Launch, so the accessors return 0, an empty
        /// key and null until Launch has run.
        /// </summary>
        private int mPort = 0;
        private string mApiKey = "";
        private Process? mDasLocalProcess = null;


        /// <summary>
        /// Splits PATH on ';' and returns the first entry that holds the file, or null when no
        /// entry does.
        /// </summary>
        private static string? ExpandPath(string fileName)
        {
            var paths = Environment.GetEnvironmentVariable("PATH");
            var names = paths.Split(';');
            var fullPath = names.Select(x => Path.Combine(x, fileName)).Where(x => File.Exists(x)).FirstOrDefault();

            return fullPath;
        }

        public string Url()
        {
            return $"ws://localhost:{mPort}";
        }

        public string ApiKey()
        {
            return mApiKey;
        }

        public Process? DasLocalProcess()
        {
            return mDasLocalProcess;
        }

        /// <summary>
        /// Returns the same triple that the accessors give afterwards, whether the server was
        /// reused or newly started.
        /// </summary>
        public (string, string, Process?) Launch(string engineFolder, DasLocalConfiguration config, Dictionary<string, string>? envVars = null)
        {
            var port = config.PreferredPort;
            var processList = getDasLocalInstances();
            var dasLocalProc = findDasLocal(processList, port);
            // A found server with port -1 is not reused, so the code goes on to the locked path.
            if (dasLocalProc != null && dasLocalProc.Port != -1)
            {
                mApiKey = dasLocalProc.ApiKey;
                mPort = dasLocalProc.Port;
                mDasLocalProcess = dasLocalProc.DasLocalProcess;
                return (Url(), ApiKey(), DasLocalProcess());
            }

            // lock and create new process with mutex
            using (var m = new GlobalMutex(8000))
            {
                // Scan again inside the lock: another process may have started a server after the
                // first scan, and starting a second one here would collide on the port.
                dasLocalProc = findDasLocal(getDasLocalInstances(), port);
                if (dasLocalProc != null && dasLocalProc.Port != -1)
                {
                    mApiKey = dasLocalProc.ApiKey;
                    mPort = dasLocalProc.Port;
                    mDasLocalProcess = dasLocalProc.DasLocalProcess;
                    return (Url(), ApiKey(), DasLocalProcess());
                }

                // create a DASLocal process here
                mPort = WebSocketPort.isPortUsed(port) ? WebSocketPort.getAvailablePort(port) : port;
                // A fresh random key is given to each new server; because it is on that server's
                // command line, later scans can recover it.
                mApiKey = $"{Guid.NewGuid()}";
                createDasLocalProcess(engineFolder, config, envVars);
            }

            return (Url(), ApiKey(), DasLocalProcess());
        }

        private bool createDasLocalProcess(string engineFolder, DasLocalConfiguration config, Dictionary<string, string>? envVars)
        {
            var startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            if (envVars != null)
            {
                foreach (var (key, value) in envVars)
                {
                    startInfo.Environment[key] = value;
                }
            }

            var needsDotnetPathFix = true;
            if (needsDotnetPathFix)
            {
                var dotnetRoot = Environment.GetEnvironmentVariable("DOTNET6_ROOT");
                if (dotnetRoot != null) startInfo.EnvironmentVariables["DOTNET_ROOT"] = dotnetRoot ?? "";

                startInfo.FileName = Path.Combine(engineFolder, @"Design Automation\Bin\Das.Local.exe");
                // The key is wrapped in quotes here, which extractPortAndApiKey strips again;
                // MaxParallelism is raised to at least 1, so a configured 0 becomes 1.
                startInfo.Arguments = $@"Das.Local.dll --ApiKey=""{mApiKey}"" --IdleTimeout=""{config.IdleTimeout}"" --JobTimeout=""{config.JobTimeout}"" --MaxParallelism=""{Math.Max(config.MaxParallelism, 1)}"" --EngineFolder=""{engineFolder}"" --urls http://localhost:{mPort}";
            }
            else
            {
                startInfo.FileName = ExpandPath("dotnet.exe");
                startInfo.Arguments = $@"{ExpandPath("Das.Local.dll")} --ApiKey=""{mApiKey}"" --IdleTimeout=""{config.IdleTimeout}"" --JobTimeout=""{config.JobTimeout}"" --MaxParallelism=""{Math.Max(config.MaxParallelism, 1)}"" --EngineFolder=""{engineFolder}"" --urls http://localhost:{mPort}";
            }

            mDasLocalProcess = Process.Start(startInfo);

            // Polls every 10 ms until the new server has bound its port, and throws once the total
            // wait passes 20 seconds; the exception leaves Launch after the lock is released.
            var timeWait = 0;
            while (!WebSocketPort.isPortUsed(mPort))
            {
                var spantime = 10;
                Thread.Sleep(spantime);
                timeWait += spantime;
                if (timeWait > 20 * 1000)
                {
                    throw new Exception("WebSocket server cannot be started");
                }
            }

            return true;
        }

        // The server for a preferred port is on that port or, when it was taken at launch, on a
        // later port of the taken run that starts there (where a new server would not go).
        private static DasLocalProcessInfo? findDasLocal(List<DasLocalProcessInfo> processList, int port)
        {
            // For example, with preferred 5000, ports 5000–5002 taken and 5003 free, a server on
            // 5000, 5001 or 5002 qualifies, and the lowest one is picked.
            var freePort = WebSocketPort.getAvailablePort(port);
            return processList.Where(i => i.Port >= port && i.Port < freePort).OrderBy(i => i.Port).FirstOrDefault();
        }

        private List<DasLocalProcessInfo> getDasLocalInstances()
        {
            // list all das.local process
            var dasInfoList = new List<DasLocalProcessInfo>();
            var dasLocalProcs = Process.GetProcessesByName("das.local");

            foreach (var dasLocalProc in dasLocalProcs)
            {
                try
                {
                    // If the command line cannot be read or does not match, port is null and
                    // int.Parse throws; the catch logs this and leaves that process out of the
                    // list.
                    var arguments = getCommandLineArgs(dasLocalProc);
                    var (port, apiKey) = extractPortAndApiKey(arguments);

                    dasInfoList.Add(new DasLocalProcessInfo()
                    {
                        ApiKey = apiKey,
                        Port = int.Parse(port),
                        DasLocalProcess = dasLocalProc
                    });
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }
            }

            return dasInfoList;
        }

        private (string?, string?) extractPortAndApiKey(string arguments)
        {
            // The key is taken up to the next space, and the port as the word characters after
            // localhost:, as in the arguments that createDasLocalProcess builds.
            string pattern = @".+Das.Local.exe.+ --ApiKey=(?<ApiKey>[^ ]+) +.*--urls http://localhost:(?<Port>\w+).*";

            var match = Regex.Match(arguments, pattern, RegexOptions.IgnoreCase);
            if (match.Success)
            {
                var apiKey = match.Groups["ApiKey"].Value.Trim('"');
                var port = match.Groups["Port"].Value.Trim('"');
                return (port, apiKey);
            }


            return (null, null);
        }

        private string getCommandLineArgs(Process process)
        {
            if (process == null)
            {
                throw new ArgumentNullException(nameof(process));
            }
            try
            {
                // Reads the full command line of one process through a WMI query keyed on its
                // process ID; a missing row or any query failure gives an empty string rather than
                // an exception.
                using (
                    var searcher = new System.Management.ManagementObjectSearcher(
                        "SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id))
                using (var objects = searcher.Get())
                {
                    return objects.Cast<System.Management.ManagementBaseObject>().SingleOrDefault()?["CommandLine"]?.ToString() ?? "";
                }
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
