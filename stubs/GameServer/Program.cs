// Stands in for the game's HTTP server: `dotnet run --project stubs/GameServer -- [--port N] [--data DIR]`
// serves DIR (default: this project's own data folder) on 127.0.0.1 until stopped.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = StandInServer.DefaultPort;
            string data = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            using (var server = new StandInServer(data ?? StandInServer.DefaultDataRoot(), port))
            {
                server.Requested += (method, path, status) => Console.WriteLine($"{method} {path} -> {status}");
                Console.WriteLine($"Game server stand-in on {server.BaseUrl} serving {server.DataRoot}");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
