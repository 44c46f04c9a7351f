/*
 * Reads the active TCP listeners into a set of port numbers, then either scans upward from a
 * starting port for the first one not in the set or checks a single port against it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Linq;


namespace AcDasLocalLauncherLib
{
    class WebSocketPort
    {
        public static HashSet<int> getPortsUsed()
        {

            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] listeners = ipGlobalProperties.GetActiveTcpListeners();

            HashSet<int> listPort = new HashSet<int>();
            foreach (IPEndPoint endpoint in listeners)
               listPort.Add(endpoint.Port);

            return listPort;
        }

        public static int getAvailablePort(int startFromPort = 3000)
        {
           var portsUsed = getPortsUsed();
            int startsFrom = startFromPort;
            // Scans from startFromPort up to 65534; e.g. if 3000 and 3001 are listening, returns
            // 3002.
            for (int iPort = startsFrom; iPort < UInt16.MaxValue; ++iPort)
            {
                //Port should not used by anyone
                if (!portsUsed.Contains(iPort))
                {
                    return iPort;
                }
            }
            Console.WriteLine("cannot find unsed port");
            // Reached only when every port in the range is listening; returns the starting port
            // unchanged.
            return startsFrom;
        }

        public static bool isPortUsed(int portId)
        {
            HashSet<int> portUsed = getPortsUsed();
            return portUsed.Contains(portId);
        }
    }
}
