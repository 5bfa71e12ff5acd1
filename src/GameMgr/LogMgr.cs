/*
 * Declares five static logging entry points that each take any object, and tags the class and
 * every method with LuaCallCSharp so that xLua lets Lua scripts call them as well as C# callers.
 */
using UnityEngine;
using XLua;
namespace GameMgr
{
    [LuaCallCSharp]
    public class LogMgr
    {
        private static bool  enableLog = true;
        private static bool enableLog1 = false;
        private static bool enableTest = false;
        private static bool enableLogMsg = false;
        private static bool enableLog4 = true;

        [LuaCallCSharp]
        public static void Log(object msg)
        {
        }

        [LuaCallCSharp]
        public static void Log1(object msg)
        {
        }

        [LuaCallCSharp]
        public static void LogTest(object msg)
        {
        }

        [LuaCallCSharp]
        public static void LogMsg(object msg)
        {
        }

        [LuaCallCSharp]
        public static void Log4(object msg)
        {
        }
    }
}
