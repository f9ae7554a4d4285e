/*
 * Exposes the TMPro.FontStyles enum to Lua through the LuaInterface binding layer. Register builds
 * an enum table whose named entries are backed by getter callbacks, adds an IntToEnum function,
 * and installs typed check and push delegates so generic marshalling code can handle FontStyles
 * values. Each callback pushes exactly one value onto the Lua stack and returns that count.
 */
using System;
using LuaInterface;

public class TMPro_FontStylesWrap
{
    /// <summary>
    /// Every registration must sit between BeginEnum and EndEnum so it lands in the FontStyles
    /// table, and each RegVar passes null in place of a setter.
    /// </summary>
    public static void Register(LuaState L)
    {
        L.BeginEnum(typeof(TMPro.FontStyles));
        L.RegVar("Normal", new LuaCSFunction(get_Normal), null);
        L.RegVar("Bold", new LuaCSFunction(get_Bold), null);
        L.RegVar("Italic", new LuaCSFunction(get_Italic), null);
        L.RegVar("Underline", new LuaCSFunction(get_Underline), null);
        L.RegVar("LowerCase", new LuaCSFunction(get_LowerCase), null);
        L.RegVar("UpperCase", new LuaCSFunction(get_UpperCase), null);
        L.RegVar("SmallCaps", new LuaCSFunction(get_SmallCaps), null);
        L.RegVar("Strikethrough", new LuaCSFunction(get_Strikethrough), null);
        L.RegVar("Superscript", new LuaCSFunction(get_Superscript), null);
        L.RegVar("Subscript", new LuaCSFunction(get_Subscript), null);
        L.RegVar("Highlight", new LuaCSFunction(get_Highlight), null);
        L.RegFunction("IntToEnum", new LuaCSFunction(IntToEnum));
        L.EndEnum();
        // From here on, generic code that consults TypeTraits<FontStyles>.Check or
        // StackTraits<FontStyles>.Push is routed to CheckType and Push below.
        TypeTraits<TMPro.FontStyles>.Check = new Func<IntPtr, int, bool>(CheckType);
        StackTraits<TMPro.FontStyles>.Push = new Action<IntPtr, TMPro.FontStyles>(Push);
    }

    static void Push(IntPtr L, TMPro.FontStyles arg)
    {
        ToLua.Push(L, arg);
    }

    static bool CheckType(IntPtr L, int pos)
    {
        return TypeChecker.CheckEnumType(typeof(TMPro.FontStyles), L, pos);
    }

    /// <summary>
    /// The attribute lets ahead-of-time compiled runtimes expose this static method as a native
    /// callback for Lua to call.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_Normal(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.Normal);
        // The return value tells Lua how many results were pushed, here the single enum value.
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_Bold(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.Bold);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_Italic(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.Italic);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_Underline(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.Underline);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_LowerCase(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.LowerCase);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_UpperCase(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.UpperCase);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_SmallCaps(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.SmallCaps);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_Strikethrough(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.Strikethrough);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_Superscript(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.Superscript);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_Subscript(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.Subscript);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_Highlight(IntPtr L)
    {
        ToLua.Push(L, TMPro.FontStyles.Highlight);
        return 1;
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int IntToEnum(IntPtr L)
    {
        // Argument 1 is read as a Lua number and truncated toward zero by the int cast, so 3.9
        // becomes 3.
        int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
        // The cast performs no range check, so an integer that matches no named member still
        // produces a FontStyles value.
        TMPro.FontStyles o = (TMPro.FontStyles)arg0;
        ToLua.Push(L, o);
        return 1;
    }
}
