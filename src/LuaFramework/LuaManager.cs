using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
    /// <summary>
    /// Owns the Lua state. On START_LUA_INIT it registers the bindings, loads the scripts, runs Main.lua and
    /// dispatches LUA_COMPLETE with the table Main.lua returns (field "1": the loading steps done so far).
    /// C# events reach the Lua global function OnEvent(name, ...).
    /// </summary>
    public class LuaManager : MonoBehaviour
    {
        public static LuaManager Instance { get; private set; }
        public static LuaState luaEnv;
        LuaLoader loader;

        void Awake()
        {
            Instance = this;
            EventDispatcher.AddEventListener(Cmd.START_LUA_INIT, InitLua);
        }

        void InitLua()
        {
            Debug.Log("Lua starting");
            loader = new LuaLoader();
            if (luaEnv != null)
            {
                luaEnv.Dispose();
            }
            luaEnv = new LuaState();
            SceneMgrWrap.Register(luaEnv);
            WindowManagerWrap.Register(luaEnv);
            SDKMgrWrap.Register(luaEnv);
            XmlToJsonWrap.Register(luaEnv);
            TMPro_FontStylesWrap.Register(luaEnv);
            if (AppConst.LuaDebugMode)
            {
                StartMain();
            }
            else
            {
                // An external bundle in the data folder wins over the "lua" TextAsset in Resources.
                loader.AddLuaDataBundle("lua.unity3d", StartMain);
            }
        }

        void StartMain()
        {
            try
            {
                object[] ret = luaEnv.DoFile("Main.lua");
                EventDispatcher.Dispatch<object>(Cmd.LUA_COMPLETE, ret.Length > 0 ? ret[0] : null);
            }
            catch (LuaException e)
            {
                Debug.LogError("Main.lua failed: " + e.Message);
            }
        }

        /// <summary>
        /// Calls Lua OnEvent(name, args...). A Lua error is logged, not thrown to the sender.
        /// </summary>
        public void DispatchLuaEvent(string name, params object[] args)
        {
            object[] all = new object[args.Length + 1];
            all[0] = name;
            args.CopyTo(all, 1);
            try
            {
                CallFunction("OnEvent", all);
            }
            catch (LuaException e)
            {
                Debug.LogError("Lua OnEvent " + name + ": " + e.Message);
            }
        }

        /// <summary>
        /// Calls the global Lua function name(args...); null when Lua is not started or there is no such
        /// function. A Lua error throws LuaException.
        /// </summary>
        public object[] CallFunction(string name, object[] args)
        {
            LuaFunction f = luaEnv != null ? luaEnv.GetFunction(name) : null;
            return f != null ? f.Call(args) : null;
        }
    }
}
