/*
 * Bridge between the game and the Android activity and native SDKs. It takes Unity's current
 * activity and calls Java methods on it for login, payment, logout, clipboard, APK install,
 * permissions and device IDs, and it receives string callbacks that become tips or Lua events.
 * InitSdkMgr must run before any method that uses _mActivity. InitSdkInfo sets the static SdkName
 * and flags that, through isPlatformSDK, gate logout, quit and game-info upload. InitBugly
 * configures crash reporting through BuglyAgent.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class SDKMgr : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; an instance that awakes later replaces it.
	/// </summary>
	public static SDKMgr Instance { get; private set; }

	private static string UNITY_CLASS = "com.unity3d.player.UnityPlayer";
	public AndroidJavaObject _mActivity;
	private Dictionary<string, object> jsonObjects = new Dictionary<string, object>();
	private Dictionary<string, object> jsonObjects2 = new Dictionary<string, object>();

	private void Awake()
	{
		Instance = this;
		// Each SDKMgr attaches an SDKAdMgr to its own GameObject when it awakes.
		this.gameObject.AddComponent<SDKAdMgr>();
	}

	public void InitSdkMgr()
	{
		AndroidJavaClass jc = new AndroidJavaClass(UNITY_CLASS);
		// UnityPlayer.currentActivity is the Android activity hosting Unity; it is stored for
		// every later Java call.
		_mActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		// Passes this GameObject's name to the activity; the public single-string methods below
		// have the shape Unity needs for messages sent to a GameObject by name.
		_mActivity.Call("setUnityGameObjectName", this.gameObject.name);
		OpenninStallMgr.Instance.InitOpenninStall();
		OpenninStallMgr.Instance.openGetInstall();
	}

	public void InitSdkChannel(string str)
	{
		// int.Parse throws on non-numeric input; "0" or a negative value falls back to AppMgr's
		// ChannelCode, while "12" sets 12.
		var code = int.Parse(str);
		if (code <= 0)
		{
			ChannelInfo.channelCode = int.Parse(AppMgr.Instance.ChannelCode);
		}
		else
		{
			ChannelInfo.channelCode = code;
		}
	}

	public void InitBugly()
	{
		BuglyAgent.ConfigDebugMode(false);
		// The version is reported as CurrentVersion.ResVersion.
		BuglyAgent.ConfigDefault("0", ConfigModel.Instance.StreamVersion.CurrentVersion + "." + ConfigModel.Instance.StreamVersion.ResVersion, "", 0);
		BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");
		BuglyAgent.EnableExceptionHandler();
		Debuger.YelloLog("初始化BUGlY:  " + ConfigModel.Instance.StreamVersion.CurrentVersion + "." + ConfigModel.Instance.StreamVersion.ResVersion);
	}

	public void onWXLogin(string msg)
	{
		LuaFramework.LuaManager.Instance.DispatchLuaEvent(Cmd.ON_WX_LOGIN_BACK, msg);
	}

	public void onWXShare(string msg)
	{
		LuaFramework.LuaManager.Instance.DispatchLuaEvent(Cmd.ON_SDK_SHARE_BCAK, msg);
	}

	public void WeChatpayback(string msg)
	{
		Debuger.Log(msg);
		// "0" is success, "-2" is cancelled, and anything else, including null, is failure; each
		// shows a 1.5-second tip, and wxPoyBack uses the same mapping.
		if (msg == "0")
		{
			Debuger.Log("支付成功");
			WindowManager.Instance.ShowTips("支付成功", 1.5f);
		}
		else if (msg == "-2")
		{
			Debuger.Log("支付取消");
			WindowManager.Instance.ShowTips("支付取消", 1.5f);
		}
		else
		{
			Debuger.Log("支付失败");
			WindowManager.Instance.ShowTips("支付失败", 1.5f);
		}
	}


	public void wxPoyBack(string msg)
	{
		Debuger.Log(msg);
		if (msg == "0")
		{
			Debuger.Log("支付成功");
			WindowManager.Instance.ShowTips("支付成功", 1.5f);
		}
		else if (msg == "-2")
		{
			Debuger.Log("支付取消");
			WindowManager.Instance.ShowTips("支付取消", 1.5f);
		}
		else
		{
			Debuger.Log("支付失败");
			WindowManager.Instance.ShowTips("支付失败", 1.5f);
		}
	}

	public void AlipoyResultMemo(string str)
	{
		Debuger.Log("zfbPoy" + str);
		// "9000" is success and "6001" is cancelled; unlike the WeChat callbacks this only logs
		// and shows no tip.
		if (str == "9000")
		{
			Debuger.Log("zfbPoy支付成功" + str);
		}
		else if (str == "6001")
		{
			Debuger.Log("zfbPoy支付取消" + str);
		}
		else
		{
			Debuger.Log("zfbPoy支付失败" + str);
		}
	}


	public void AlipoyResultIOS(string msg)
	{
		WindowManager.Instance.ShowTips(msg, 1.5f);
	}

	public void SendWechatPoy(string prepayid)
	{
		try
		{
			_mActivity.Call("wxPoy", prepayid);
		}
		catch (Exception e)
		{
			Debug.LogError("wxpoy错误：" + e);
		}
	}

	public void SendAliPoy(string prepayid)
	{
		try
		{
			_mActivity.Call("PayING", prepayid);
		}
		catch (Exception e)
		{
			Debug.LogError("zfbpoy错误：" + e);
		}
	}

	public void SdkPay(string jsonStr)
	{
		// This call has no try block, so an exception here reaches the caller.
		_mActivity.Call("SdkPurchase", jsonStr);
	}

	public static string SdkName = "";
	public static bool IsSdkQuit = false;
	public static bool IsSdkUseWxLogin = false;

	public static bool isPlatformSDK
	{
		// A "toutiao" SdkName counts as no platform SDK, so the logout, quit and upload calls
		// below are skipped for it.
		get { return !string.IsNullOrEmpty(SdkName) && SdkName != "toutiao"; }
	}

	public void SdkLogin(string type)
	{
		try
		{
			Debuger.GreenLog("登录方式" + type);
			// Only "yyb" receives the login type; every other SDK gets the no-argument call.
			if (SdkName != "yyb")
			{
				_mActivity.Call("SdkLogin");
			}
			else
			{
				_mActivity.Call("SdkLogin",type);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("SdkLoginc错误：" + e);
		}
	}

	public void UserLogout()
	{
		if (isPlatformSDK)
		{
			try
			{
				_mActivity.Call("SdkLogout");
			}
			catch (Exception e)
			{
				Debug.LogError("UserLogout错误：" + e);
				// Rethrows after logging, so unlike the other wrappers the caller sees the
				// failure.
				throw;
			}
		}
	}

	public void OnSdkQuit()
	{
		if (isPlatformSDK)
		{
			//当做sdk退出监听
			if (IsSdkQuit)
			{
				try
				{
					_mActivity.Call("SdkQuitGame");
				}
				catch (Exception e)
				{
					Debug.LogError("OnSdkQuit错误：" + e);
				}
			}
		}
	}

	public void OnUploadGameInfo(string str)
	{
		if (isPlatformSDK)
		{
			try
			{
				_mActivity.Call("UploadGameInfo", str);
			}
			catch (Exception e)
			{
				Debug.LogError("UploadGameInfo错误：" + e);
			}
		}
	}

	//  sdk初始化信息
	// {"openHelper":"true","sdkName":"test","useWcLogin":"true","isSdkQuit":"false"}

	/// <summary>
	/// 初始化sdk相关信息
	/// </summary>
	/// <param name="jsonStr"></param>
	/// 
	public void InitSdkInfo(string jsonStr)
	{
		JsonData tableTemplate = JsonMapper.ToObject(jsonStr);
		try
		{
			// A missing key throws from the indexer, and the catch keeps the previous value, which
			// is false by default; the match is against the lowercase string "true", as in the
			// example above.
			IsSdkUseWxLogin = tableTemplate["useWcLogin"].ToString().Equals("true");
		}
		catch (Exception e)
		{
			Debuger.Log("没有获取到sdk微信登录状态，默认为false,使用微信登录");

		}

		try
		{
			IsSdkQuit = tableTemplate["isSdkQuit"].ToString().Equals("true");
		}
		catch (Exception e)
		{
			Debuger.Log("没有获取到sdk退出监听，默认使用游戏自带退出");
		}

		// sdkName has no try block: a missing key throws to the caller after both flags have been
		// set.
		SdkName = tableTemplate["sdkName"].ToString();
		AndroidLog("初始化硬盒Sdk: " + SdkName);
	}

	public void OnSdkLoginCallBack(string jsonStr)
	{
		// Lua receives the raw string before any check, even when it is empty.
		LuaFramework.LuaManager.Instance.DispatchLuaEvent(Cmd.ON_WX_LOGIN_BACK, jsonStr);

		try
		{
			if (WindowManager.Instance != null)
			{
				if (string.IsNullOrEmpty(jsonStr))
				{
					WindowManager.Instance.ShowTips("登录异常", 1.5f);
					return;
				}

				JsonData jd = JsonMapper.ToObject(jsonStr);
				// errCode "0" shows no tip, and other codes show errMsg; parse errors and missing
				// keys are logged by the catch.
				if (jd["errCode"].ToString() == "0")
				{
					JsonMapper.ToObject<Dictionary<string, string>>(jsonStr);
				}
				else
				{
					WindowManager.Instance.ShowTips(jd["errMsg"].ToString(), 1.5f);
				}
			}
			else
			{
				Debug.LogWarning("OnSdkLoginCallBackInstance IS Null");
			}
		}
		catch (Exception e)
		{
			Debug.LogError("OnSdkLoginCallBack Error:" + e);
		}
	}

	public void OnSdkPayCallBack(string str)
	{
		WindowManager.Instance.ShowTips(str, 1.5f);
	}


	public void OnAccountLogOut()
	{
		Debug.Log("log out account");
	}

	public void AndroidLog(string msg)
	{
		Debuger.GreenLog("AndroidSDK调式" + msg);
	}

	public void InstallApk(string path)
	{
		_mActivity.Call("InstallApk", path);
	}

	public void CopyIDText(string id)
	{
		_mActivity.Call("CopyTextToClipboard", id);
	}

	public void JumpToWeChatOA()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			_mActivity.Call("JumpToWeChatOfficialAccount");
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			PluginIOS._jumpToWechat();
		}
		else
		{
			WindowManager.Instance.ShowWaringDialog("请用手机设备进行游戏");
		}
	}

	public static string GetTimeStamp()
	{
		// Local now minus the epoch converted to local time gives whole seconds since the Unix
		// epoch, truncated and returned as a decimal string.
		TimeSpan ts = DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
		return ((long)ts.TotalSeconds).ToString();
	}

	public string GetDeviceName()
	{
		string deviceModel = "null";
		if (SystemInfo.deviceModel != null)
		{
			deviceModel = SystemInfo.deviceModel;
		}

		string _deviceName = "null";//设备名称 
		if (SystemInfo.deviceName != null)
		{
			_deviceName = SystemInfo.deviceName;
		}

		// Format is model/type/name, with the literal "null" for a missing model or name.
		return deviceModel + "/" + SystemInfo.deviceType.ToString() + "/" + _deviceName;
	}

	public int GetTerminal()
	{
		return 1;
	}

	public string GetImei()
	{
		try
		{
			string imei = SystemInfo.deviceUniqueIdentifier;//默认是deviceUniqueIdentifier
			AndroidJavaClass up = new AndroidJavaClass(UNITY_CLASS);
			AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
			string Context_TELEPHONY_SERVICE = new AndroidJavaClass("android.content.Context").GetStatic<string>("TELEPHONY_SERVICE");
			imei = currentActivity.Call<AndroidJavaObject>("getSystemService", Context_TELEPHONY_SERVICE).Call<string>("getDeviceId");
			// An empty result or any exception yields "0", the not-available marker used
			// throughout this class.
			if (string.IsNullOrEmpty(imei))
			{
				return "0";
			}

			return imei;
		}
		catch (Exception e)
		{
			Debuger.Log(e.ToString());
			return "0";
		}
	}

	/// <summary>
	/// 获取androidoaid
	/// </summary>
	/// <returns></returns>
	public string GetOaid()
	{
		try
		{
			Debuger.LogMN("获取oaid");
			string str = _mActivity.Call<string>("getOaid");
			Debuger.LogMN("oaid是：" + str);
			if (string.IsNullOrEmpty(str))
			{
				return "0";
			}

			return str;
		}
		catch (Exception e)
		{
			Debuger.Log(e.ToString());
			return "0";
		}
	}

	public string GetRegisterId()
	{
		try
		{
			string str = GetImei();
			// "0" is GetImei's not-available marker; GetOaid is tried next and returns "0" itself
			// when it also fails.
			if (str == "0" || str == "" || str == null)
			{
				try
				{
					str = GetOaid();
					return str;
				}
				catch (Exception e)
				{
					Debuger.Log(e.ToString());
					return "0";
				}
			}
			return str;
		}
		catch (Exception e)
		{
			Debuger.Log(e.ToString());
			return "0";
		}
	}

	/// <summary>
	/// 获取android剩余内存空间
	/// </summary>
	/// <returns></returns>
	public long GetFreeDiskSpace()
	{
		long MaxSpace = 0;
		try
		{
			// CallStatic is made through the activity object; any failure returns 0, which cannot
			// be told apart from a reported 0.
			MaxSpace = _mActivity.CallStatic<long>("GetFreeDiskSpace");
			return MaxSpace;
		}
		catch (Exception e)
		{
			Debuger.LogError("获取android内存空间失败" + e);
			return MaxSpace;
		}
	}

	/// <summary>
	/// 是否正在充电
	/// </summary>
	/// <returns></returns>
	public bool isPhoneCharging()
	{
		// Without a try block, a Java failure propagates to the caller.
		bool ischarging = _mActivity.Call<bool>("isCharging");
		Debuger.RedLog("充电状态是:" + ischarging.ToString());
		return ischarging;
	}

	public void OpenStorePermission()
	{
		// The answer arrives later in CheackStorePermission.
		_mActivity.Call("checkPermission", "1");
	}

	public void CheackStorePermission(string isok)
	{
		if (UpdateMgr.Instance != null)
		{
			// "1" means granted and starts the version download; anything else shows a tip and
			// runs CompareBigVersionUpdate.
			if (isok == "1")
			{
				//同意存储权限
				UpdateMgr.Instance.vMgr.DownVersions(null);
			}
			else
			{
				WindowManager.Instance.ShowTips("请允许储存权限以用于游戏更新");
				UpdateMgr.Instance.vMgr.CompareBigVersionUpdate();
			}
		}
	}

	/// <summary>
	/// 查看是否开启了SD卡读取权限
	/// </summary>
	/// <returns></returns>
	public bool isStorePermission()
	{
		AndroidJavaObject currentActivity =
			new AndroidJavaClass(UNITY_CLASS).GetStatic<AndroidJavaObject>("currentActivity");
		int i = new AndroidJavaClass("android.content.pm.PackageManager").GetStatic<int>("PERMISSION_GRANTED");
		// The PackageManager answer for WRITE_EXTERNAL_STORAGE is compared with the platform's
		// PERMISSION_GRANTED constant.
		int j = currentActivity.Call<AndroidJavaObject>("getPackageManager").Call<int>("checkPermission",
			"android.permission.WRITE_EXTERNAL_STORAGE", Application.identifier);
		Debuger.RedLog("perId是:" + j);
		Debuger.RedLog("游戏的包名是:" + Application.identifier);
		if (j == i)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 从相册取图片
	/// </summary>
	public void OpenPhoto()
	{
		// The chosen image path comes back through OnOpenPhoto.
		_mActivity.Call("OpenGallery");
	}

	/// <summary>
	/// 回调图片地址
	/// </summary>
	/// <param name="path"></param>
	public void OnOpenPhoto(string path)
	{
		UnityEngine.Debug.Log("回调回来了");
		UnityEngine.Debug.Log(path);
		// The path goes to Lua as the On_SetPhotoImg event.
		LuaFramework.LuaManager.Instance.DispatchLuaEvent(Cmd.On_SetPhotoImg, path);
	}
}
