// Stand-in for the game's backend server: the console entry point.
using System;
using System.Threading;

namespace GameServer
{
    /// <summary>GameServer [port] [--api N] [--data DIR]: serves on http://127.0.0.1:port (default 8080) until killed.</summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8080, api = 24;
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--api" && i + 1 < args.Length) api = int.Parse(args[++i]);
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else port = int.Parse(args[i]);
            }
            var server = new Server(api, data) { Verbose = true };
            server.Start(port);
            Console.WriteLine("listening on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
