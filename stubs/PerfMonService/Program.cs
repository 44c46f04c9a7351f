// Stand-in for PerfMonAgent's web services: runs PerfMonServer on 127.0.0.1 until Enter or end of input.
// PerfMonService [port] [logger-settings.json]
using System;
using System.IO;

namespace PerfMonService
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 48003;
            var server = new PerfMonServer(port);
            if (args.Length > 1) server.XperfArgs = File.ReadAllText(args[1]);
            server.Start();
            Console.WriteLine("PerfMonService listening on http://127.0.0.1:" + port + "/");
            Console.ReadLine();
            server.Stop();
        }
    }
}
