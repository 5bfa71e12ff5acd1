// Stand-in for XLua's LuaEnv: one Lua state, here a MoonSharp Script.
using System;
using System.Collections.Generic;
using System.Text;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;

namespace XLua
{
    public class LuaEnv : IDisposable
    {
        public delegate byte[] CustomLoader(ref string filepath);

        internal Script script;
        readonly List<CustomLoader> customLoaders = new List<CustomLoader>();
        LuaTable global;

        public LuaEnv()
        {
            // A plain .NET platform (MoonSharp would take the Unity stand-in for Unity and drop io/os);
            // C# objects handed to Lua are wrapped as userdata without registering each type first.
            Script.GlobalOptions.Platform = new StandardPlatformAccessor();
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;
            script = new Script(CoreModules.Preset_Complete);
            script.Options.ScriptLoader = new RequireLoader(this);
            script.Options.DebugPrint = Console.WriteLine;
            global = new LuaTable(this, script.Globals);
        }

        public LuaTable Global
        {
            get
            {
                CheckAlive();
                return global;
            }
        }

        // 'require' asks the loaders in the order they were added; the first that returns bytes wins.
        public void AddLoader(CustomLoader loader)
        {
            customLoaders.Add(loader);
        }

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            CheckAlive();
            DynValue result = script.DoString(chunk, env != null ? env.Table : null, chunkName);
            return LuaTable.ToClrValues(this, result);
        }

        public object[] DoString(byte[] chunk, string chunkName = "chunk", LuaTable env = null)
        {
            return DoString(Encoding.UTF8.GetString(chunk), chunkName, env);
        }

        public LuaTable NewTable()
        {
            CheckAlive();
            return new LuaTable(this, new Table(script));
        }

        // Lua's values are .NET objects here: a periodic Tick lets the collector take the young ones
        // that C# and Lua have both let go of (XLua frees its dropped references here).
        public void Tick()
        {
            CheckAlive();
            GC.Collect(0);
        }

        public void Dispose()
        {
            script = null;
            global = null;
            customLoaders.Clear();
        }

        internal void CheckAlive()
        {
            if (script == null) throw new ObjectDisposedException("LuaEnv");
        }

        // Resolves a 'require' name through the custom loaders; the name a loader leaves in filepath names the chunk.
        class RequireLoader : ScriptLoaderBase
        {
            readonly LuaEnv env;
            readonly Dictionary<string, string> found = new Dictionary<string, string>();

            public RequireLoader(LuaEnv env)
            {
                this.env = env;
            }

            public override string ResolveModuleName(string modname, Table globalContext)
            {
                foreach (CustomLoader loader in env.customLoaders)
                {
                    string filepath = modname;
                    byte[] bytes = loader(ref filepath);
                    if (bytes == null) continue;
                    found[filepath] = Encoding.UTF8.GetString(bytes);
                    return filepath;
                }
                return null;
            }

            public override object LoadFile(string file, Table globalContext)
            {
                string code;
                if (!found.TryGetValue(file, out code)) throw new ScriptRuntimeException("module '" + file + "' not found");
                found.Remove(file);
                return code;
            }

            public override bool ScriptFileExists(string name)
            {
                return found.ContainsKey(name);
            }
        }
    }
}
