// Stand-in for XLua's code-generation attributes (XLua.GenAttributes): markers only, nothing is generated.
using System;

namespace XLua
{
    public enum GenFlag
    {
        No = 0
    }

    // Marks a type or member Lua may call; here every public member is reachable from Lua anyway.
    public class LuaCallCSharpAttribute : Attribute
    {
        readonly GenFlag flag;

        public GenFlag Flag
        {
            get { return flag; }
        }

        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
            this.flag = flag;
        }
    }
}
