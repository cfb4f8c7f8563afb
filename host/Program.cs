using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: `dotnet run --project host [-- --port N] [--data DIR] [--lang en|zh_Hant|zh_Hans] [--no-server]`.
    /// Boots the game against the server stand-in on 127.0.0.1 and takes typed commands.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = GameApp.DefaultPort;
            string data = Path.Combine(Environment.CurrentDirectory, ".gamedata");
            bool startServer = true;
            SystemLanguage language = SystemLanguage.English;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--data": data = args[++i]; break;
                    case "--no-server": startServer = false; break;
                    case "--lang":
                        string lang = args[++i];
                        language = lang == "zh_Hant" ? SystemLanguage.ChineseTraditional
                            : lang == "zh_Hans" ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
                        break;
                    default:
                        System.Console.Error.WriteLine("unknown argument: " + args[i]);
                        return 2;
                }
            }

            // Typed lines arrive on their own thread, so the game keeps running while nobody types.
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string typed;
                while ((typed = System.Console.ReadLine()) != null)
                    lines.Add(typed);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            using (var app = new GameApp(data, port, startServer, language))
            {
                app.ScreenChanged += lines =>
                {
                    if (lines.Length > 0)
                        System.Console.WriteLine(lines);
                };
                app.Boot();
                app.Settle();
                string shown = app.Screen();
                System.Console.WriteLine(shown);
                System.Console.WriteLine("commands: click PATH | toggle PATH | type PATH TEXT | wait SECONDS | screen | back | quit");
                // The game may end itself (Application.Quit, e.g. OK on the back key's quit question), as a phone app ends.
                while (!lines.IsCompleted && !EngineLoop.HasQuit)
                {
                    string line;
                    if (lines.TryTake(out line))
                    {
                        string answer = app.Do(line);
                        if (answer == null)
                            break;
                        System.Console.WriteLine(answer);
                        shown = app.Screen();
                        continue;
                    }
                    app.Run(0.1);
                    if (app.Screen() != shown)
                    {
                        // The game changed the screen by itself: show it once it has settled.
                        app.Settle();
                        shown = app.Screen();
                        System.Console.WriteLine(shown);
                    }
                }
            }
            return 0;
        }
    }
}
