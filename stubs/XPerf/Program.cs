// Stands in for xperf.exe, the Windows event tracer: -start <name> / -on <providers> / -f <file>
// starts a session writing to <file> (no -start: the kernel session), -stop [name] stops one,
// -d <file> merges the files of the sessions just stopped into <file>. Running sessions are kept
// in xperf-sessions.txt in the temp folder, as the system keeps them for the real tool. A
// session records its providers and its start and stop times; it captures no events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace XPerf
{
    static class Program
    {
        const string KernelSession = "NT Kernel Logger";
        static readonly string SessionsFile = Path.Combine(Path.GetTempPath(), "xperf-sessions.txt");

        static int Main(string[] args)
        {
            string start = null, providers = null, file = null, merged = null;
            bool startGiven = false;
            var stops = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                string next = (i + 1 < args.Length && !args[i + 1].StartsWith("-")) ? args[i + 1] : null;
                switch (args[i].ToLowerInvariant())
                {
                    case "-start": start = next; startGiven = true; break;
                    case "-on": providers = next; startGiven = true; break;
                    case "-f": file = next; break;
                    case "-stop": stops.Add(next ?? KernelSession); break;
                    case "-d": merged = next; break;
                    default: continue;
                }
                if (next != null) i++;
            }

            // name \t file \t providers \t start time
            var sessions = File.Exists(SessionsFile)
                ? File.ReadAllLines(SessionsFile).Select(line => line.Split('\t')).ToDictionary(s => s[0], s => s)
                : new Dictionary<string, string[]>();
            string now = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);

            if (startGiven)
            {
                string name = start ?? KernelSession;
                if (file == null || sessions.ContainsKey(name))
                {
                    Console.Error.WriteLine(file == null ? "xperf: -f <file> is needed" : "xperf: session " + name + " is already running");
                    return 1;
                }
                File.WriteAllText(file, "session " + name + "\nproviders " + providers + "\nstarted " + now + "\n");
                sessions[name] = new[] { name, file, providers ?? "", now };
            }

            var stopped = new List<string>();
            foreach (string name in stops)
            {
                string[] session;
                if (!sessions.TryGetValue(name, out session))
                {
                    Console.Error.WriteLine("xperf: session " + name + " is not running");
                    return 1;
                }
                File.AppendAllText(session[1], "stopped " + now + "\n");
                sessions.Remove(name);
                stopped.Add(session[1]);
            }
            File.WriteAllLines(SessionsFile, sessions.Values.Select(s => string.Join("\t", s)));

            if (merged != null)
            {
                File.WriteAllText(merged, string.Concat(stopped.Select(File.ReadAllText)));
            }
            return 0;
        }
    }
}
