// Stand-in for tolua's LuaTable, LuaDictTable, LuaFunction and LuaByteBuffer (LuaInterface), written from
// this project's callers, over KeraLua's Lua 5.4.
using System;
using System.Collections;
using System.Collections.Generic;
using KeraLua;

namespace LuaInterface
{
    /// <summary>A Lua value kept in the registry.</summary>
    public abstract class LuaBaseRef
    {
        protected readonly Lua L;
        readonly int r;

        internal LuaBaseRef(Lua l, int pos)
        {
            L = l.MainThread;
            l.PushCopy(pos);
            r = l.Ref(LuaRegistry.Index);
        }

        internal void Push(Lua l) => l.RawGetInteger(LuaRegistry.Index, r);

        /// <summary>Whether the value on top of l's stack is this one.</summary>
        internal bool IsTop(Lua l)
        {
            Push(l);
            bool same = l.RawEqual(-1, -2);
            l.Pop(1);
            return same;
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(Lua l, int pos) : base(l, pos) { }

        /// <summary>Raw field access; values as ToLua.ToVarObject gives them.</summary>
        public object this[string key]
        {
            get
            {
                Push(L);
                L.PushString(key);
                L.RawGet(-2);
                object v = ToLua.ToVarObject(L.Handle, -1);
                L.Pop(2);
                return v;
            }
            set
            {
                Push(L);
                L.PushString(key);
                ToLua.Push(L.Handle, value);
                L.RawSet(-3);
                L.Pop(1);
            }
        }

        public string GetStringField(string name) => this[name]?.ToString();

        public LuaDictTable ToDictTable()
        {
            var d = new Dictionary<object, object>();
            Push(L);
            L.PushNil();
            while (L.Next(-2))
            {
                d[ToLua.ToVarObject(L.Handle, -2)] = ToLua.ToVarObject(L.Handle, -1);
                L.Pop(1);
            }
            L.Pop(1);
            return new LuaDictTable(d);
        }
    }

    /// <summary>A snapshot of a table's pairs.</summary>
    public class LuaDictTable
    {
        readonly Dictionary<object, object> d;
        internal LuaDictTable(Dictionary<object, object> d) { this.d = d; }
        public IDictionaryEnumerator GetEnumerator() => ((IDictionary)d).GetEnumerator();
    }

    public class LuaFunction : LuaBaseRef
    {
        internal LuaFunction(Lua l, int pos) : base(l, pos) { }

        /// <summary>Calls the function; a Lua error becomes a LuaException.</summary>
        public object[] Call(params object[] args)
        {
            Push(L);
            foreach (object a in args) ToLua.Push(L.Handle, a);
            return LuaState.Results(L, args.Length);
        }
    }

    /// <summary>Bytes that reach Lua as a string.</summary>
    public class LuaByteBuffer
    {
        public byte[] buffer;
        public LuaByteBuffer(byte[] buf) { buffer = buf; }
    }
}
