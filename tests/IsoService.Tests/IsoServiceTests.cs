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
    /// 012's job service (PnPIsoCommonGRPC.exe) started as a program on 127.0.0.1: a PCF job posted
    /// to it is queued, drained by its hosted worker through the iso engine (057/098), and the
    /// completed job comes back.
    /// </summary>
    public class IsoServiceTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "IsoServiceTests-" + Guid.NewGuid().ToString("N"));
        private Process m_service;

        public IsoServiceTests() => Directory.CreateDirectory(m_folder);

        public void Dispose()
        {
            if (m_service != null && !m_service.HasExited)
                m_service.Kill();
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public async Task PostedPcfJob_IsProcessedToDrawingsAndReturned()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string url = "http://127.0.0.1:" + port + "/";

            m_service = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "PnPIsoCommonGRPC.exe") + "\" --IsoService:Url=" + url)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = m_folder,
            });
            string started = m_service.StandardOutput.ReadLine();
            Assert.Contains(url, started);

            var job = new JObject
            {
                ["Id"] = "job-1",
                ["ConfigFilePath"] = Path.Combine(bin, "IsoConfig.xml"),
                ["Items"] = new JArray(new JObject
                {
                    ["InputFilePath"] = Path.Combine(bin, "TwoLines.pcf"),
                    ["OutputFolderPath"] = m_folder,
                    ["ProductRegroot"] = @"Software\Autodesk\PnPIso",
                }),
            };
            string reply;
            using (var client = new HttpClient { Timeout = TimeSpan.FromMinutes(5) })
            {
                var response = await client.PostAsync(url, new StringContent(job.ToString(), Encoding.UTF8));
                reply = await response.Content.ReadAsStringAsync();
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }

            var done = JObject.Parse(reply);
            Assert.Equal("job-1", (string)done["Id"]);
            var files = (JArray)done["Items"][0]["GeneratedFiles"];
            Assert.Contains(Path.Combine(m_folder, "L-100.dwg"), files.Values<string>());
            string drawing = File.ReadAllText(Path.Combine(m_folder, "L-100.dwg"));
            Assert.Contains("name=FLWN", drawing);
            Assert.Contains("name=ELBW", drawing);
        }
    }
}
