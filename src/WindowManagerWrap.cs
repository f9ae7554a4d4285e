/*
 * Exposes WindowManager to Lua through the ToLua binding. Register declares the class, its
 * methods, equality, string conversion and a read-only Instance property. Each static callback
 * reads its arguments from the Lua stack, with the WindowManager itself at index 1 for method
 * calls. It forwards them to the C# method, pushes any result, and returns how many values it
 * pushed. C# exceptions are caught and turned into Lua errors instead of crossing into native
 * code.
 */
using System;
using LuaInterface;

public class WindowManagerWrap
{
    /// <summary>
    /// Binds each Lua name to the callback of the same name; Instance gets a getter and no setter,
    /// so Lua can read it but not assign it.
    /// </summary>
    public static void Register(LuaState L)
    {
        // Declaring MonoBehaviour as the base lets Lua reach the inherited members through this
        // class.
        L.BeginClass(typeof(WindowManager), typeof(UnityEngine.MonoBehaviour), null);
        L.RegFunction("ShowWindow", ShowWindow);
        L.RegFunction("CloseWindow", CloseWindow);
        L.RegFunction("DestroyWindow", DestroyWindow);
        L.RegFunction("CurWinIsLoad", CurWinIsLoad);
        L.RegFunction("CurWindowIsOpen", CurWindowIsOpen);
        L.RegFunction("GetWindowOBj", GetWindowOBj);
        L.RegFunction("CloseAllWindow", CloseAllWindow);
        L.RegFunction("GetCurOpenUI", GetCurOpenUI);
        L.RegFunction("ShowDialog", ShowDialog);
        L.RegFunction("ShowWaringDialog", ShowWaringDialog);
        L.RegFunction("ShowTips", ShowTips);
        L.RegFunction("__eq", op_Equality);
        L.RegFunction("__tostring", ToLua.op_ToString);
        L.RegVar("Instance", get_Instance, null);
        L.EndClass();
    }

    /// <summary>
    /// Marks the static method as a native callback target, which AOT-compiled builds need so Lua
    /// can call it through a function pointer.
    /// </summary>
    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int ShowWindow(IntPtr L)
    {
        try
        {
            int count = LuaDLL.lua_gettop(L);
            // Accepts self and name plus up to six optional arguments; any count outside 2 to 8
            // raises a Lua error.
            if (count < 2 || count > 8)
            {
                return LuaDLL.luaL_throw(L, "invalid arguments to method: WindowManager.ShowWindow");
            }

            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            string name = ToLua.CheckString(L, 2);
            // Unlike the C# signature, layer is optional here and defaults to 0. Example:
            // Instance:ShowWindow("X", 2) gives count 3, so layer 2, args null, isNew and iscache
            // false, and the open event still sent.
            int layer = count >= 3 ? (int)LuaDLL.luaL_checknumber(L, 3) : 0;
            object args = count >= 4 ? ToLua.ToVarObject(L, 4) : null;
            // The && short-circuits, so argument 5 is only type-checked when it was passed; the
            // same holds for argument 6.
            bool isNew = count >= 5 && LuaDLL.luaL_checkboolean(L, 5);
            bool iscache = count >= 6 && LuaDLL.luaL_checkboolean(L, 6);
            Action cbShowInEndFun = count >= 7 ? (Action)ToLua.CheckDelegate<Action>(L, 7) : null;
            // Defaults to true when argument 8 is omitted, matching the C# default.
            bool isSendOpenEvent = count >= 8 ? LuaDLL.luaL_checkboolean(L, 8) : true;
            obj.ShowWindow(name, layer, args, isNew, iscache, cbShowInEndFun, isSendOpenEvent);
            // Returns 0 because ShowWindow produces no Lua result.
            return 0;
        }
        catch (Exception e)
        {
            // Turns the caught C# exception into a Lua error instead of letting it escape into the
            // native Lua call.
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int CloseWindow(IntPtr L)
    {
        try
        {
            // Exactly two values: the WindowManager and the window name.
            ToLua.CheckArgsCount(L, 2);
            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            string winName = ToLua.CheckString(L, 2);
            obj.CloseWindow(winName);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int DestroyWindow(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            // Argument 2 must be a UIBase object; any other type raises a Lua error.
            UIBase uiBase = (UIBase)ToLua.CheckObject<UIBase>(L, 2);
            obj.DestroyWindow(uiBase);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int CurWinIsLoad(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            string name = ToLua.CheckString(L, 2);
            bool result = obj.CurWinIsLoad(name);
            // Pushes one boolean and returns 1, so Lua receives it as the call's result.
            LuaDLL.lua_pushboolean(L, result);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int CurWindowIsOpen(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            string name = ToLua.CheckString(L, 2);
            bool result = obj.CurWindowIsOpen(name);
            LuaDLL.lua_pushboolean(L, result);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int GetWindowOBj(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            string name = ToLua.CheckString(L, 2);
            // The lookup result is pushed as the single return value.
            UIBase result = obj.GetWindowOBj(name);
            ToLua.Push(L, result);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int CloseAllWindow(IntPtr L)
    {
        try
        {
            // Only self is expected, so the count must be 1.
            ToLua.CheckArgsCount(L, 1);
            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            obj.CloseAllWindow();
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int GetCurOpenUI(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 1);
            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            bool result = obj.GetCurOpenUI();
            LuaDLL.lua_pushboolean(L, result);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int ShowDialog(IntPtr L)
    {
        try
        {
            int count = LuaDLL.lua_gettop(L);
            // Self and tips are required; up to five optional arguments bring the count to at most
            // 7.
            if (count < 2 || count > 7)
            {
                return LuaDLL.luaL_throw(L, "invalid arguments to method: WindowManager.ShowDialog");
            }

            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            string tips = ToLua.CheckString(L, 2);
            Action right = count >= 3 ? (Action)ToLua.CheckDelegate<Action>(L, 3) : null;
            Action left = count >= 4 ? (Action)ToLua.CheckDelegate<Action>(L, 4) : null;
            // Button labels are read as strings only when their position was passed; otherwise
            // they stay null.
            string rightBtn = count >= 5 ? ToLua.CheckString(L, 5) : null;
            string leftBtn = count >= 6 ? ToLua.CheckString(L, 6) : null;
            bool isTime = count >= 7 && LuaDLL.luaL_checkboolean(L, 7);
            obj.ShowDialog(tips, right, left, rightBtn, leftBtn, isTime);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int ShowWaringDialog(IntPtr L)
    {
        try
        {
            // Same argument layout and limits as ShowDialog.
            int count = LuaDLL.lua_gettop(L);
            if (count < 2 || count > 7)
            {
                return LuaDLL.luaL_throw(L, "invalid arguments to method: WindowManager.ShowWaringDialog");
            }

            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            string tips = ToLua.CheckString(L, 2);
            Action right = count >= 3 ? (Action)ToLua.CheckDelegate<Action>(L, 3) : null;
            Action left = count >= 4 ? (Action)ToLua.CheckDelegate<Action>(L, 4) : null;
            string rightBtn = count >= 5 ? ToLua.CheckString(L, 5) : null;
            string leftBtn = count >= 6 ? ToLua.CheckString(L, 6) : null;
            bool isTime = count >= 7 && LuaDLL.luaL_checkboolean(L, 7);
            obj.ShowWaringDialog(tips, right, left, rightBtn, leftBtn, isTime);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int ShowTips(IntPtr L)
    {
        try
        {
            int count = LuaDLL.lua_gettop(L);
            // Self, text and an optional time: 2 or 3 values.
            if (count < 2 || count > 3)
            {
                return LuaDLL.luaL_throw(L, "invalid arguments to method: WindowManager.ShowTips");
            }

            WindowManager obj = (WindowManager)ToLua.CheckObject<WindowManager>(L, 1);
            string text = ToLua.CheckString(L, 2);
            // An omitted time falls back to 1.5 seconds, the C# default.
            float time = count >= 3 ? (float)LuaDLL.luaL_checknumber(L, 3) : 1.5f;
            obj.ShowTips(text, time);
            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int op_Equality(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            UnityEngine.Object first = (UnityEngine.Object)ToLua.ToObject(L, 1);
            UnityEngine.Object second = (UnityEngine.Object)ToLua.ToObject(L, 2);
            // Both sides are cast to UnityEngine.Object, so Unity's overloaded == applies and a
            // destroyed object compares equal to null.
            bool result = first == second;
            LuaDLL.lua_pushboolean(L, result);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int get_Instance(IntPtr L)
    {
        try
        {
            // Takes no arguments and pushes the singleton; this backs the read-only Instance
            // property.
            ToLua.Push(L, WindowManager.Instance);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
}
