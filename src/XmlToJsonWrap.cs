/*
 * Registers XmlToJson's two static conversion methods with Lua through ToLua, together with
 * equality and string conversion; each callback checks its argument count, forwards to the C#
 * method and pushes one result.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LuaInterface;

public class XmlToJsonWrap
{
    public static void Register(LuaState L)
    {
        // Declared with MonoBehaviour as base, matching XmlToJson's C# base class.
        L.BeginClass(typeof(XmlToJson), typeof(UnityEngine.MonoBehaviour), null);
        L.RegFunction("XmlToJsonStr", XmlToJsonStr);
        L.RegFunction("GetXmlDict", GetXmlDict);
        L.RegFunction("__eq", op_Equality);
        L.RegFunction("__tostring", ToLua.op_ToString);
        L.EndClass();
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int XmlToJsonStr(IntPtr L)
    {
        try
        {
            // Static method, so argument 1 is the file path itself rather than an instance.
            ToLua.CheckArgsCount(L, 1);
            string uri = ToLua.CheckString(L, 1);
            string result = XmlToJson.XmlToJsonStr(uri);
            LuaDLL.lua_pushstring(L, result);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
    static int GetXmlDict(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 1);
            // Expects an XmlNode object, whose children the conversion removes.
            XmlNode root = (XmlNode)ToLua.CheckObject<XmlNode>(L, 1);
            Dictionary<string, object> result = XmlToJson.GetXmlDict(root);
            ToLua.PushSealed(L, result);
            return 1;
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
            // Casting to UnityEngine.Object applies Unity's overloaded ==, so a destroyed object
            // compares equal to null.
            bool result = first == second;
            LuaDLL.lua_pushboolean(L, result);
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
}
