// Stand-in for tolua's stack helpers (ToLua, LuaDLL, TypeTraits, StackTraits, TypeChecker), written from
// this project's callers, over KeraLua's Lua 5.4.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using KeraLua;

namespace LuaInterface
{
    public static class ToLua
    {
        internal static readonly IntPtr Marker = new IntPtr(0x70104A); // first result of a failed callback
        internal static string current; // "Class.Method" of the running callback, for error messages
        static readonly List<object> objs = new List<object>(); // C# objects held by Lua userdata (their index)
        static readonly Stack<int> free = new Stack<int>();

        [DllImport("lua54", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr lua_touserdata(IntPtr L, int idx);

        static Lua S(IntPtr L) => Lua.FromIntPtr(L);

        internal static LuaException ArgError(Lua l, int pos, string expected) =>
            new LuaException($"bad argument #{pos} to '{current}' ({expected} expected, got {l.TypeName(l.Type(pos))})");

        internal static int Gc(IntPtr L)
        {
            int id = Marshal.ReadInt32(lua_touserdata(L, 1));
            objs[id] = null;
            free.Push(id);
            return 0;
        }

        internal static int Equal(IntPtr L)
        {
            S(L).PushBoolean(Equals(ToObject(L, 1), ToObject(L, 2)));
            return 1;
        }

        public static int op_ToString(IntPtr L)
        {
            S(L).PushString(ToObject(L, 1)?.ToString() ?? "null");
            return 1;
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            if (S(L).GetTop() != count) throw new LuaException("invalid arguments to method: " + current);
        }

        public static string CheckString(IntPtr L, int pos)
        {
            Lua l = S(L);
            LuaType t = l.Type(pos);
            if (t == LuaType.Nil) return null;
            if (t == LuaType.String || t == LuaType.Number) return l.ToString(pos, false);
            throw ArgError(l, pos, "string");
        }

        /// <summary>The object of a userdata of type T; nil gives null.</summary>
        public static object CheckObject<T>(IntPtr L, int pos)
        {
            object o = ToObject(L, pos);
            if (o is T || o == null && S(L).IsNil(pos)) return o;
            throw ArgError(S(L), pos, typeof(T).Name);
        }

        /// <summary>A delegate of type T calling the Lua function at pos; nil gives null.</summary>
        public static object CheckDelegate<T>(IntPtr L, int pos)
        {
            Lua l = S(L);
            if (l.IsNil(pos)) return null;
            if (l.Type(pos) != LuaType.Function) throw ArgError(l, pos, "function");
            var f = new LuaFunction(l, pos);
            var ps = typeof(T).GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            var args = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
            return Expression.Lambda<T>(Expression.Call(Expression.Constant(f), typeof(LuaFunction).GetMethod("Call"), args), ps).Compile();
        }

        /// <summary>The C# object of a userdata made by Push, else null.</summary>
        public static object ToObject(IntPtr L, int pos)
        {
            Lua l = S(L);
            if (l.Type(pos) != LuaType.UserData || l.GetMetaField(pos, ".get") == LuaType.Nil) return null;
            l.Pop(1);
            return objs[Marshal.ReadInt32(l.ToUserData(pos))];
        }

        /// <summary>Any Lua value as C#: number as double, string, bool, LuaTable, LuaFunction, object.</summary>
        public static object ToVarObject(IntPtr L, int pos)
        {
            Lua l = S(L);
            pos = l.AbsIndex(pos);
            switch (l.Type(pos))
            {
                case LuaType.Number: return l.ToNumber(pos);
                case LuaType.String: return l.ToString(pos, false);
                case LuaType.Boolean: return l.ToBoolean(pos);
                case LuaType.Table: return new LuaTable(l, pos);
                case LuaType.Function: return new LuaFunction(l, pos);
                default: return ToObject(L, pos);
            }
        }

        /// <summary>Pushes any C# value: null, destroyed Unity objects as nil; strings, numbers, bools, byte
        /// buffers (as strings), tables and functions as such; other objects (enums too) as userdata whose
        /// metatable is the nearest registered class of their type.</summary>
        public static void Push(IntPtr L, object o)
        {
            Lua l = S(L);
            switch (o)
            {
                case null: l.PushNil(); break;
                case UnityEngine.Object u when u == null: l.PushNil(); break;
                case string s: l.PushString(s); break;
                case bool b: l.PushBoolean(b); break;
                case LuaByteBuffer bb: l.PushBuffer(bb.buffer); break;
                case LuaBaseRef r: r.Push(l); break;
                case float _: case double _: case decimal _: l.PushNumber(Convert.ToDouble(o)); break;
                case Enum _: PushUserData(l, o); break;
                case IConvertible _ when o.GetType().IsPrimitive: l.PushInteger(Convert.ToInt64(o)); break;
                default: PushUserData(l, o); break;
            }
        }

        public static void PushObject(IntPtr L, object o) => Push(L, o);

        public static void PushSealed<T>(IntPtr L, T o) => Push(L, o);

        static void PushUserData(Lua l, object o)
        {
            int id = free.Count > 0 ? free.Pop() : objs.Count;
            if (id == objs.Count) objs.Add(o); else objs[id] = o;
            Marshal.WriteInt32(l.NewUserData(4), id);
            Type t = o.GetType();
            for (; t != null && l.GetMetaTable(t.FullName) == LuaType.Nil; t = t.BaseType) l.Pop(1);
            if (t == null) l.GetMetaTable(".obj");
            l.SetMetaTable(-2);
        }
    }

    public static class LuaDLL
    {
        static Lua S(IntPtr L) => Lua.FromIntPtr(L);
        public static int lua_gettop(IntPtr L) => S(L).GetTop();
        public static void lua_pushboolean(IntPtr L, bool b) => S(L).PushBoolean(b);
        public static void lua_pushinteger(IntPtr L, long n) => S(L).PushInteger(n);
        public static void tolua_pushint64(IntPtr L, long n) => S(L).PushInteger(n);
        public static void lua_pushstring(IntPtr L, string s) => S(L).PushString(s);
        public static double lua_tonumber(IntPtr L, int pos) => S(L).ToNumber(pos);

        public static double luaL_checknumber(IntPtr L, int pos)
        {
            Lua l = S(L);
            if (!l.IsNumber(pos)) throw ToLua.ArgError(l, pos, "number");
            return l.ToNumber(pos);
        }

        public static bool luaL_checkboolean(IntPtr L, int pos)
        {
            Lua l = S(L);
            if (!l.IsBoolean(pos)) throw ToLua.ArgError(l, pos, "boolean");
            return l.ToBoolean(pos);
        }

        /// <summary>Makes the running callback fail with msg as a Lua error (raised by its Lua-side wrapper).</summary>
        public static int luaL_throw(IntPtr L, string msg)
        {
            Lua l = S(L);
            l.PushLightUserData(ToLua.Marker);
            l.PushString(msg);
            return 2;
        }

        /// <summary>luaL_throw with the exception's message, or msg when the indexed object o is nil.</summary>
        public static int toluaL_exception(IntPtr L, Exception e, object o = null, string msg = null) =>
            luaL_throw(L, o == null && msg != null ? msg : e is LuaException ? e.Message : e.GetType().Name + ": " + e.Message);
    }

    public static class TypeTraits<T> { public static Func<IntPtr, int, bool> Check; }

    public static class StackTraits<T> { public static Action<IntPtr, T> Push; }

    public static class TypeChecker
    {
        public static bool CheckEnumType(Type t, IntPtr L, int pos) => ToLua.ToObject(L, pos)?.GetType() == t;
    }
}
