// Stand-in for the game server (SmartFox 2X with the game's extension), as a console program:
//   dotnet run --project stubs/Server -- <port> [--champ-seconds N]
// It listens on 127.0.0.1 only, prints every request it answers and stops on Ctrl+C.
using System;
using System.Threading;

static class Program
{
    static int Main(string[] args)
    {
        int port = 9933;
        int champSeconds = 604800;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--champ-seconds" && i + 1 < args.Length) champSeconds = int.Parse(args[++i]);
            else if (!int.TryParse(args[i], out port))
            {
                Console.Error.WriteLine("usage: Server <port> [--champ-seconds N]");
                return 1;
            }
        }

        GameServer server = new GameServer(port, champSeconds) { Log = Console.WriteLine };
        server.Start();
        Console.WriteLine("Listening on 127.0.0.1:" + server.Port + ", championship period " + champSeconds + " s");

        ManualResetEventSlim stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.Wait();
        server.Stop();
        Console.WriteLine("Stopped");
        return 0;
    }
}
