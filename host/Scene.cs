// The first scene of the game, as Unity would load it: the paths, the native SDK stand-in and the
// objects that the code finds by name or reads from the inspector (Scene.prefab).
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class Scene
    {
        public static readonly string Root = FindRoot();

        static string FindRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln")))
                dir = Path.GetDirectoryName(dir);
            return dir ?? Directory.GetCurrentDirectory();
        }

        public static void Build(string persistentDataPath)
        {
            EngineHost.Init(Path.Combine(Root, "Assets"), persistentDataPath);
            // the Java class that SdkAndroid calls, and the object its answers go to
            string javaClass = (string)typeof(SdkAndroid).GetField("jclassName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Sdk.NativeSdk.Register(javaClass, "SdkManager");
            EngineHost.LoadScene(Path.Combine(Root, "host", "Scene.prefab"));
        }
    }
}
