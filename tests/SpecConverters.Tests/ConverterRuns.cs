/*
 * Run starts a converter program from the test output folder, through mono when the tests run
 * under Mono. It points TMPDIR and TEMP at workDir/tmp and returns the SpecMigration folder under
 * that temp folder, where callers look for the converter's log. NewFolder gives each run a new,
 * unique working folder.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace SpecConverters.Tests
{
    /// <summary>Starts a converter program as a user would, in its own temp folder (TMPDIR).</summary>
    static class ConverterRuns
    {
        public static string Run(string exe, string workDir, params string[] args)
        {
            string temp = Path.Combine(workDir, "tmp");
            Directory.CreateDirectory(temp);
            // Under Mono the program started is mono itself, and the exe path becomes its first
            // argument.
            var start = new ProcessStartInfo(Type.GetType("Mono.Runtime") != null ? "mono" : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe))
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            if (Type.GetType("Mono.Runtime") != null)
                start.Arguments = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" ";
            foreach (var a in args)
                start.Arguments += "\"" + a + "\" ";
            start.EnvironmentVariables["TMPDIR"] = temp;
            start.EnvironmentVariables["TEMP"] = temp;
            using (var p = Process.Start(start))
            {
                // Both streams are read to the end, which returns once the child closes them.
                // WaitForExit then waits up to 60 seconds.
                p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit(60000);
            }
            // The path is returned whether or not the folder exists, so a caller can assert that
            // it is absent.
            return Path.Combine(temp, "SpecMigration");
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "specconv" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
