using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace PnPIso.Tests
{
    /// <summary>
    /// PnPIso.exe run as a user runs it (mono, from a working folder, relative input and output folders).
    /// </summary>
    public class PnPIsoTests : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "PnPIsoTests-" + Guid.NewGuid().ToString("N"));

        public PnPIsoTests() => Directory.CreateDirectory(m_folder);

        public void Dispose() => Directory.Delete(m_folder, true);

        private string Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "PnPIso.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = m_folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void WithoutArgumentsShowsUsage()
        {
            Assert.StartsWith("Usage: PnPIso", Run());
        }

        [Fact]
        public void FolderWithoutPcfIsReported()
        {
            Directory.CreateDirectory(Path.Combine(m_folder, "empty"));
            Assert.Contains("No PCF file found at empty.", Run("/regroot:Software/PlantIso", "empty"));
        }

        [Fact]
        public void PcfFolderBecomesTheListedDrawings()
        {
            Directory.CreateDirectory(Path.Combine(m_folder, "in"));
            File.Copy(Path.Combine(Bin, "TwoLines.pcf"), Path.Combine(m_folder, "in", "TwoLines.pcf"));

            string output = Run("/regroot:Software/PlantIso", "/config:" + Path.Combine(Bin, "IsoConfigMetric.xml"), "in", "out");

            string[] listed = output.Split('\n').Select(l => l.Trim()).Where(l => l.EndsWith(".dwg")).ToArray();
            Assert.Equal(new[] { "out/L-100.dwg", "out/L-200.dwg" }, listed);
            string l200 = File.ReadAllText(Path.Combine(m_folder, "out", "L-200.dwg"));
            // The valve's and reducer's symbols, and the bill of materials from the PCF's MATERIALS.
            Assert.Contains("block=VBFL", l200);
            Assert.Contains("block=RCBW", l200);
            Assert.Contains("cell=\"GATE VALVE 80\" cell=V80 cell=1", l200);
        }
    }
}
