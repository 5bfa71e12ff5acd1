/*
 * Drives a component from Lua. Every instance shares one static LuaEnv, whose custom loader maps
 * module names to .lua.txt files in either the hot-update folder or the project folder. In Awake,
 * each instance builds its own table that falls back to Lua globals, fills it with self and the
 * injected objects, runs the script named by scriptName in that table, and caches its lifecycle
 * functions. Update also ticks the shared environment at most once per interval.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using XLua;

namespace GameMgr
{
    [Serializable]
    public class Injection
    {
        public string name;
        public GameObject value;
    }

    [LuaCallCSharp]
    public class LuaBehaviour : MonoBehaviour
    {
        public string luaScript;        //自定义脚本路径
        public string scriptName;       //脚本名，默认为预制体名
        public Injection[] injections;

        internal static LuaEnv luaEnv = createLuaEvent(); //全局lua执行环境
        internal static float lastGCTime = 0;
        internal const float GCInterval = 1;    //1 seconds

        private Action luaStart;
        private Action luaUpdate;
        private Action luaOnDestroy;
        private LuaTable scriptEnv;

        #region injectInit

        /// <summary>
        /// Subfolder prefixes tried in order under the chosen root; the first existing file wins.
        /// </summary>
        private static string[] luaExtPathList = { "", "ui/" };

        static LuaEnv createLuaEvent()
        {
            LuaEnv luaenv = new LuaEnv();
            luaenv.AddLoader(loadLuaFile);
            return luaenv;
        }

        static byte[] loadLuaFile(ref string luaPath)
        {
                // Rewrites the caller's path through ref, so "ui.login" becomes
                // "ui/login.lua.txt", and the loop then tries .../ui/login.lua.txt before
                // .../ui/ui/login.lua.txt.
                luaPath = luaPath.Replace('.', '/') + ".lua.txt";
                string filePath =luaPath;
                
                print("start loader + " + filePath);

                bool find = false;
                for(int i = 0;i < luaExtPathList.Length;++i)
                { 
                    if (GameConfig.EnableHotUpdates)
                    {
                        filePath = GameConfig.RootAssetBundlePath + "/lua/"+ luaExtPathList[i] + luaPath;
                    }
                    else
                    {
                        filePath = Application.dataPath + "/luaScript/" +luaExtPathList[i] + luaPath;
                    }
                    if (File.Exists(filePath))
                    {
                        find = true;
                        break;

                    }
                }

                if (find)
                {
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    return System.Text.Encoding.UTF8.GetBytes(File.ReadAllText(filePath));
                }

                // A missing file yields an empty chunk, so Awake finds no lifecycle functions for
                // it and every delegate stays null.
                return System.Text.Encoding.UTF8.GetBytes("");
        }

        #endregion

        #region entrance




        public static void LoadLuaFile(string name)
        {
            GameConfig.GetIntance();
            // name is spliced between single quotes into Lua source, so it must be a plain module
            // name.
            luaEnv.DoString("require '" + name + "'", "chunk");
        }

        void Awake()
        {
            GameConfig.GetIntance();
            scriptEnv = luaEnv.NewTable();

            LuaTable meta = luaEnv.NewTable();
            // Reads of unknown names fall through to Lua globals, while assignments stay in this
            // instance's table.
            meta.Set("__index", luaEnv.Global);
            scriptEnv.SetMetaTable(meta);
            // Dispose frees only the C# handle; the table stays alive as scriptEnv's metatable.
            meta.Dispose();

            scriptEnv.Set("self", this);
            // Injections are set after self, so a duplicate name, including one called self,
            // overwrites the earlier value.
            foreach (var injection in injections)
            {
                scriptEnv.Set(injection.name, injection.value);
            }
            
            // Each object runs its script in its own table, so instances do not share lifecycle
            // functions.
            string chunkPath = scriptName;
            // chunkPath is a copy because the loader rewrites its ref argument, which leaves
            // scriptName unchanged as the chunk name.
            luaEnv.DoString(loadLuaFile(ref chunkPath), scriptName, scriptEnv);
            
            Action luaAwake = scriptEnv.Get<Action>("awake");
            scriptEnv.Get("start", out luaStart);
            scriptEnv.Get("update", out luaUpdate);
            scriptEnv.Get("ondestroy", out luaOnDestroy);

            if (luaAwake != null)
            {
                luaAwake();
            }
        }

        // Use this for initialization
        void Start()
        {
            if (luaStart != null)
            {
                luaStart();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // gc of lua can only excute on one thread
            if (luaUpdate != null)
            {
                luaUpdate();
            }

            // lastGCTime is static, so across all instances Tick runs at most once per interval:
            // with lastGCTime 0 and a time of 1.2 it ticks, and the next tick waits until the time
            // passes 2.2.
            if (Time.time - LuaBehaviour.lastGCTime > GCInterval)
            {
                luaEnv.Tick();
                LuaBehaviour.lastGCTime = Time.time;
            }
        }

        void OnDestroy()
        {
            // ondestroy runs before the table is disposed, so the script can still reach its own
            // fields.
            if (luaOnDestroy != null)
            {
                luaOnDestroy();
            }
            luaOnDestroy = null;
            luaUpdate = null;
            luaStart = null;
            scriptEnv.Dispose();
            injections = null;
        }
    #endregion
    }
}
