// Stand-in for PerfMonAgent's web services: runs PerfMonServer on 127.0.0.1 until Enter or end of input.
// PerfMonService [port] [logger-settings.json] [data folder]: the state kept in the data folder (default: the folder
// PLANT_PERFMON_SERVER names, else PlantPerfMonService in the user's local data).
using System;
using System.IO;

namespace PerfMonService
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 48003;
            string folder = args.Length > 2 ? args[2] : Environment.GetEnvironmentVariable("PLANT_PERFMON_SERVER")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlantPerfMonService");
            var server = new PerfMonServer(port, folder);
            if (args.Length > 1) server.XperfArgs = File.ReadAllText(args[1]);
            server.Start();
            Console.WriteLine("PerfMonService listening on http://127.0.0.1:" + port + "/, its state in " + server.DataFolder);
            Console.ReadLine();
            server.Stop();
        }
    }
}
