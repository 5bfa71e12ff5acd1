using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>Starts the game as the host does and drives it as a player would; runs inside World.Run.</summary>
    public static class Play
    {
        /// <summary>Errors and exceptions the game logged since the start.</summary>
        public static readonly List<string> Errors = new List<string>();

        public static void Start(string persistent, float seconds = 2)
        {
            Application.logMessageReceived += (message, trace, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                    Errors.Add(message);
            };
            Host.Scene.Build(persistent);
            Wait(seconds);
        }

        public static void Wait(float seconds) => EngineHost.RunFor(seconds);

        public static GameObject Find(string path) => EngineHost.FindByPath(path);

        public static bool Shown(string path)
        {
            GameObject go = Find(path);
            return go != null && go.activeInHierarchy;
        }

        public static void Click(string path)
        {
            GameObject go = Find(path);
            if (go == null || !go.activeInHierarchy)
                throw new InvalidOperationException("no active object " + path);
            HostInput.Click(go);
            Wait(0.2f);
        }

        public static string Text(string path) => Find(path).GetComponent<Text>().text;

        public static string Screen() => Host.Program.Screen();
    }
}
