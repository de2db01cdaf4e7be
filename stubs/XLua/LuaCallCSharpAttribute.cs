// Stand-in for XLua.LuaCallCSharpAttribute and XLua.GenFlag (xLua): marks a type for Lua binding generation; nothing is generated here.
using System;

namespace XLua
{
    public enum GenFlag
    {
        No = 0
    }

    public sealed class LuaCallCSharpAttribute : Attribute
    {
        public GenFlag Flag { get; }

        public LuaCallCSharpAttribute(GenFlag flag)
        {
            Flag = flag;
        }
    }
}
