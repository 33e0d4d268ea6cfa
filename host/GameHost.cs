// The start: does the Unity player's part. It starts the server stand-in (or uses one given), points the
// code's host names at it, registers the scenes and prefabs, loads scene 0, runs frames and the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    public class GameHost
    {
        public GameServer.Server Server;
        public readonly string DataDir;
        public bool Quit;
        private readonly string serverAddress;
        private readonly string root;

        public GameHost(string server, string data)
        {
            serverAddress = server;
            root = GameServer.Server.FindRoot(AppContext.BaseDirectory);
            DataDir = Path.GetFullPath(data ?? Path.Combine(root, "player"));
        }

        public void Start()
        {
            Directory.CreateDirectory(DataDir);
            string address = serverAddress;
            if (address == null)
            {
                Server = new GameServer.Server(root, Path.Combine(DataDir, "server-store.json"));
                Server.Start(0);
                address = "127.0.0.1:" + Server.Port;
            }
            EngineHost.Reset();
            EngineHost.ResourcesPath = Path.Combine(root, "src", "Resources");
            EngineHost.DataPath = DataDir;
            EngineHost.Log = new StreamWriter(Path.Combine(DataDir, "player.log"), true) { AutoFlush = true };
            foreach (string name in new[] { "game.example", "help.example", "cs.game.example" })
                EngineHost.HostMap[name] = address;
            Tables.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            EngineHost.Frame();
        }

        public void Stop()
        {
            PlayerPrefs.Save();
            if (Server != null)
                Server.Stop();
            EngineHost.Log.Dispose();
            EngineHost.Log = null;
        }

        /// <summary>Runs frames for this much game time.</summary>
        public void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds * 30f));
            for (int i = 0; i < frames && !Application.QuitRequested; i++)
            {
                Pace();
                EngineHost.Frame();
            }
            Quit |= Application.QuitRequested;
        }

        private readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        private double frameDue;

        /// <summary>Once the game has its multiplayer socket manager (from the first room or match on), frames keep pace
        /// with real time (1/30 s each): the socket servers and the other player's process run in real time, not in
        /// game time.</summary>
        private void Pace()
        {
            var socket = Object.FindObjectOfType(typeof(GameSocketManager));
            double now = clock.Elapsed.TotalSeconds;
            if (socket == null)
            {
                frameDue = now;
                return;
            }
            // No catching up on time spent waiting for commands: the next frame is due a frame from now at the latest.
            frameDue = Math.Max(frameDue, now - 1.0 / 30) + 1.0 / 30;
            if (frameDue > now)
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(frameDue - now));
        }

        public string Execute(string line)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return null;
            string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
            switch (words[0])
            {
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return null;
                case "click":
                    UICamera.Click(Need(rest));
                    Wait(0);
                    return null;
                case "send":
                {
                    // send PATH METHOD [NUMBER|TEXT]: SendMessage, as a button (or an input's submit) wired in a prefab does
                    var go = SplitPath(rest, out string tail);
                    string[] call = tail.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (call.Length > 1 && int.TryParse(call[1], out int number) && call.Length == 2)
                        go.SendMessage(call[0], number);
                    else if (call.Length > 1)
                        go.SendMessage(call[0], tail.Substring(tail.IndexOf(' ') + 1));
                    else
                        go.SendMessage(call[0]);
                    Wait(0);
                    return null;
                }
                case "type":
                {
                    var go = SplitPath(rest, out string text);
                    var input = go.GetComponent<UIInput>();  // on content, the field a prefab would hold
                    input.value = text;
                    input.Submit();
                    Wait(0);
                    return null;
                }
                case "drag":
                    Drag(words.Skip(1).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray());
                    return null;
                case "key":
                    EngineHost.PressKey(KeyCode.Escape);
                    Wait(0);
                    return null;
                case "show":
                    return Show(rest);
                case "quit":
                    Quit = true;
                    return null;
                default:
                    return "unknown command: " + words[0];
            }
        }

        private void Drag(float[] p)
        {
            const int steps = 10;
            EngineHost.SetMouse(new Vector3(p[0], p[1], 0f), true);
            EngineHost.Frame();
            for (int i = 1; i <= steps; i++)
            {
                float t = i / (float)steps;
                EngineHost.SetMouse(new Vector3(p[0] + (p[2] - p[0]) * t, p[1] + (p[3] - p[1]) * t, 0f), true);
                EngineHost.Frame();
            }
            EngineHost.SetMouse(new Vector3(p[2], p[3], 0f), false);
            EngineHost.Frame();
        }

        private static IEnumerable<GameObject> Roots()
        {
            return Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);
        }

        /// <summary>The object at a path of names from a root, without making placeholder children on the way.</summary>
        public GameObject Find(string path)
        {
            string[] names = path.Split('/');
            foreach (var r in Roots().Where(g => g.name == names[0]).OrderByDescending(g => g.activeInHierarchy))
            {
                Transform t = r.transform;
                for (int i = 1; t != null && i < names.Length; i++)
                {
                    // NAME#N: the N-th (from 0) active child of that name, for rows of like-named items
                    string name = names[i];
                    int hash = name.LastIndexOf('#'), nth = -1;
                    if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
                        name = name.Substring(0, hash);
                    else
                        nth = -1;
                    Transform next = null;
                    for (int c = 0; c < t.childCount; c++)
                    {
                        var child = t.GetChild(c);
                        if (nth >= 0)
                        {
                            if (child.name == name && child.gameObject.activeInHierarchy && nth-- == 0)
                            {
                                next = child;
                                break;
                            }
                        }
                        else if (child.name == name && (next == null || child.gameObject.activeInHierarchy && !next.gameObject.activeInHierarchy))
                            next = child;
                    }
                    t = next;
                }
                if (t != null)
                    return t.gameObject;
            }
            return null;
        }

        /// <summary>The object named by the longest leading words of a line that form a path, and the words after it.</summary>
        private GameObject SplitPath(string line, out string tail)
        {
            string[] words = line.Split(' ');
            for (int n = words.Length; n > 0; n--)
            {
                var go = Find(string.Join(" ", words.Take(n)));
                if (go != null)
                {
                    tail = string.Join(" ", words.Skip(n));
                    return go;
                }
            }
            throw new ArgumentException("no object at " + line);
        }

        private GameObject Need(string path)
        {
            var go = Find(path);
            if (go == null)
                throw new ArgumentException("no object at " + path);
            return go;
        }

        /// <summary>The active objects under a path (all roots when empty), with label texts, sprite names, values, web view urls and animator states.</summary>
        public string Show(string path)
        {
            var text = new StringBuilder();
            var starts = string.IsNullOrEmpty(path) ? Roots().Where(g => g.activeInHierarchy).ToList() : new List<GameObject> { Need(path) };
            foreach (var go in starts)
                Show(go.transform, 0, text);
            return text.ToString().TrimEnd();
        }

        /// <summary>A component that is there; GetComponent would make a placeholder one on content objects.</summary>
        private static T Existing<T>(Transform t) where T : Component
        {
            return t.GetComponents<T>().FirstOrDefault();
        }

        private static void Show(Transform t, int depth, StringBuilder text)
        {
            if (!t.gameObject.activeSelf)
                return;
            text.Append(' ', depth * 2).Append(t.name);
            var label = Existing<UILabel>(t);
            if (label != null && label.enabled)
                text.Append(" \"").Append(label.text).Append('"');
            var sprite = Existing<UISprite>(t);
            if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
                text.Append(" (").Append(sprite.spriteName).Append(')');
            var bar = Existing<UIProgressBar>(t);
            if (bar != null)
                text.Append(" =").Append(bar.value.ToString("0.##", CultureInfo.InvariantCulture));
            var toggle = Existing<UIToggle>(t);
            if (toggle != null)
                text.Append(toggle.value ? " [x]" : " [ ]");
            var input = Existing<UIInput>(t);
            if (input != null)
                text.Append(" <").Append(input.value).Append('>');
            var web = Existing<WebViewObject>(t);
            if (web != null && web.Visible)
                text.Append(" {").Append(web.Url).Append('}');
            var animator = Existing<Animator>(t);
            if (animator != null && EngineHost.AnimatorState(animator).Length > 0)
                text.Append(" @").Append(EngineHost.AnimatorState(animator));
            text.Append('\n');
            for (int i = 0; i < t.childCount; i++)
                Show(t.GetChild(i), depth + 1, text);
        }
    }
}
