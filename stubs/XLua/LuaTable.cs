// Stand-in for XLua's LuaTable: a C# handle on a Lua table of a LuaEnv.
using System;
using MoonSharp.Interpreter;

namespace XLua
{
    public class LuaTable : IDisposable
    {
        readonly LuaEnv env;
        Table table;

        internal LuaTable(LuaEnv env, Table table)
        {
            this.env = env;
            this.table = table;
        }

        internal Table Table
        {
            get
            {
                if (table == null) throw new ObjectDisposedException("LuaTable");
                env.CheckAlive();
                return table;
            }
        }

        public TValue Get<TValue>(string key)
        {
            TValue value;
            Get(key, out value);
            return value;
        }

        // Reads table[key] as Lua does, going through __index; nil gives default(TValue).
        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            DynValue v = Index(Table, ObjectTranslator.ToLua(env, key), 0);
            value = (TValue)ObjectTranslator.ToClr(env, v, typeof(TValue));
        }

        // Writes table[key] = value as Lua does, going through __newindex.
        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            NewIndex(Table, ObjectTranslator.ToLua(env, key), ObjectTranslator.ToLua(env, value), 0);
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            Table.MetaTable = metaTable == null ? null : metaTable.Table;
        }

        // Drops this handle; the table itself lives on while Lua still uses it.
        public void Dispose()
        {
            table = null;
        }

        DynValue Index(Table t, DynValue key, int depth)
        {
            DynValue v = t.RawGet(key);
            if (v != null && !v.IsNil()) return v;
            DynValue handler = t.MetaTable == null ? null : t.MetaTable.RawGet("__index");
            // An __index chain deeper than 100 steps ends in nil here; Lua's own lookup, which
            // XLua uses, raises an error rather than giving nil for a chain it deems too long.
            if (handler == null || handler.IsNil() || depth > 100) return DynValue.Nil;
            if (handler.Type == DataType.Table) return Index(handler.Table, key, depth + 1);
            return env.script.Call(handler, DynValue.NewTable(t), key).ToScalar();
        }

        void NewIndex(Table t, DynValue key, DynValue value, int depth)
        {
            DynValue current = t.RawGet(key);
            DynValue handler = t.MetaTable == null ? null : t.MetaTable.RawGet("__newindex");
            // Past 100 __newindex steps the value is written raw here instead of Lua raising an
            // error.
            if ((current != null && !current.IsNil()) || handler == null || handler.IsNil() || depth > 100)
            {
                t.Set(key, value);
                return;
            }
            if (handler.Type == DataType.Table) NewIndex(handler.Table, key, value, depth + 1);
            else env.script.Call(handler, DynValue.NewTable(t), key, value);
        }

        internal static object[] ToClrValues(LuaEnv env, DynValue result)
        {
            if (result == null || result.IsVoid()) return new object[0];
            if (result.Type != DataType.Tuple) return new[] { ObjectTranslator.ToClr(env, result, typeof(object)) };
            var values = new object[result.Tuple.Length];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = ObjectTranslator.ToClr(env, result.Tuple[i], typeof(object));
            }
            return values;
        }
    }
}
