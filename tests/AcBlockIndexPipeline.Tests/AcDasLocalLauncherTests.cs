/*
 * Checks the Das.Local launcher against the folder Engine builds: the address, key and running
 * process Launch hands back, its move to another port when the preferred one is taken, and its
 * failure when the folder holds no server. The "engine" collection runs these tests one at a time
 * with the pipeline tests.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AcDasLocalLauncherLib;
using Xunit;

namespace AcBlockIndexPipeline.Tests
{
    [Collection("engine")]
    public class AcDasLocalLauncherTests
    {
        /// <summary>
        /// The preferred ports here (47310, and 47320 below) differ from the pipeline tests' 47410
        /// and 47510.
        /// </summary>
        static readonly DasLocalConfiguration Config = new DasLocalConfiguration { PreferredPort = 47310, IdleTimeout = TimeSpan.FromSeconds(2) };

        [Fact]
        public void LaunchStartsTheServerWithANewKeyAndWaitsForItsPort()
        {
            var (url, apiKey, process) = AcDasLocalLauncher.Instance.Launch(Engine.Folder, Config);

            var port = new Uri(url).Port;
            Assert.StartsWith("ws://localhost:", url);
            Assert.True(port >= Config.PreferredPort);
            Assert.True(Guid.TryParse(apiKey, out _));
            Assert.False(process.HasExited);
            // Connecting proves a server listens on the port the URL names; Connect throws if
            // nothing answers there.
            using (var client = new TcpClient())
                client.Connect("localhost", port);
        }

        [Fact]
        public void APreferredPortInUseMovesTheServerToTheNextFreePort()
        {
            // Holding 47320 on the loopback makes the launcher look past its preferred port; the
            // finally frees the port even when the assertion fails.
            var taken = new TcpListener(IPAddress.Loopback, 47320);
            taken.Start();
            try
            {
                var (url, _, _) = AcDasLocalLauncher.Instance.Launch(Engine.Folder, new DasLocalConfiguration { PreferredPort = 47320, IdleTimeout = TimeSpan.FromSeconds(2) });
                Assert.True(new Uri(url).Port > 47320);
            }
            finally
            {
                taken.Stop();
            }
        }

        [Fact]
        public void AnEngineFolderWithoutTheServerFailsToLaunch()
        {
            var empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "engine" + Guid.NewGuid().ToString("N"))).FullName;
            // A new empty folder has no Das.Local.exe, and the launch is expected to fail with a
            // Win32Exception.
            Assert.Throws<Win32Exception>(() => AcDasLocalLauncher.Instance.Launch(empty, Config));
        }
    }
}
