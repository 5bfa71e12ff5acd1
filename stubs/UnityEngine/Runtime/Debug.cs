// Stand-in for UnityEngine.Debug: log lines to standard output (and to Application.logMessageReceived).
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace);

        static readonly object s_Lock = new object();

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock)
            {
                switch (type)
                {
                    case LogType.Log: Console.Out.WriteLine(text); break;
                    case LogType.Warning: Console.Out.WriteLine("Warning: " + text); break;
                    case LogType.Exception: Console.Out.WriteLine(text + Environment.NewLine + stackTrace); break;
                    default: Console.Out.WriteLine("Error: " + text); break;
                }
            }
            // Log, LogWarning and LogError hand the listeners an empty stack trace, where Unity
            // normally passes the caller's stack.
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }
}
