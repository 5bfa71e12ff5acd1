// Stand-in for UnityEngine.Application (paths set by EngineHost.Init, Quit ends the host loop) and UnityEngine.Screen.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        static string s_DataPath = Path.GetFullPath("Assets");
        /// <summary>
        /// Unity picks a per-platform user data folder. Here it is a folder in the system temp
        /// directory until SetPaths replaces it.
        /// </summary>
        static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");

        public static string dataPath => s_DataPath;
        public static string streamingAssetsPath => Path.Combine(s_DataPath, "StreamingAssets");
        public static string persistentDataPath => s_PersistentDataPath;
        public static int targetFrameRate { get; set; } = -1;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static void Quit() => QuitRequested = true;

        internal static bool QuitRequested { get; set; }

        internal static void SetPaths(string dataPath, string persistentDataPath)
        {
            s_DataPath = Path.GetFullPath(dataPath);
            s_PersistentDataPath = Path.GetFullPath(persistentDataPath);
            Directory.CreateDirectory(s_PersistentDataPath);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            try { logMessageReceived?.Invoke(condition, stackTrace, type); }
            catch (Exception e) { Console.Out.WriteLine("Error in logMessageReceived: " + e.Message); }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => width + " x " + height;
    }

    // A fixed 1280x720 screen.
    public sealed class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static Resolution[] resolutions => new[] { new Resolution { width = width, height = height } };
    }
}
