/*
 * Starts one local cloud server for every class in the "cloud" collection and points the service's
 * configuration at it. The constructor picks a free port, starts the server, writes
 * PnPCloudConfig.json into a new temporary folder, and names that folder through the
 * ProductRegRoot variable and the registry key beneath it. Dispose unsets the sign-in user, stops
 * the server and deletes the folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Xunit;

namespace CloudService.Tests
{
    // One cloud stand-in on 127.0.0.1 for the tests that reach it: the service reads its configuration file
    // (PnPCloudConfig.json in the product's folder, which the registry names) once per process. The sign-in stand-in
    // signs in the user PLANT_SIGNIN_USER names.
    public sealed class CloudStandIn : IDisposable
    {
        private const string Root = @"SOFTWARE\CloudServiceTests\R24.3\ACAD-8017:409";
        private readonly string m_config = Path.Combine(Path.GetTempPath(), "cloudcfg-" + Guid.NewGuid().ToString("N"));

        public CloudStandIn()
        {
            // Binding port 0 lets the system choose a free loopback port; the listener is stopped
            // once the port is read, so the server can then bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = new CloudServer.CloudServer(port).Start();
            Server.Notification.SubscribeKey = "sub-plant";

            Directory.CreateDirectory(m_config);
            string address = Server.BaseAddress.ToString();
            // Every service's BaseAddress is this one server with its own path appended, so a
            // single server answers all of them; the notification entry also takes the host and
            // port as its Origin.
            File.WriteAllText(Path.Combine(m_config, "PnPCloudConfig.json"),
                "{ \"p360\": { \"BaseAddress\": \"" + address + "p360/api/\" }, \"p360data\": { \"BaseAddress\": \"" + address + "p360data/\" }, " +
                "\"plant-projects\": { \"BaseAddress\": \"" + address + "plant-projects/v1/\" }, \"oss\": { \"BaseAddress\": \"" + address + "\" }, " +
                "\"forgedm\": { \"BaseAddress\": \"" + address + "\" }, \"plant-notification\": { \"BaseAddress\": \"" + address + "plant-notification/v1/\", " +
                "\"Origin\": \"" + Server.BaseAddress.Authority + "\", \"Secure\": false } }");
            Environment.SetEnvironmentVariable("ProductRegRoot", Root);
            Environment.SetEnvironmentVariable("PLANT_SIGNIN_USER", "designer");
            // The default value of the VerticalEnvPath key holds the folder that contains the
            // configuration file.
            using (var machine = Registry.LocalMachine.CreateSubKey(Root))
                machine.CreateSubKey("VerticalEnvPath").SetValue(null, m_config);
        }

        public CloudServer.CloudServer Server { get; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PLANT_SIGNIN_USER", null);
            Server.Dispose();
            Directory.Delete(m_config, true);
        }
    }

    [CollectionDefinition("cloud")]
    public class CloudCollection : ICollectionFixture<CloudStandIn>
    {
    }
}
