// Stand-in for tolua's LuaState (LuaInterface), written from this project's callers, over KeraLua's Lua 5.4.
using System;
using System.Collections.Generic;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }

    public class LuaException : Exception { public LuaException(string message) : base(message) { } }

    public class LuaState : IDisposable
    {
        // A C# callback never raises a Lua error itself (longjmp must not cross managed frames): it returns
        // the marker E and a message, and wrap() raises the error on the Lua side, where pcall catches it.
        // A class table is the metatable of its objects: functions are its fields, variables go through
        // its '.get'/'.set' tables (false: read-only), then through its '.base' class.
        const string Prelude = @"
local E, gc, eq, str, read, log = ...
local function chk(...) if rawequal((...), E) then error(select(2, ...), 2) end return ... end
local function wrap(f) return function(...) return chk(f(...)) end end
log, read = wrap(log), wrap(read)
print = function(...)
  local t = table.pack(...)
  for i = 1, t.n do t[i] = tostring(t[i]) end
  log(table.concat(t, '\t'))
end
package.searchers = {package.searchers[1], function(name)
  local s = read(name)
  if not s then return ""no file '"" .. name .. ""' in LuaFileUtils"" end
  return assert(load(s, '@' .. name .. '.lua'))
end}
local function finish(cls, name, base)
  cls.__eq, cls.__tostring = cls.__eq or eq, cls.__tostring or str
  for _, t in ipairs({cls, cls['.get'], cls['.set']}) do
    for k, v in pairs(t) do if type(v) == 'function' then t[k] = wrap(v) end end
  end
  cls['.base'], cls.__gc = base, gc
  function cls.__index(o, k)
    local c = cls
    repeat
      local v = rawget(c, k)
      if v ~= nil then return v end
      v = c['.get'][k]
      if v then return v(o) end
      c = rawget(c, '.base')
    until not c
    error('field or property ' .. k .. ' does not exist', 2)
  end
  function cls.__newindex(o, k, v)
    local c = cls
    repeat
      local s = c['.set'][k]
      if s then return s(o, v) end
      if s == false then error('field or property ' .. k .. ' is read-only', 2) end
      c = rawget(c, '.base')
    until not c
    if rawequal(o, cls) then rawset(cls, k, v) else error('field or property ' .. k .. ' does not exist', 2) end
  end
  setmetatable(cls, {__index = cls.__index, __newindex = cls.__newindex})
  if name then
    local t, p = _G
    for s in name:gmatch('[^%.]+') do
      if p then t[p] = rawget(t, p) or {}; t = t[p] end
      p = s
    end
    t[p] = cls
  end
  return cls
end
debug.getregistry()['.obj'] = finish({['.get'] = {}, ['.set'] = {}})
return finish";

        static readonly KeraLua.LuaFunction GcFn = ToLua.Gc; // static: lua_close may run it after this state is collected
        readonly Lua L;
        readonly List<Delegate> keep = new List<Delegate>(); // native code holds these
        readonly Dictionary<string, LuaFunction> funcs = new Dictionary<string, LuaFunction>();
        readonly int finish;
        Type cls, baseCls;
        string clsName;

        public LuaState()
        {
            L = new Lua(true) { Encoding = Encoding.UTF8 };
            if (L.LoadString(Prelude, "=tolua") != LuaStatus.OK) throw new LuaException(L.ToString(-1, false));
            L.PushLightUserData(ToLua.Marker);
            L.PushCFunction(GcFn);
            PushFunction(ToLua.Equal, "__eq");
            PushFunction(ToLua.op_ToString, "__tostring");
            PushFunction(ReadLua, "require");
            PushFunction(p => { UnityEngine.Debug.Log(Lua.FromIntPtr(p).ToString(1, false)); return 0; }, "print");
            Call(L, 6, 1);
            finish = L.Ref(LuaRegistry.Index);
        }

        static int ReadLua(IntPtr p)
        {
            var l = Lua.FromIntPtr(p);
            byte[] b = LuaFileUtils.Instance.ReadFile(l.ToString(1, false).Replace('.', '/'));
            if (b == null) l.PushNil(); else l.PushBuffer(b);
            return 1;
        }

        void PushFunction(LuaCSFunction f, string name)
        {
            KeraLua.LuaFunction t = p =>
            {
                string prev = ToLua.current;
                ToLua.current = name;
                try { return f(p); }
                catch (Exception e) { return LuaDLL.toluaL_exception(p, e); }
                finally { ToLua.current = prev; }
            };
            keep.Add(t);
            L.PushCFunction(t);
        }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            cls = t;
            baseCls = baseType;
            clsName = name ?? t.FullName;
            L.NewTable();
            L.NewTable();
            L.SetField(-2, ".get");
            L.NewTable();
            L.SetField(-2, ".set");
        }

        public void BeginEnum(Type t) => BeginClass(t, null);

        public void RegFunction(string name, LuaCSFunction f)
        {
            PushFunction(f, clsName + "." + name);
            L.SetField(-2, name);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            L.GetField(-1, ".get");
            PushFunction(get, clsName + "." + name);
            L.SetField(-2, name);
            L.GetField(-2, ".set");
            if (set == null) L.PushBoolean(false); else PushFunction(set, clsName + "." + name);
            L.SetField(-2, name);
            L.Pop(2);
        }

        public void EndClass()
        {
            L.RawGetInteger(LuaRegistry.Index, finish);
            L.Insert(-2);
            L.PushString(clsName);
            if (baseCls == null) L.PushNil(); else L.GetMetaTable(baseCls.FullName);
            Call(L, 3, 1);
            L.SetField((int)LuaRegistry.Index, cls.FullName);
        }

        public void EndEnum() => EndClass();

        public object[] DoString(string chunk, string chunkName = "LuaState.DoString") => DoBuffer(Encoding.UTF8.GetBytes(chunk), "=" + chunkName);

        /// <summary>Runs a script found by LuaFileUtils.Instance.ReadFile; returns its results.</summary>
        public object[] DoFile(string fileName)
        {
            byte[] b = LuaFileUtils.Instance.ReadFile(fileName);
            if (b == null) throw new LuaException("cannot open " + fileName);
            return DoBuffer(b, "@" + fileName);
        }

        object[] DoBuffer(byte[] b, string name)
        {
            if (L.LoadBuffer(b, name) != LuaStatus.OK)
            {
                string m = L.ToString(-1, false);
                L.Pop(1);
                throw new LuaException(m);
            }
            return Results(L, 0);
        }

        /// <summary>The global function of that name, or null; the same object while the global holds the same function.</summary>
        public LuaFunction GetFunction(string name)
        {
            LuaFunction f = null;
            // A global that is missing or not a function gives null here with no log, unlike
            // tolua, whose GetFunction logs an error for a missing function by default.
            if (L.GetGlobal(name) == LuaType.Function && (!funcs.TryGetValue(name, out f) || !f.IsTop(L)))
                funcs[name] = f = new LuaFunction(L, -1);
            L.Pop(1);
            return f;
        }

        public LuaTable NewTable()
        {
            L.NewTable();
            var t = new LuaTable(L, -1);
            L.Pop(1);
            return t;
        }

        public void Dispose() => L.Close();

        // Calls the function below the nargs arguments on top, with a traceback; leaves nres results.
        internal static void Call(Lua l, int nargs, int nres)
        {
            int fn = l.GetTop() - nargs;
            l.GetGlobal("debug");
            l.GetField(-1, "traceback");
            l.Remove(-2);
            l.Insert(fn);
            LuaStatus st = l.PCall(nargs, nres, fn);
            l.Remove(fn);
            if (st == LuaStatus.OK) return;
            string m = l.ToString(-1, false);
            l.Pop(1);
            throw new LuaException(m);
        }

        internal static object[] Results(Lua l, int nargs)
        {
            int top = l.GetTop() - nargs - 1;
            Call(l, nargs, -1);
            var r = new object[l.GetTop() - top];
            for (int i = 0; i < r.Length; i++) r[i] = ToLua.ToVarObject(l.Handle, top + 1 + i);
            l.SetTop(top);
            return r;
        }
    }
}
