namespace LuaFramework
{
    public static class AppConst
    {
        /// <summary>
        /// True: Lua scripts are read from Assets/Lua on disk; false: from the lua bundle. AppMgr sets it.
        /// </summary>
        public static bool LuaDebugMode;
    }
}
