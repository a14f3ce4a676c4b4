// Part of the stand-in for the call-centre server (stubs/Server): the console entry point.
using System;
using System.Threading;

namespace SybeTecServer
{
    public static class Program
    {
        // SybeTecServer.exe <port> [seed.json]
        // Runs until Ctrl+C (SIGINT) or until the process is killed; it never reads stdin,
        // so it keeps running under nohup or with stdin closed.
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: SybeTecServer.exe <port> [seed.json]");
                return 2;
            }
            string seedFile = args.Length > 1 ? args[1] : null;

            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };

            using (StubServer server = new StubServer(port, seedFile))
            {
                server.Log = Console.Out;
                server.Start();
                Console.WriteLine("SybeTecServer listening on " + server.BaseUrl);
                quit.WaitOne();
                Console.WriteLine("SybeTecServer stopping");
            }
            return 0;
        }
    }
}
