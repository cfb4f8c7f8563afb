using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VeldaNo;

namespace Host
{
    /// <summary>
    /// Does what Unity's player does for this game: starts the server stand-in (unless one runs
    /// already), builds the boot scene and runs the frame loop in real time. The screen and the
    /// touch input are plain text: Screen() lists the visible texts and the usable controls with
    /// their paths, and Do() takes the typed commands.
    /// </summary>
    public class GameApp : IDisposable
    {
        public const int DefaultPort = 5055;

        public GameServer.Server Server { get; private set; }
        public int Port { get; private set; }

        readonly string dataPath;
        readonly bool startServer;
        readonly SystemLanguage language;
        readonly Stopwatch clock = Stopwatch.StartNew();
        double lastFrame;

        public GameApp(string dataPath, int port = 0, bool startServer = true, SystemLanguage language = SystemLanguage.English)
        {
            this.dataPath = Path.GetFullPath(dataPath);
            Port = port;
            this.startServer = startServer;
            this.language = language;
        }

        public void Boot()
        {
            Directory.CreateDirectory(dataPath);
            if (startServer)
            {
                Server = new GameServer.Server();
                Server.Start(Port, Path.Combine(this.dataPath, "server-state.json"));
                Port = Server.Port;
            }
            EngineLoop.Reset();
            Application.persistentDataPath = dataPath;
            Application.systemLanguage = language;
            EngineAssets.PrefabResolver = name => PageTable.TryParse(name, out UI page) ? PageTable.Build(page) : null;
            EngineAssets.CollectionCount = PrefabContent.CollectionCount;

            Config config = Resources.Load<Config>("AppConfig");
            for (int i = 0; i < config.LobbyConfigURLAry.Length; i++)
                config.LobbyConfigURLAry[i] = config.LobbyConfigURLAry[i].Replace("127.0.0.1:" + DefaultPort, "127.0.0.1:" + Port);
            SceneManager.SceneBuilders[BootScene.Name] = () => BootScene.Build(config);
            SceneManager.SceneBuilders[BootScene.Showroom] = BootScene.BuildShowroom;
            SceneManager.LoadScene(BootScene.Name);
            lastFrame = clock.Elapsed.TotalSeconds;
        }

        /// <summary>Runs frames in real time for the given seconds.</summary>
        public void Run(double seconds)
        {
            RunUntil(() => false, seconds);
        }

        /// <summary>Runs frames in real time until the condition holds; false when time ran out.</summary>
        public bool RunUntil(Func<bool> condition, double maxSeconds)
        {
            double end = clock.Elapsed.TotalSeconds + maxSeconds;
            while (clock.Elapsed.TotalSeconds < end)
            {
                Frame();
                if (condition())
                    return true;
                Thread.Sleep(5);
            }
            return condition();
        }

        void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            EngineLoop.Step((float)Math.Min(now - lastFrame, 0.1));
            lastFrame = now;
            WatchFlow();
            LeaveForOpenedURL();
        }

        int urlsSeen;
        bool away;

        /// <summary>
        /// Application.OpenURL hands the address to another app (the browser), so the game goes to
        /// the background (OnApplicationPause(true)); the next typed command brings it back.
        /// </summary>
        void LeaveForOpenedURL()
        {
            if (Application.OpenedURLs.Count <= urlsSeen)
                return;
            urlsSeen = Application.OpenedURLs.Count;
            if (!away)
            {
                away = true;
                EngineLoop.Pause(true);
            }
        }

        ValriZoFlow flow;

        /// <summary>Logs each move of the game flow from state to state, as "[Flow] Init -> SetLanguage".</summary>
        void WatchFlow()
        {
            if (flow != null)
                return;
            flow = UnityEngine.Object.FindObjectOfType<ValriZoFlow>();
            if (flow != null)
                flow.OnTransfer += dest => UnityEngine.Debug.Log("[Flow] " + Name(flow.GetCurrentState()) + " -> " + Name(dest));
        }

        static string Name(IHFSMState state)
        {
            return state == null ? "(none)" : state.GetType().Name;
        }

        /// <summary>Runs until the screen has stayed the same for a while (at most maxSeconds).</summary>
        public void Settle(double quietSeconds = 1.5, double maxSeconds = 30)
        {
            string last = Screen();
            double quietSince = clock.Elapsed.TotalSeconds, end = quietSince + maxSeconds;
            while (clock.Elapsed.TotalSeconds < end && clock.Elapsed.TotalSeconds - quietSince < quietSeconds)
            {
                Frame();
                Thread.Sleep(5);
                string now = Screen();
                if (now != last)
                {
                    if (ScreenChanged != null)
                        ScreenChanged(string.Join("\n", now.Split('\n').Except(last.Split('\n'))
                            .Where(l => l.StartsWith(TextLine)).Select(l => "~ " + ChangedText(l.Substring(TextLine.Length)))));
                    last = now;
                    quietSince = clock.Elapsed.TotalSeconds;
                }
            }
        }

        const string TextLine = "  text   ";

        /// <summary>A screen's "PATH: TEXT" as "PATH = TEXT"; the text keeps its own ": ".</summary>
        static string ChangedText(string line)
        {
            int separator = line.IndexOf(": ", StringComparison.Ordinal);
            return line.Substring(0, separator) + " = " + line.Substring(separator + 2);
        }

        /// <summary>
        /// Raised while the game runs on after a command, with the texts each new screen changes
        /// ("~ PATH = TEXT", e.g. a download's progress), before the settled screen is shown.
        /// </summary>
        public event Action<string> ScreenChanged;

        /// <summary>Every GameObject at the top of the loaded scenes, DontDestroyOnLoad ones included.</summary>
        static IEnumerable<GameObject> Roots()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
                .Select(t => t.gameObject).OrderBy(g => g.name, StringComparer.Ordinal);
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + NameIn(t);
        }

        /// <summary>
        /// The name within the parent; a later sibling of the same name (e.g. a list's second row)
        /// gets "#2", "#3", ... so that each path names one object.
        /// </summary>
        static string NameIn(Transform t)
        {
            int before = 0;
            for (int i = 0; i < t.parent.childCount && t.parent.GetChild(i) != t; i++)
            {
                if (t.parent.GetChild(i).name == t.name)
                    before++;
            }
            return before == 0 ? t.name : t.name + "#" + (before + 1);
        }

        /// <summary>
        /// The visible pages (active, on an enabled canvas), their texts and the controls one can
        /// use, each with a path.
        /// </summary>
        public string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Roots())
                Describe(root.transform, sb);
            return sb.ToString();
        }

        static void Describe(Transform t, StringBuilder sb)
        {
            GameObject go = t.gameObject;
            Canvas canvas = go.GetComponent<Canvas>();
            if (!go.activeInHierarchy || (canvas != null && !canvas.enabled))
                return;
            string path = PathOf(t);
            if (PageTable.TryParse(go.name, out UI page))
                sb.Append("== page ").Append(page).Append(" ==\n");
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                sb.Append("  text   ").Append(path).Append(": ").Append(text.text.Replace("\n", " / ")).Append('\n');
            TMPro.TMP_Text tmp = go.GetComponent<TMPro.TMP_Text>();
            if (tmp != null && tmp.enabled && !string.IsNullOrEmpty(tmp.text))
                sb.Append("  text   ").Append(path).Append(": ").Append(tmp.text.Replace("\n", " / ")).Append('\n');
            Button button = go.GetComponent<Button>();
            if (button != null && button.IsActive() && button.IsInteractable())
                sb.Append("  button ").Append(path).Append('\n');
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null && toggle.IsActive() && toggle.IsInteractable())
                sb.Append("  toggle ").Append(path).Append(toggle.isOn ? " [on]" : " [off]").Append('\n');
            InputField input = go.GetComponent<InputField>();
            if (input != null && input.IsActive() && input.IsInteractable())
                sb.Append("  input  ").Append(path).Append(" = \"").Append(input.text).Append("\"\n");
            for (int i = 0; i < t.childCount; i++)
                Describe(t.GetChild(i), sb);
        }

        /// <summary>The active object at a path such as "UIRoot/ArkUI_LoginMenu/panel/guestBtn".</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, 2);
            GameObject root = Roots().FirstOrDefault(g => g.name == parts[0]);
            if (root == null)
                return null;
            Transform t = root.transform;
            foreach (string name in parts.Length == 1 ? new string[0] : parts[1].Split('/'))
            {
                if (t == null)
                    break;
                Transform parent = t;
                t = null;
                for (int i = 0; i < parent.childCount && t == null; i++)
                {
                    if (NameIn(parent.GetChild(i)) == name)
                        t = parent.GetChild(i);
                }
            }
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }

        /// <summary>
        /// Carries out one typed command (click PATH, toggle PATH, type PATH TEXT, wait SECONDS,
        /// screen, back) and lets the game run on; returns what it has to say, or null for "quit".
        /// </summary>
        public string Do(string line)
        {
            if (away)
            {
                away = false;
                EngineLoop.Pause(false);
            }
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return Screen();
            string verb = words[0].ToLowerInvariant();
            if (verb == "quit")
                return null;
            if (verb == "wait" && words.Length > 1)
            {
                Run(double.Parse(words[1], CultureInfo.InvariantCulture));
                return Screen();
            }
            if (verb == "screen")
            {
                Settle();
                return Screen();
            }
            if (verb == "back")
            {
                // The phone's back key, which Unity reports as Escape.
                Input.PressKey(KeyCode.Escape);
                Settle();
                return Screen();
            }
            if (words.Length < 2 || (verb == "type" && words.Length < 3))
                return "usage: click PATH | toggle PATH | type PATH TEXT | wait SECONDS | screen | back | quit\n";
            GameObject target = Find(words[1]);
            if (target == null)
                return "nothing visible at " + words[1] + "\n";
            var eventData = new PointerEventData(EventSystem.current);
            if (verb == "click" ? target.GetComponent<Button>() == null : verb == "toggle" ? target.GetComponent<Toggle>() == null : false)
                return "no " + (verb == "click" ? "button" : "toggle") + " at " + words[1] + "\n";
            InputField input = target.GetComponent<InputField>();
            if (verb == "type" && (input == null || !input.IsInteractable()))
                return "no input field at " + words[1] + "\n";
            if (verb != "click" && verb != "toggle" && verb != "type")
                return "unknown command: " + verb + "\n";
            // As in Unity's player loop, an exception from the game's code is logged and the game goes on.
            try
            {
                if (verb == "type")
                {
                    input.OnPointerClick(eventData);
                    input.text = words[2];
                    input.DeactivateInputField();
                }
                else
                {
                    // A touch: the press makes the control the selection, the release clicks it.
                    ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerDownHandler);
                    ExecuteEvents.Execute(target, eventData, ExecuteEvents.pointerClickHandler);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
            Settle();
            return Screen();
        }

        public void Dispose()
        {
            EngineLoop.Quit();
            if (Server != null)
                Server.Stop();
        }
    }
}
