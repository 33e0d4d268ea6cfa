// Stand-in for the game's server: run alone, for a second player's host (`--server HOST:PORT`).
using System;
using System.IO;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 0;
            string store = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--store") store = args[i + 1];
            }
            var server = new Server(Server.FindRoot(AppContext.BaseDirectory), store);
            server.Start(port);
            System.Console.WriteLine("listening on 127.0.0.1:" + server.Port);
            System.Console.In.ReadToEnd();
            server.Stop();
        }
    }
}
