// Stand-in for the game's servers on 127.0.0.1: `dotnet run --project stubs/Server` starts the web API on the
// port in settings.json beside it and the game server on its "game" port. Ctrl+C ends it.
using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading;

namespace DalrovanServer
{
    static class Program
    {
        static void Main()
        {
            JsonNode settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")));
            WebServer web = new WebServer((int)settings["game"]);
            web.Start((int)settings["web"]);
            Console.WriteLine("web API on http://127.0.0.1:" + web.Port);
            GameHost game = new GameHost(web);
            game.Start((int)settings["game"]);
            Console.WriteLine("game server on 127.0.0.1:" + game.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
