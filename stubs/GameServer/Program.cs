// Stand-in for the game server: the console start. Options: --port --cm-port --http-port --secret [--verbose]; Ctrl+C or SIGTERM stops.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] _Args)
        {
            Server server = new Server();
            for (int i = 0; i < _Args.Length; i++)
            {
                string value = i + 1 < _Args.Length ? _Args[i + 1] : string.Empty;
                switch (_Args[i])
                {
                    case "--port": server.Port = int.Parse(value); i++; break;
                    case "--cm-port": server.CmPort = int.Parse(value); i++; break;
                    case "--http-port": server.HttpPort = int.Parse(value); i++; break;
                    case "--secret": server.Secret = value; i++; break;
                    case "--verbose": server.Verbose = true; break;
                    default:
                        Console.Error.WriteLine("usage: GameServer [--port N] [--cm-port N] [--http-port N] [--secret TEXT] [--verbose]");
                        return 2;
                }
            }
            server.Start();
            Console.WriteLine("game server on 127.0.0.1:" + server.Port + (server.CmPort > 0 ? ", CM resolver on 127.0.0.1:" + server.CmPort : string.Empty) +
                (server.HttpPort > 0 ? ", web endpoints (any host name, also the HTTP proxy) on port " + server.HttpPort : string.Empty) +
                (server.Secret.Length > 0 ? " (secret set)" : " (empty secret)") + "; Ctrl+C stops");
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); }))
                stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
