using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// One start of the program as a user runs it (`Host.dll --data DIR --port 0`): it boots the
    /// game against its own server stand-in on 127.0.0.1, takes typed commands on standard input
    /// and prints the screen and the engine's log on standard output.
    /// </summary>
    public sealed class HostRun : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        int mark;

        /// <param name="options">the start's options; by default its own server on a free port</param>
        public HostRun(string dataDir, params string[] options)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--data", dataDir })
                info.ArgumentList.Add(arg);
            foreach (string arg in options.Length > 0 ? options : new[] { "--port", "0" })
                info.ArgumentList.Add(arg);
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>
        /// A first start in a new data folder, signed in as a guest: it confirms the first download,
        /// signs in, closes the daily reward and waits for the lobby.
        /// </summary>
        public static HostRun AtLobby(string dataDir, params string[] options)
        {
            return AtLobbyBy("guestLoginBtn", dataDir, options);
        }

        /// <summary>The same, signed in with one of the login page's buttons (guestLoginBtn, wechatLoginBtn, fbLoginBtn).</summary>
        public static HostRun AtLobbyBy(string loginButton, string dataDir, params string[] options)
        {
            var run = new HostRun(dataDir, options);
            run.WaitFor("The first start needs to download the game resources");
            run.Send("click UIRoot/PopMsg/commonMsgPopUI/panel/_btnR_UI/_btnR");
            run.WaitFor(loginButton);
            run.Send("click UIRoot/ArkUI_LoginMenu(Clone)/panel/" + loginButton);
            run.WaitFor("UIRoot/DailyRewardMsg/panel/closeBtn");
            run.Send("click UIRoot/DailyRewardMsg/panel/closeBtn");
            run.WaitFor("== page Lobby ==");
            return run;
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        /// <summary>Waits until a line of the output since the last command holds the text; returns that output.</summary>
        public string WaitFor(string text, int seconds = 120)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                string since;
                lock (output)
                    since = output.ToString(mark, output.Length - mark);
                // Only settled screens and log lines count, not the texts shown while a screen changes ("~ ...").
                if (since.Split('\n').Where(l => !l.StartsWith("~ ")).Any(l => l.Contains(text)))
                    return since;
                if (DateTime.UtcNow > end || process.HasExited)
                    throw new TimeoutException("no \"" + text + "\" in the output:\n" + since);
                Thread.Sleep(100);
            }
        }

        /// <summary>Types a command, as a user would at the prompt.</summary>
        public void Send(string command)
        {
            lock (output)
                mark = output.Length;
            process.StandardInput.WriteLine(command);
        }

        /// <summary>Whether the program ends by itself within the seconds.</summary>
        public bool Exits(int seconds)
        {
            return process.WaitForExit(seconds * 1000);
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.StandardInput.WriteLine("quit");
                if (!process.WaitForExit(10000))
                    process.Kill(true);
            }
            process.Dispose();
        }
    }

    /// <summary>A test with a data folder of its own (the player's data, the server's state), deleted afterwards.</summary>
    public abstract class DataFolderTest : IDisposable
    {
        protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>The server stand-in's state file in the data folder.</summary>
        protected string StateFile { get { return Path.Combine(data, "server-state.json"); } }

        /// <summary>The first account the server stand-in keeps in its state file.</summary>
        protected JObject Account()
        {
            return (JObject)JObject.Parse(File.ReadAllText(StateFile))["Accounts"][0];
        }

        public void Dispose()
        {
            if (Directory.Exists(data))
                Directory.Delete(data, true);
        }
    }
}
