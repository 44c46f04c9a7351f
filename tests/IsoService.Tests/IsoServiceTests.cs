/*
 * Launches PnPIsoCommonGRPC.exe under mono on a free loopback port, copies the shipped
 * IsoConfig.xml, Iso.dwt and PropertyTranslationMapping.xml into a style folder, and posts JSON
 * jobs to it over HTTP. One test checks that a PCF job yields L-100.dwg, no errors and a summary
 * in its log; the other checks that a config path naming no file stops generation and writes the
 * reason to the log. StartService must run before Post. Dispose kills the process if it is still
 * running, then deletes the temporary folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IsoService.Tests
{
    /// <summary>
    /// 012's job service (PnPIsoCommonGRPC.exe) started as 030's PnPIsoService starts it: a PCF job
    /// posted to it is queued, drained by its hosted worker through the iso engine (057/098), and the
    /// completed job comes back.
    /// </summary>
    public class IsoServiceTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "IsoServiceTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Null until StartService runs.
        /// </summary>
        private Process m_service;

        public IsoServiceTests() => Directory.CreateDirectory(m_folder);

        public void Dispose()
        {
            // Checked first so Dispose also works when StartService never ran or the process has
            // already ended.
            if (m_service != null && !m_service.HasExited)
                m_service.Kill();
            Directory.Delete(m_folder, true);
        }

        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>Starts the service as 030 does; its URL, and the style folder with the shipped configuration.</summary>
        private (string url, string style) StartService()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped at once so the service
            // can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = "http://localhost:" + port + "/";
            // the style's configuration, as 030 hands it on (its logs are written beside it)
            string style = Directory.CreateDirectory(Path.Combine(m_folder, "style")).FullName;
            foreach (string file in new[] { "IsoConfig.xml", "Iso.dwt", "PropertyTranslationMapping.xml" })
                File.Copy(Path.Combine(Bin, file), Path.Combine(style, file));

            // Standard output is redirected so the service's first line can be read; the working
            // directory is the test folder.
            m_service = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "PnPIsoCommonGRPC.exe") + "\" /port:" + port
                + @" /language:en-US /regroot:Software\Autodesk\PnPIso /timeout:600000")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = m_folder,
            });
            // Blocks until the service writes its first line, which must contain the URL it
            // listens on, so this also waits for it to be ready.
            string started = m_service.StandardOutput.ReadLine();
            Assert.Contains(url, started);
            return (url, style);
        }

        /// <summary>
        /// The reply must be JSON and the status 200; the five-minute timeout covers a job whose
        /// reply comes back only once the job is complete.
        /// </summary>
        private static async Task<JObject> Post(string url, JObject job)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) })
            {
                var response = await client.PostAsync(url, new StringContent(job.ToString(), Encoding.UTF8));
                string reply = await response.Content.ReadAsStringAsync();
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                return JObject.Parse(reply);
            }
        }

        [Fact]
        public async Task PostedPcfJob_IsProcessedToDrawingsAndReturned()
        {
            var (url, style) = StartService();
            var job = new JObject
            {
                ["Id"] = "job-1",
                ["ConfigFilePath"] = Path.Combine(style, "IsoConfig.xml"),
                ["Items"] = new JArray(new JObject
                {
                    ["InputFilePath"] = Path.Combine(Bin, "TwoLines.pcf"),
                    // a folder the run makes; no ProductRegroot: the service's /regroot: stands
                    ["OutputFolderPath"] = Path.Combine(m_folder, "isos"),
                }),
            };
            // The reply echoes the job Id and adds per-item GeneratedFiles and ErrorsEncountered,
            // plus a job-level LogFilePath.
            var done = await Post(url, job);
            Assert.Equal("job-1", (string)done["Id"]);
            var files = (JArray)done["Items"][0]["GeneratedFiles"];
            Assert.Contains(Path.Combine(m_folder, "isos", "L-100.dwg"), files.Values<string>());
            Assert.False((bool)done["Items"][0]["ErrorsEncountered"]);
            // the job's log: the summary, then the run's messages
            string log = File.ReadAllText((string)done["LogFilePath"]);
            Assert.Contains("1 file(s) created without errors:", log);
            Assert.Contains("The model was not split.", log);
            // The drawing is read as text; it must name the FLWN and ELBW blocks.
            string drawing = File.ReadAllText(Path.Combine(m_folder, "isos", "L-100.dwg"));
            Assert.Contains("name=FLWN", drawing);
            Assert.Contains("name=ELBW", drawing);
        }

        [Fact]
        public async Task JobWithAConfigThatIsNoFile_IsStoppedWithTheErrorInItsLog()
        {
            var (url, style) = StartService();
            var job = new JObject
            {
                ["Id"] = "job-2",
                ["ConfigFilePath"] = Path.Combine(style, "NoSuch.xml"),
                ["Items"] = new JArray(new JObject { ["InputFilePath"] = Path.Combine(Bin, "TwoLines.pcf"), ["OutputFolderPath"] = Path.Combine(m_folder, "isos") }),
            };

            // A failing job still comes back with status 200; the failure shows only as an empty
            // GeneratedFiles and a log line that holds the full missing path.
            var done = await Post(url, job);

            Assert.Empty((JArray)done["Items"][0]["GeneratedFiles"]);
            Assert.Contains("Iso generation will be stopped due to the missing isogen config file name " + Path.Combine(style, "NoSuch.xml"), File.ReadAllText((string)done["LogFilePath"]));
        }
    }
}
