/*
 * Exposes SceneMgr to Lua through ToLua. Register declares SceneMgr with MonoBehaviour as its base
 * and binds each method and each getter/setter pair to a Lua name. Each callback reads its target
 * from stack slot 1 and any arguments from later slots, then calls the matching SceneMgr member.
 * It pushes any result and returns how many values it pushed. Every callback catches exceptions
 * and turns them into a Lua error through toluaL_exception, so no managed exception escapes into
 * the native Lua caller.
 */
using System;
using LuaInterface;

public class SceneMgrWrap
{
	/// <summary>
	/// Every RegFunction and RegVar call must sit between BeginClass and EndClass, which open and
	/// close the Lua table for SceneMgr; the Lua names given here are the ones scripts must use.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(SceneMgr), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("Awake", new LuaCSFunction(SceneMgrWrap.Awake));
		L.RegFunction("LoadScene", new LuaCSFunction(SceneMgrWrap.LoadScene));
		L.RegFunction("GotoScene", new LuaCSFunction(SceneMgrWrap.GotoScene));
		L.RegFunction("GetScene", new LuaCSFunction(SceneMgrWrap.GetScene));
		L.RegFunction("LoadSceneFailed", new LuaCSFunction(SceneMgrWrap.LoadSceneFailed));
		L.RegFunction("IsScene", new LuaCSFunction(SceneMgrWrap.IsScene));
		L.RegFunction("GetActiveScene", new LuaCSFunction(SceneMgrWrap.GetActiveScene));
		L.RegFunction("ClearObj", new LuaCSFunction(SceneMgrWrap.ClearObj));
		L.RegFunction("ClearAllScene", new LuaCSFunction(SceneMgrWrap.ClearAllScene));
		// Lua's == between two SceneMgr values is routed to op_Equality below, so the comparison
		// follows UnityEngine.Object's overloaded equality rather than raw userdata identity.
		L.RegFunction("__eq", new LuaCSFunction(SceneMgrWrap.op_Equality));
		L.RegFunction("__tostring", new LuaCSFunction(ToLua.op_ToString));
		// Each RegVar pairs a getter and a setter, so reading the field from Lua calls the get_
		// function and assigning to it calls the set_ function.
		L.RegVar("SceneHolder", new LuaCSFunction(SceneMgrWrap.get_SceneHolder), new LuaCSFunction(SceneMgrWrap.set_SceneHolder));
		L.RegVar("WindowsHolder", new LuaCSFunction(SceneMgrWrap.get_WindowsHolder), new LuaCSFunction(SceneMgrWrap.set_WindowsHolder));
		L.RegVar("TopWindowsHolder", new LuaCSFunction(SceneMgrWrap.get_TopWindowsHolder), new LuaCSFunction(SceneMgrWrap.set_TopWindowsHolder));
		L.RegVar("LoadSceneIndex", new LuaCSFunction(SceneMgrWrap.get_LoadSceneIndex), new LuaCSFunction(SceneMgrWrap.set_LoadSceneIndex));
		L.RegVar("Loader", new LuaCSFunction(SceneMgrWrap.get_Loader), new LuaCSFunction(SceneMgrWrap.set_Loader));
		L.RegVar("HasSceneLoading", new LuaCSFunction(SceneMgrWrap.get_HasSceneLoading), new LuaCSFunction(SceneMgrWrap.set_HasSceneLoading));
		L.RegVar("oldScenes", new LuaCSFunction(SceneMgrWrap.get_oldScenes), new LuaCSFunction(SceneMgrWrap.set_oldScenes));
		L.RegVar("currentScene", new LuaCSFunction(SceneMgrWrap.get_currentScene), new LuaCSFunction(SceneMgrWrap.set_currentScene));
		// The setter is null, so Lua can read Instance but has no way to assign it.
		L.RegVar("Instance", new LuaCSFunction(SceneMgrWrap.get_Instance), null);
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the static method as callable from native code, which ahead-of-time
	/// compiled platforms need before it can be handed to Lua as a C function.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Awake(IntPtr L)
	{
		int result;
		try
		{
			// Exactly one stack value is allowed, the SceneMgr itself, as passed by a colon call
			// such as mgr:Awake(); any other count raises a Lua error before the method runs.
			ToLua.CheckArgsCount(L, 1);
			SceneMgr sceneMgr = (SceneMgr)ToLua.CheckObject<SceneMgr>(L, 1);
			sceneMgr.Awake();
			// Zero tells Lua the call returned no values.
			result = 0;
		}
		catch (Exception e)
		{
			// The exception becomes a Lua error, and the value toluaL_exception returns is what
			// the callback hands back to Lua.
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadScene(IntPtr L)
	{
		int result;
		try
		{
			// Slot 1 is the SceneMgr and slot 2 the scene name; CheckString raises a Lua error if
			// slot 2 is not a string.
			ToLua.CheckArgsCount(L, 2);
			SceneMgr sceneMgr = (SceneMgr)ToLua.CheckObject<SceneMgr>(L, 1);
			string sceneName = ToLua.CheckString(L, 2);
			sceneMgr.LoadScene(sceneName);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GotoScene(IntPtr L)
	{
		int result;
		try
		{
			// The stack size picks the overload. mgr:GotoScene("A") leaves 2 values and passes a
			// null param, while mgr:GotoScene("A", t) leaves 3 values and passes t converted to an
			// object. Any other count falls through to the error branch.
			int count = LuaDLL.lua_gettop(L);
			if (count == 2)
			{
				SceneMgr sceneMgr = (SceneMgr)ToLua.CheckObject<SceneMgr>(L, 1);
				string sceneName = ToLua.CheckString(L, 2);
				sceneMgr.GotoScene(sceneName, null);
				result = 0;
			}
			else if (count == 3)
			{
				SceneMgr sceneMgr = (SceneMgr)ToLua.CheckObject<SceneMgr>(L, 1);
				string sceneName = ToLua.CheckString(L, 2);
				// ToVarObject accepts any Lua value, so param is not type-checked here; whatever
				// GotoScene does with it decides what is valid.
				object param = ToLua.ToVarObject(L, 3);
				sceneMgr.GotoScene(sceneName, param);
				result = 0;
			}
			else
			{
				// Raises a Lua error naming the method, because no overload matches the argument
				// count.
				result = LuaDLL.luaL_throw(L, "invalid arguments to method: SceneMgr.GotoScene");
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetScene(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			SceneMgr sceneMgr = (SceneMgr)ToLua.CheckObject<SceneMgr>(L, 1);
			string name = ToLua.CheckString(L, 2);
			// GetScene's result is pushed as-is, so Lua receives whatever this returns for the
			// given name.
			SceneBase scene = sceneMgr.GetScene(name);
			ToLua.PushObject(L, scene);
			// One value, the scene, is left on the stack for Lua.
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int LoadSceneFailed(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			SceneMgr sceneMgr = (SceneMgr)ToLua.CheckObject<SceneMgr>(L, 1);
			string sceneName = ToLua.CheckString(L, 2);
			// Only forwards the name; this wrapper changes no state itself.
			sceneMgr.LoadSceneFailed(sceneName);
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int IsScene(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			SceneMgr sceneMgr = (SceneMgr)ToLua.CheckObject<SceneMgr>(L, 1);
			string name = ToLua.CheckString(L, 2);
			bool b = sceneMgr.IsScene(name);
			// The C# bool becomes a Lua boolean, so callers test it directly, without comparing to
			// a number.
			LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetActiveScene(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			SceneMgr sceneMgr = (SceneMgr)ToLua.CheckObject<SceneMgr>(L, 1);
			SceneBase activeScene = sceneMgr.GetActiveScene();
			// Pushes the SceneBase returned for the active scene as a single return value.
			ToLua.PushObject(L, activeScene);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearObj(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			SceneMgr sceneMgr = (SceneMgr)ToLua.CheckObject<SceneMgr>(L, 1);
			sceneMgr.ClearObj();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int ClearAllScene(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			SceneMgr sceneMgr = (SceneMgr)ToLua.CheckObject<SceneMgr>(L, 1);
			sceneMgr.ClearAllScene();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int op_Equality(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			// ToObject does no type check, so a value that is not a UnityEngine.Object fails at
			// the cast and lands in the catch block.
			UnityEngine.Object x = (UnityEngine.Object)ToLua.ToObject(L, 1);
			UnityEngine.Object y = (UnityEngine.Object)ToLua.ToObject(L, 2);
			// UnityEngine.Object's overloaded == decides the result, and it treats a destroyed
			// object as equal to null.
			bool b = x == y;
			LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_SceneHolder(IntPtr L)
	{
		// obj is declared before the try block, so the catch can pass whatever was read from slot
		// 1 to toluaL_exception together with the nil-target message.
		object obj = null;
		int result;
		try
		{
			// Getters do not check the argument count; slot 1 holds the object being indexed.
			obj = ToLua.ToObject(L, 1);
			// When slot 1 is nil, obj is null and reading the property throws; when slot 1 is
			// another type, the cast throws. The catch handles both cases.
			UnityEngine.Transform sceneHolder = ((SceneMgr)obj).SceneHolder;
			ToLua.Push(L, sceneHolder);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index SceneHolder on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_WindowsHolder(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UnityEngine.Transform windowsHolder = ((SceneMgr)obj).WindowsHolder;
			ToLua.Push(L, windowsHolder);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index WindowsHolder on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_TopWindowsHolder(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			UnityEngine.Transform topWindowsHolder = ((SceneMgr)obj).TopWindowsHolder;
			ToLua.Push(L, topWindowsHolder);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index TopWindowsHolder on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_LoadSceneIndex(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			// The int is pushed as a Lua integer, so Lua sees a whole number.
			int loadSceneIndex = ((SceneMgr)obj).LoadSceneIndex;
			LuaDLL.lua_pushinteger(L, loadSceneIndex);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index LoadSceneIndex on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_Loader(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			SceneAsyncLoader loader = ((SceneMgr)obj).Loader;
			ToLua.Push(L, loader);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index Loader on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_HasSceneLoading(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			// Pushed as a Lua boolean, so Lua tests it as true or false.
			bool hasSceneLoading = ((SceneMgr)obj).HasSceneLoading;
			LuaDLL.lua_pushboolean(L, hasSceneLoading);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index HasSceneLoading on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_oldScenes(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			System.Collections.Generic.Queue<SceneBase> oldScenes = ((SceneMgr)obj).oldScenes;
			// The queue itself is pushed as a ToLua object, so Lua works with it through its bound
			// members, not as a Lua table.
			ToLua.PushObject(L, oldScenes);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index oldScenes on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_currentScene(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			SceneBase currentScene = ((SceneMgr)obj).currentScene;
			ToLua.PushObject(L, currentScene);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index currentScene on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_Instance(IntPtr L)
	{
		int result;
		try
		{
			// Instance is static, so no stack slot is read; the getter works even when called
			// without a SceneMgr value.
			ToLua.Push(L, SceneMgr.Instance);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_SceneHolder(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			SceneMgr sceneMgr = (SceneMgr)obj;
			// Slot 2 must hold a Transform, or CheckObject raises a Lua error before the property
			// is touched.
			UnityEngine.Transform sceneHolder = (UnityEngine.Transform)ToLua.CheckObject<UnityEngine.Transform>(L, 2);
			sceneMgr.SceneHolder = sceneHolder;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index SceneHolder on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_WindowsHolder(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			SceneMgr sceneMgr = (SceneMgr)obj;
			UnityEngine.Transform windowsHolder = (UnityEngine.Transform)ToLua.CheckObject<UnityEngine.Transform>(L, 2);
			sceneMgr.WindowsHolder = windowsHolder;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index WindowsHolder on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_TopWindowsHolder(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			SceneMgr sceneMgr = (SceneMgr)obj;
			UnityEngine.Transform topWindowsHolder = (UnityEngine.Transform)ToLua.CheckObject<UnityEngine.Transform>(L, 2);
			sceneMgr.TopWindowsHolder = topWindowsHolder;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index TopWindowsHolder on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_LoadSceneIndex(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			SceneMgr sceneMgr = (SceneMgr)obj;
			// luaL_checknumber returns a double, and the cast truncates toward zero, so 3.7 stores
			// 3 and -2.5 stores -2.
			int loadSceneIndex = (int)LuaDLL.luaL_checknumber(L, 2);
			sceneMgr.LoadSceneIndex = loadSceneIndex;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index LoadSceneIndex on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_Loader(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			SceneMgr sceneMgr = (SceneMgr)obj;
			// Slot 2 must be a SceneAsyncLoader; the assignment replaces the reference without any
			// other step here.
			SceneAsyncLoader loader = (SceneAsyncLoader)ToLua.CheckObject<SceneAsyncLoader>(L, 2);
			sceneMgr.Loader = loader;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index Loader on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_HasSceneLoading(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			SceneMgr sceneMgr = (SceneMgr)obj;
			// luaL_checkboolean raises a Lua error unless slot 2 holds a boolean.
			bool hasSceneLoading = LuaDLL.luaL_checkboolean(L, 2);
			sceneMgr.HasSceneLoading = hasSceneLoading;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index HasSceneLoading on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_oldScenes(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			SceneMgr sceneMgr = (SceneMgr)obj;
			// Slot 2 must already hold a Queue<SceneBase> object, so a plain Lua table cannot be
			// assigned here.
			System.Collections.Generic.Queue<SceneBase> oldScenes = (System.Collections.Generic.Queue<SceneBase>)ToLua.CheckObject<System.Collections.Generic.Queue<SceneBase>>(L, 2);
			sceneMgr.oldScenes = oldScenes;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index oldScenes on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_currentScene(IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = ToLua.ToObject(L, 1);
			SceneMgr sceneMgr = (SceneMgr)obj;
			SceneBase currentScene = (SceneBase)ToLua.CheckObject<SceneBase>(L, 2);
			// Only the field is replaced; this setter does not call any SceneMgr method.
			sceneMgr.currentScene = currentScene;
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, obj, "attempt to index currentScene on a nil value");
		}
		return result;
	}
}
