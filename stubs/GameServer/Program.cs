// Stand-in for the game's servers: starts the HTTP API/CDN and the PK room socket on 127.0.0.1 and runs until stopped.
// Usage: GameServer [--http 18080] [--socket 18081] [--cdn <folder served at /resource/>]
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int httpPort = 18080, socketPort = 18081;
            string cdn = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--http": httpPort = int.Parse(args[i + 1]); break;
                    case "--socket": socketPort = int.Parse(args[i + 1]); break;
                    case "--cdn": cdn = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return;
                }
            }
            using var server = new Server(httpPort, socketPort, cdn ?? Server.FindShippedResources());
            server.Start();
            Console.WriteLine($"http://127.0.0.1:{httpPort} (cdn {server.State.CdnRoot}), socket 127.0.0.1:{socketPort}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
