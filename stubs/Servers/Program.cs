// The servers' console: starts the game-server stand-in on 127.0.0.1:9933 and the web stand-in (an HTTP
// proxy) on 127.0.0.1, then reads: send <cmd> <json> [room <id>|user <name>], uvar <user> <name> <json>,
// rvar <roomId> <name> <json>, mail <user> <money> <from> [note], drop <user>, quit. A dropped session is held
// for a few seconds, so the client can resume it.
using System;

namespace Servers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int webPort = args.Length > 0 ? int.Parse(args[0]) : 8080;
            GameServer game = new GameServer(GameServer.DefaultPort);
            game.ReconnectionSeconds = 5;
            WebServer web = new WebServer(webPort, WebServer.DefaultDataFolder);
            game.Start();
            web.Start();
            Console.WriteLine("game server on 127.0.0.1:" + GameServer.DefaultPort + ", web stand-in (http_proxy) on http://127.0.0.1:" + webPort);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] w = line.Trim().Split(new[] { ' ' }, 2);
                string rest = w.Length > 1 ? w[1] : string.Empty;
                try
                {
                    switch (w[0])
                    {
                        case "send":
                            Console.WriteLine(game.Console("send", rest));
                            break;
                        case "uvar":
                        case "rvar":
                        case "mail":
                        case "drop":
                            Console.WriteLine(game.Console(w[0], rest));
                            break;
                        case "quit":
                            game.Stop();
                            web.Stop();
                            return 0;
                        case "":
                            break;
                        default:
                            Console.WriteLine("commands: send <cmd> <json> [room <id>|user <name>], uvar <user> <name> <json>, rvar <roomId> <name> <json>, mail <user> <money> <from> [note], drop <user>, quit");
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            game.Stop();
            web.Stop();
            return 0;
        }
    }
}
