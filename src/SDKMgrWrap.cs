/*
 * Exposes the SDKMgr MonoBehaviour to Lua scripts through the ToLua binding layer. Register has to
 * run against a LuaState before any script can reach SDKMgr; it maps each Lua-visible name to one
 * of the static callbacks below. Each callback reads its arguments from the Lua stack, forwards
 * them to SDKMgr, pushes any result, and returns how many values it pushed. Instance members
 * expect the SDKMgr object in stack slot 1, while the static members read no object. Every
 * callback catches exceptions and hands them to toluaL_exception, so a failure reaches the script
 * as a Lua error rather than an unwound managed exception.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;

/// <summary>
/// Keeps no state of its own; every member is static and works only on the Lua stack handed in as L
/// and on SDKMgr.
/// </summary>
public class SDKMgrWrap
{
	/// <summary>
	/// Registers the class table; BeginClass must come first and EndClass last, with every
	/// RegFunction and RegVar between them. The string keys are the names scripts use, so renaming
	/// a key breaks existing Lua callers even when the C# method keeps its name.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		// The second type is given as the base, so the Lua class for SDKMgr is set up as derived
		// from MonoBehaviour's class.
		L.BeginClass(typeof(SDKMgr), typeof(MonoBehaviour));
		L.RegFunction("InitSdkMgr", InitSdkMgr);
		L.RegFunction("InitSdkChannel", InitSdkChannel);
		L.RegFunction("InitBugly", InitBugly);
		L.RegFunction("onWXLogin", onWXLogin);
		L.RegFunction("onWXShare", onWXShare);
		L.RegFunction("WeChatpayback", WeChatpayback);
		L.RegFunction("wxPoyBack", wxPoyBack);
		L.RegFunction("AlipoyResultMemo", AlipoyResultMemo);
		L.RegFunction("AlipoyResultIOS", AlipoyResultIOS);
		L.RegFunction("SendWechatPoy", SendWechatPoy);
		L.RegFunction("SendAliPoy", SendAliPoy);
		L.RegFunction("SdkPay", SdkPay);
		L.RegFunction("SdkLogin", SdkLogin);
		L.RegFunction("UserLogout", UserLogout);
		L.RegFunction("OnSdkQuit", OnSdkQuit);
		L.RegFunction("OnUploadGameInfo", OnUploadGameInfo);
		L.RegFunction("InitSdkInfo", InitSdkInfo);
		L.RegFunction("OnSdkLoginCallBack", OnSdkLoginCallBack);
		L.RegFunction("OnSdkPayCallBack", OnSdkPayCallBack);
		L.RegFunction("OnAccountLogOut", OnAccountLogOut);
		L.RegFunction("AndroidLog", AndroidLog);
		L.RegFunction("InstallApk", InstallApk);
		L.RegFunction("CopyIDText", CopyIDText);
		L.RegFunction("JumpToWeChatOA", JumpToWeChatOA);
		L.RegFunction("GetTimeStamp", GetTimeStamp);
		L.RegFunction("GetDeviceName", GetDeviceName);
		L.RegFunction("GetTerminal", GetTerminal);
		L.RegFunction("GetImei", GetImei);
		L.RegFunction("GetOaid", GetOaid);
		L.RegFunction("GetRegisterId", GetRegisterId);
		L.RegFunction("GetFreeDiskSpace", GetFreeDiskSpace);
		L.RegFunction("isPhoneCharging", isPhoneCharging);
		L.RegFunction("OpenStorePermission", OpenStorePermission);
		L.RegFunction("CheackStorePermission", CheackStorePermission);
		L.RegFunction("isStorePermission", isStorePermission);
		L.RegFunction("OpenPhoto", OpenPhoto);
		L.RegFunction("OnOpenPhoto", OnOpenPhoto);
		// __eq lets Lua's == operator compare two wrapped objects with Unity's Object equality,
		// and __tostring reuses ToLua's shared formatter.
		L.RegFunction("__eq", op_Equality);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Each RegVar pairs a getter and a setter for a field or property reached by plain
		// indexing in Lua, for example obj._mActivity or SDKMgr.SdkName.
		L.RegVar("_mActivity", get__mActivity, set__mActivity);
		L.RegVar("SdkName", get_SdkName, set_SdkName);
		L.RegVar("IsSdkQuit", get_IsSdkQuit, set_IsSdkQuit);
		L.RegVar("IsSdkUseWxLogin", get_IsSdkUseWxLogin, set_IsSdkUseWxLogin);
		// Instance and isPlatformSDK get a null setter, so this binding gives Lua no way to assign
		// them.
		L.RegVar("Instance", get_Instance, null);
		L.RegVar("isPlatformSDK", get_isPlatformSDK, null);
		L.EndClass();
	}

	/// <summary>
	/// The attribute lets native Lua code call this static method through a LuaCSFunction delegate
	/// on ahead-of-time platforms; the same pattern is repeated on every callback below.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int InitSdkMgr(IntPtr L)
	{
		try
		{
			// A count of 1 means the object is the only argument, so Lua must use colon syntax,
			// for example SDKMgr.Instance:InitSdkMgr(). A call with dot syntax and no object fails
			// this check.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// CheckObject raises a Lua error if slot 1 does not hold an SDKMgr, so the cast that
			// follows only sees an SDKMgr.
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			obj.InitSdkMgr();
			// Returning 0 tells Lua that no result values were pushed.
			return 0;
		}
		catch(Exception e)
		{
			// toluaL_exception turns the managed exception into a Lua error and supplies the
			// return value the Lua runtime expects.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes the object plus one string. For obj:InitSdkChannel("a"), slot 1 holds obj and slot 2
	/// holds "a", which gives a count of 2.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int InitSdkChannel(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.InitSdkChannel(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes only the object and forwards to InitBugly with no arguments.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int InitBugly(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			obj.InitBugly();
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Slot 2 must be a string accepted by CheckString; it is passed unchanged to onWXLogin.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int onWXLogin(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.onWXLogin(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int onWXShare(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.onWXShare(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Follows the same object-plus-string pattern as the wrappers above; only the target method
	/// changes.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int WeChatpayback(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.WeChatpayback(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int wxPoyBack(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.wxPoyBack(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The string in slot 2 goes straight to AlipoyResultMemo; this layer neither parses nor checks
	/// its contents.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int AlipoyResultMemo(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.AlipoyResultMemo(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int AlipoyResultIOS(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.AlipoyResultIOS(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SendWechatPoy(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.SendWechatPoy(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SendAliPoy(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.SendAliPoy(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Only the single string reaches SdkPay, so callers that need more fields must pack them into
	/// that string.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SdkPay(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.SdkPay(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SdkLogin(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.SdkLogin(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes only the object; arguments beyond the object make the count check fail rather than
	/// being ignored.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int UserLogout(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			obj.UserLogout();
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int OnSdkQuit(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			obj.OnSdkQuit();
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The string argument is forwarded unchanged to OnUploadGameInfo.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int OnUploadGameInfo(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.OnUploadGameInfo(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int InitSdkInfo(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.InitSdkInfo(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// These callback-named methods are ordinary Lua-callable entries here; the binding does not
	/// restrict who invokes them.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int OnSdkLoginCallBack(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.OnSdkLoginCallBack(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int OnSdkPayCallBack(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.OnSdkPayCallBack(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int OnAccountLogOut(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			obj.OnAccountLogOut();
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The string in slot 2 is handed to AndroidLog exactly as the script passed it.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int AndroidLog(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.AndroidLog(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The string argument goes straight to InstallApk; any checks on it happen inside SDKMgr, not
	/// here.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int InstallApk(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.InstallApk(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int CopyIDText(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.CopyIDText(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes only the object and returns nothing to Lua.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int JumpToWeChatOA(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			obj.JumpToWeChatOA();
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// GetTimeStamp is static on SDKMgr, so the count is 0 and Lua must call it with dot syntax.
	/// Colon syntax would push an object, making the count 1, and the call would fail.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetTimeStamp(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			System.String o = SDKMgr.GetTimeStamp();
			// The string is pushed as the single return value, which is why the method returns 1.
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Returns the string from GetDeviceName as one Lua value.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetDeviceName(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			System.String o = obj.GetDeviceName();
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// GetTerminal yields an Int32, so it is pushed with lua_pushinteger rather than as a string.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetTerminal(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			System.Int32 o = obj.GetTerminal();
			LuaInterface.LuaDLL.lua_pushinteger(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Pushes the string returned by GetImei as one Lua value.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetImei(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			System.String o = obj.GetImei();
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Pushes the string returned by GetOaid as one Lua value.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetOaid(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			System.String o = obj.GetOaid();
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Pushes the string returned by GetRegisterId as one Lua value.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetRegisterId(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			System.String o = obj.GetRegisterId();
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The free-space value is a 64-bit integer.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetFreeDiskSpace(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			System.Int64 o = obj.GetFreeDiskSpace();
			// tolua_pushint64 keeps all 64 bits, whereas a Lua double loses exact integer
			// precision above 2^53.
			LuaInterface.LuaDLL.tolua_pushint64(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The bool becomes a Lua boolean, so scripts can test it directly in an if.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int isPhoneCharging(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			System.Boolean o = obj.isPhoneCharging();
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes only the object and pushes nothing back.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int OpenStorePermission(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			obj.OpenStorePermission();
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes the object plus one string.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int CheackStorePermission(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.CheackStorePermission(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Returns the bool from isStorePermission as a Lua boolean.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int isStorePermission(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			System.Boolean o = obj.isStorePermission();
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes only the object and forwards to OpenPhoto.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int OpenPhoto(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			obj.OpenPhoto();
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Takes the object plus one string and forwards it to OnOpenPhoto.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int OnOpenPhoto(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			SDKMgr obj = (SDKMgr)LuaInterface.ToLua.CheckObject<SDKMgr>(L, 1);
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			obj.OnOpenPhoto(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Backs Lua's == for this class. ToObject is used instead of CheckObject, so either operand
	/// may be nil.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int op_Equality(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			UnityEngine.Object arg0 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object arg1 = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// Both operands are typed as UnityEngine.Object, so Unity's overloaded == runs and a
			// destroyed object compares equal to null. A non-Unity object in either slot makes the
			// cast above throw, which becomes a Lua error.
			bool o = arg0 == arg1;
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Reads the instance field _mActivity from the object in slot 1.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get__mActivity(IntPtr L)
	{
		// o is declared before the try so the catch can pass it to toluaL_exception. When slot 1
		// is nil, o stays null and the error carries the nil-index message.
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.AndroidJavaObject ret = ((SDKMgr)o)._mActivity;
			// PushObject wraps the AndroidJavaObject so the script can hold it and pass it back
			// later, for example to the setter below.
			LuaInterface.ToLua.PushObject(L, ret);
			return 1;
		}
		catch (Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index _mActivity on a nil value");
		}
	}

	/// <summary>
	/// SdkName is static, so the getter reads nothing from the stack and ignores any object slot.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_SdkName(IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushstring(L, SDKMgr.SdkName);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Pushes the current static IsSdkQuit flag as a Lua boolean.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_IsSdkQuit(IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushboolean(L, SDKMgr.IsSdkQuit);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Pushes the current static IsSdkUseWxLogin flag as a Lua boolean.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_IsSdkUseWxLogin(IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushboolean(L, SDKMgr.IsSdkUseWxLogin);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// ToLua.Push picks the Lua representation from the value's runtime type, so scripts receive
	/// whatever SDKMgr.Instance currently holds.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_Instance(IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.Push(L, SDKMgr.Instance);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Read-only static flag, registered without a setter.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_isPlatformSDK(IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushboolean(L, SDKMgr.isPlatformSDK);
			return 1;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Writes _mActivity on the object in slot 1, using the value in slot 2.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set__mActivity(IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			SDKMgr obj = (SDKMgr)o;
			// CheckObject<AndroidJavaObject> raises an error if slot 2 holds any other type. The
			// assignment then happens only after both the object and the value have been read.
			UnityEngine.AndroidJavaObject arg0 = (UnityEngine.AndroidJavaObject)LuaInterface.ToLua.CheckObject<UnityEngine.AndroidJavaObject>(L, 2);
			obj._mActivity = arg0;
			return 0;
		}
		catch (Exception e)
		{
			// Uses the same message as the getter, so a nil object in slot 1 reports the same way
			// on read and write.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index _mActivity on a nil value");
		}
	}

	/// <summary>
	/// Slot 2 holds the assigned value; slot 1 is not read because SdkName is static.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_SdkName(IntPtr L)
	{
		try
		{
			SDKMgr.SdkName = LuaInterface.ToLua.CheckString(L, 2);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// luaL_checkboolean raises a Lua error when slot 2 is not a boolean, leaving IsSdkQuit
	/// unchanged.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_IsSdkQuit(IntPtr L)
	{
		try
		{
			SDKMgr.IsSdkQuit = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// Sets the static IsSdkUseWxLogin from the boolean in slot 2; a non-boolean fails before the
	/// assignment.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int set_IsSdkUseWxLogin(IntPtr L)
	{
		try
		{
			SDKMgr.IsSdkUseWxLogin = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			return 0;
		}
		catch(Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
