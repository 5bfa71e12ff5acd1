// Does Unity's part for the game headless: sets the paths, builds the first scene, steps frames
// about 60 times a second and turns typed lines into the player's input.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        const float Frame = 1f / 60;

        public static void Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            string persistent = args.Length > 0 ? args[0] : Path.Combine(Scene.Root, "persistent");
            Scene.Build(persistent);
            // further arguments: scene files loaded beside the first one (e.g. host/UpdateScene.prefab)
            for (int i = 1; i < args.Length; i++)
                EngineHost.LoadScene(Path.GetFullPath(args[i]));

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            var clock = System.Diagnostics.Stopwatch.StartNew();
            long frames = 0;
            while (!EngineHost.QuitRequested)
            {
                if (lines.TryTake(out string line))
                {
                    float wait = Command(line);
                    for (int i = 0; i < wait / Frame && !EngineHost.QuitRequested; i++)
                        EngineHost.Step(Frame);
                    continue;
                }
                if (lines.IsCompleted)
                    break;
                EngineHost.Step(Frame);
                frames++;
                int ahead = (int)(frames * 1000 * Frame - clock.ElapsedMilliseconds);
                if (ahead > 0)
                    Thread.Sleep(ahead);
            }
        }

        /// <summary>Runs one typed command; returns the seconds of game frames to run at once.</summary>
        public static float Command(string line)
        {
            string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return 0;
            switch (parts[0])
            {
                case "click":
                    GameObject target = parts.Length > 1 ? EngineHost.FindByPath(Rest(line, 1)) : null;
                    if (target == null || !target.activeInHierarchy)
                        Console.WriteLine("no active object " + Rest(line, 1));
                    else if (!HostInput.Click(target) && !TapMap(target))
                        Console.WriteLine("nothing to click on " + Rest(line, 1));
                    return 0;
                case "type":
                    // with no text after the path, the field is emptied
                    GameObject field = parts.Length > 1 ? EngineHost.FindByPath(parts[1]) : null;
                    if (field == null || !field.activeInHierarchy)
                        Console.WriteLine("no active object " + (parts.Length > 1 ? parts[1] : ""));
                    else
                        HostInput.Type(field, parts.Length > 2 ? parts[2] : "");
                    return 0;
                case "screen":
                    Console.Write(Screen());
                    return 0;
                case "wait":
                    return parts.Length > 1 && float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s) ? s : 0;
                case "quit":
                    Application.Quit();
                    return 0;
            }
            Console.WriteLine("commands: click <path>, type <path> <text>, screen, wait <seconds>, quit");
            return 0;
        }

        /// <summary>
        /// A map object (outside the canvases) has no handler of its own: as in Unity, a tap at its
        /// place on screen falls on the touch layer over the map, which finds the object from there.
        /// </summary>
        public static bool TapMap(GameObject target)
        {
            TouchLayer touch = TouchLayer.GetIntane();
            if (touch == null || !touch.gameObject.activeInHierarchy || target.GetComponentInParent<Canvas>() != null)
                return false;
            Vector2 at = touch.mCamera.WorldToScreenPoint(target.transform.position);
            HostInput.Drag(touch.gameObject, at, at);
            return true;
        }

        static string Rest(string line, int skip)
        {
            string[] parts = line.Trim().Split(' ', skip + 1, StringSplitOptions.RemoveEmptyEntries);
            return parts.Length > skip ? parts[skip] : "";
        }

        /// <summary>The active objects under the canvases, indented, with each Text's content.</summary>
        public static string Screen()
        {
            var text = new StringBuilder();
            foreach (GameObject root in EngineHost.RootObjects)
                if (root.activeInHierarchy && root.TryGetComponent(out Canvas _))
                    Print(root.transform, 0, text);
            return text.ToString();
        }

        static void Print(Transform node, int depth, StringBuilder text)
        {
            text.Append(' ', depth * 2).Append(node.name);
            foreach (Text label in node.GetComponents<Text>())
                if (!string.IsNullOrEmpty(label.text))
                    text.Append(": ").Append(label.text.Replace("\n", " / "));
            text.Append('\n');
            for (int i = 0; i < node.childCount; i++)
                if (node.GetChild(i).gameObject.activeSelf)
                    Print(node.GetChild(i), depth + 1, text);
        }
    }
}
