/*
 * Tests for the SDK bridge: native calls are recorded by a stub AndroidJavaObject (Calls list and
 * Answers table), and callbacks are sent with SendMessage. Boot writes a small Main.lua whose
 * OnEvent appends "name=arg" to table E, boots against one shared UpdateServer, waits for
 * START_LOGIN, and returns the object named through setUnityGameObjectName. Tip and Logs capture
 * dialog text and log lines around an action. Later tests cover report modes, bind-data
 * attribution, web view forwarding and the battery/network refresh timing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using io.openinstall.unity;
using LuaFramework;
using LuaInterface;
using Telvarel.ULiteWebView;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SdkTests
{
    /// <summary>
    /// Args of the latest recorded call with this member; Last throws if there is none.
    /// </summary>
    static object[] Native(string member) => AndroidJavaObject.Calls.Last(c => c.Member == member).Args;
    /// <summary>
    /// ("currentActivity", "SdkLogin", []) gives "currentActivity.SdkLogin()". A bool argument
    /// prints as True.
    /// </summary>
    static string Text((string Class, string Member, object[] Args) c) => c.Class + "." + c.Member + "(" + string.Join(",", c.Args) + ")";
    static bool Reached(string member) => AndroidJavaObject.Calls.Any(c => c.Member == member);
    /// <summary>
    /// Reads the last entry of Lua table E; a nil argument appears as "=nil".
    /// </summary>
    static string LastEvent() => (string)LuaManager.luaEnv.DoString("return E[#E]")[0];

    /// <summary>
    /// One server for every test in the class, started when the type is first used.
    /// </summary>
    static readonly GameServer.UpdateServer Server = Serve();
    static GameServer.UpdateServer Serve()
    {
        var s = new GameServer.UpdateServer(Path.Combine(TestEnv.Assets, "Server"), 0);
        s.Start();
        return s;
    }

    static GameObject Boot(string bindData = "")
    {
        string dir = Path.Combine(Path.GetTempPath(), "sdk-lua");
        Directory.CreateDirectory(dir);
        // OnEvent keeps every event in order, so LastEvent can see what the bridge last forwarded
        // to Lua.
        File.WriteAllText(Path.Combine(dir, "Main.lua"), "E = {} function OnEvent(n, a) E[#E + 1] = n .. '=' .. tostring(a) end return {['1'] = 1}");
        LuaFileUtils.LuaDir = dir;
        // The previous Lua environment is kept, so the wait below needs a new one and not the one
        // left by an earlier test.
        var old = LuaManager.luaEnv;
        TestEnv.Boot(Server.Url);
        // Set after TestEnv.Boot returns. The attribution test shows the start still applies it.
        OpenInstall.InstallData = new OpenInstallData { bindData = bindData };
        TestEnv.Until(() => LuaManager.luaEnv != old && LastEvent() == "START_LOGIN=nil", "START_LOGIN", 5000);
        // LuaDir is reset so later boots do not pick up this folder.
        LuaFileUtils.LuaDir = null;
        // The SDK object is found by the name the client passed to setUnityGameObjectName.
        return GameObject.Find((string)Native("setUnityGameObjectName")[0]);
    }

    /// <summary>
    /// Returns the DialogUI text. When waitClose is true it also waits for the dialog to close by
    /// itself, as tips do.
    /// </summary>
    static string Tip(Action a, bool waitClose = true)
    {
        a();
        TestEnv.Until(() => WindowManager.Instance.CurWindowIsOpen("DialogUI"), "DialogUI open");
        string text = GameObject.Find("DialogUI").GetComponent<DialogUICtrl>().tipText.text;
        if (waitClose) TestEnv.Until(() => !WindowManager.Instance.CurWindowIsOpen("DialogUI"), "DialogUI closed");
        return text;
    }

    static List<string> Logs(Action a)
    {
        var logs = new List<string>();
        Action<string, LogType> add = (t, _) => logs.Add(t);
        Debug.LogMessage += add;
        // The hook is removed even when the action throws, so captured lines never leak into other
        // tests.
        try { a(); } finally { Debug.LogMessage -= add; }
        return logs;
    }

    // Boot names the SDK object to the activity; callbacks by name reach Lua and tips; calls reach the activity.
    [Fact]
    public void SdkBridgeCallbacksAndNativeCalls()
    {
        // Clears the statics, so the values asserted next can only come from this boot.
        BuglyAgent.Version = null;
        ChannelInfo.channelCode = 0;
        var sdk = Boot("{}");
        Assert.Equal("Root", sdk.name);
        Assert.Equal(100, ChannelInfo.channelCode);
        Assert.Equal("1.0.0", BuglyAgent.Version);
        // Each callback forwards its raw JSON to Lua under the paired event name.
        foreach (var (method, ev) in new[] { ("onWXLogin", "ON_WX_LOGIN_BACK"), ("onWXShare", "ON_SDK_SHARE_BCAK"), ("OnSdkLoginCallBack", "ON_WX_LOGIN_BACK"), ("OnOpenPhoto", "On_SetPhotoImg") })
        {
            sdk.SendMessage(method, "{\"errCode\":\"0\"}");
            Assert.Equal(ev + "={\"errCode\":\"0\"}", LastEvent());
        }
        Assert.Equal("支付成功", Tip(() => sdk.SendMessage("WeChatpayback", "0")));
        // Enables SDK login and quit, so the native calls below take place.
        sdk.SendMessage("InitSdkInfo", "{\"sdkName\":\"test\",\"useWcLogin\":\"true\",\"isSdkQuit\":\"true\"}");
        var m = SDKMgr.Instance;
        var cases = new (Action Do, string Call)[]
        {
            (() => m.SdkLogin("1"), "SdkLogin()"),
            (() => m.UserLogout(), "SdkLogout()"),
            (() => m.OnSdkQuit(), "SdkQuitGame()"),
            (() => m.OnUploadGameInfo("g"), "UploadGameInfo(g)"),
            (() => m.SdkPay("{}"), "SdkPurchase({})"),
            (() => m.SendAliPoy("p1"), "PayING(p1)"),
            (() => m.SendWechatPoy("w1"), "wxPoy(w1)"),
            (() => SDKUtil.InstallApk("/a.apk"), "InstallApk(/a.apk)"),
            (() => m.CopyIDText("42"), "CopyTextToClipboard(42)"),
            (() => m.OpenPhoto(), "OpenGallery()"),
            (() => m.OpenStorePermission(), "checkPermission(1)"),
        };
        foreach (var c in cases)
        {
            c.Do();
            // The action's last native call must be on currentActivity with the given arguments.
            Assert.Equal("currentActivity." + c.Call, Text(AndroidJavaObject.Calls.Last()));
        }
    }

    // Pay/login results, SDK flags and channel rules, device queries with fallbacks, desktop WeChat jump.
    [Fact]
    public void SdkBridgeBranchesAndDeviceQueries()
    {
        var sdk = Boot();
        var m = SDKMgr.Instance;
        foreach (var pay in new[] { "WeChatpayback", "wxPoyBack" })
            Assert.Equal(new[] { "支付取消", "支付失败" }, new[] { "-2", "1" }.Select(r => Tip(() => sdk.SendMessage(pay, r))));
        // An empty login result opens a tip and still forwards an empty argument to Lua. errCode 1
        // shows errMsg.
        Assert.Equal("登录异常", Tip(() => sdk.SendMessage("OnSdkLoginCallBack", "")));
        Assert.Equal("ON_WX_LOGIN_BACK=", LastEvent());
        Assert.Equal("bad", Tip(() => sdk.SendMessage("OnSdkLoginCallBack", "{\"errCode\":\"1\",\"errMsg\":\"bad\"}")));
        // The Alipay-style result 6001 is only logged; ten frames later no dialog is open.
        Assert.Contains("zfbPoy支付取消6001", Logs(() => sdk.SendMessage("AlipoyResultMemo", "6001")));
        TestEnv.Frames(10);
        Assert.False(WindowManager.Instance.CurWindowIsOpen("DialogUI"));

        sdk.SendMessage("InitSdkInfo", "{\"sdkName\":\"a\",\"useWcLogin\":\"true\",\"isSdkQuit\":\"true\"}");
        // The flags from the previous message stay true even though this message omits them.
        sdk.SendMessage("InitSdkInfo", "{\"sdkName\":\"yyb\"}");
        Assert.True(SDKMgr.IsSdkUseWxLogin && SDKMgr.IsSdkQuit && SDKMgr.isPlatformSDK);
        m.SdkLogin("2");
        Assert.Equal(new object[] { "2" }, Native("SdkLogin"));
        // With sdkName "toutiao", logout, quit and upload make no native calls.
        sdk.SendMessage("InitSdkInfo", "{\"sdkName\":\"toutiao\"}");
        AndroidJavaObject.Calls.Clear();
        m.UserLogout(); m.OnSdkQuit(); m.OnUploadGameInfo("g");
        Assert.Empty(AndroidJavaObject.Calls);
        AppMgr.Instance.ChannelCode = "7";
        // A channel of "0" falls back to AppMgr.ChannelCode (7); "5" is used as given.
        m.InitSdkChannel("0");
        Assert.Equal(7, ChannelInfo.channelCode);
        m.InitSdkChannel("5");
        Assert.Equal(5, ChannelInfo.channelCode);

        SystemInfo.deviceModel = null;
        Assert.Equal("null/Desktop/" + SystemInfo.deviceName, m.GetDeviceName());
        SystemInfo.deviceModel = "PC";
        var a = AndroidJavaObject.Answers;
        // Answers are keyed "object.member". GetRegisterId uses the device id when it is set, then
        // oaid, then "0".
        a["getSystemService.getDeviceId"] = "";
        a["currentActivity.getOaid"] = "oa1";
        Assert.Equal("oa1", m.GetRegisterId());
        a["currentActivity.getOaid"] = null;
        Assert.Equal("0", m.GetRegisterId());
        a["getSystemService.getDeviceId"] = "im1";
        Assert.Equal("im1", m.GetRegisterId());
        a["currentActivity.GetFreeDiskSpace"] = 1024;
        Assert.Equal(1024L, m.GetFreeDiskSpace());
        // A Func answer is called with the arguments; here it throws. GetFreeDiskSpace then
        // returns 0, and InstallApk lets no exception out.
        a["currentActivity.GetFreeDiskSpace"] = a["currentActivity.InstallApk"] = (Func<object[], object>)(_ => throw new InvalidOperationException("java"));
        Assert.Equal(0L, m.GetFreeDiskSpace());
        SDKUtil.InstallApk("/a.apk");
        a["currentActivity.isCharging"] = true;
        Assert.True(m.isPhoneCharging());
        a["android.content.pm.PackageManager.PERMISSION_GRANTED"] = 0;
        // Returns 0, equal to PERMISSION_GRANTED, only for write storage on this app's identifier.
        a["getPackageManager.checkPermission"] = (Func<object[], object>)(x => x[0] as string == "android.permission.WRITE_EXTERNAL_STORAGE" && x[1] as string == Application.identifier ? 0 : -1);
        Assert.True(m.isStorePermission());
        a["getPackageManager.checkPermission"] = -1;
        Assert.False(m.isStorePermission());
        // On the desktop platform the jump shows a tip; after the switch to Android it reaches the
        // native call.
        Assert.Equal("请用手机设备进行游戏", Tip(m.JumpToWeChatOA, false));
        Application.platform = RuntimePlatform.Android;
        m.JumpToWeChatOA();
        Assert.True(Reached("JumpToWeChatOfficialAccount"));
    }

    // The rptmode field selects which platform's reports reach the activity.
    [Fact]
    public void AdReportsReachOnlyTheSelectedPlatform()
    {
        Boot();
        var r = SDKReportMgr.Instance;
        Func<string> all = () =>
        {
            AndroidJavaObject.Calls.Clear();
            r.TouTiaoSetRegister("wx", true);
            r.SettoutiaoPaydata("gem", "60 gems", "g60", 1, "wx", "CNY", 6);
            r.TouTiaoSetPurchase(true);
            r.YYBPutPURCHASE(6, "wx");
            r.YYBPutREGISTER();
            return string.Join(";", AndroidJavaObject.Calls.Select(Text));
        };
        // The default mode forwards none of the five reports.
        Assert.Equal("", all());
        r.rptmode = SDKReportMgr.RptMode.今日头条上报;
        // The register call and a single setPurchase call, built from the data and purchase calls
        // together, reach the activity.
        Assert.Equal("currentActivity.setRegister(wx,True);currentActivity.setPurchase(gem,60 gems,g60,1,wx,CNY,True,6)", all());
        r.rptmode = SDKReportMgr.RptMode.应用宝上报;
        Assert.Equal("currentActivity.PutPURCHASE(6,wx);currentActivity.PutREGISTER()", all());
    }

    // Bind data sets channel and referrer; empty data and non-numeric codes change nothing.
    [Fact]
    public void InstallAttributionFromBindData()
    {
        ChannelInfo.ReferrerID = null;
        var sdk = Boot("{\"ChannelCode\":\"5\",\"UserID\":\"u9\"}");
        // The test expects bind data with ChannelCode 5 to set the channel to 888 and the referrer
        // to u9.
        Assert.Equal((888, "u9"), (ChannelInfo.channelCode, ChannelInfo.ReferrerID));
        var wake = Logs(() => sdk.GetComponentInChildren<OpenInstall>().Wakeup(new OpenInstallData { channelCode = "3", bindData = "w" }));
        Assert.Contains("OpenInstallUnity getWakeupFinish : 渠道编号=3， 自定义数据=w", wake);
        Action<string> install = bind =>
        {
            OpenInstall.InstallData = new OpenInstallData { bindData = bind };
            OpenninStallMgr.Instance.openGetInstall();
        };
        // Bind data without ChannelCode sets the channel to 100 and keeps the earlier referrer.
        install("{\"UserID\":\"u1\"}");
        Assert.Equal((100, "u9"), (ChannelInfo.channelCode, ChannelInfo.ReferrerID));
        ChannelInfo.channelCode = 7;
        install("");
        Assert.Equal(7, ChannelInfo.channelCode);
        AppMgr.Instance.ChannelCode = AppMgr.Instance.ShareChannelCode = "x1";
        install("{}");
        install("{\"ChannelCode\":\"5\",\"UserID\":\"u2\"}");
        Assert.Equal((7, "u2"), (ChannelInfo.channelCode, ChannelInfo.ReferrerID));
    }

    // Calls reach the created view in order; an existing WebViewGo child is used as it is.
    [Fact]
    public void WebViewShowsLoadsAndForwardsInOrder()
    {
        TestEnv.Reset();
        var ui = new GameObject("WebViewUI");
        var w = ui.AddComponent<WebViewMgr>();
        // The first call creates a WebViewGo child, and each later call is forwarded to it in
        // order.
        w.OpenWebUrl("http://127.0.0.1/page");
        w.CallJS("f", "m");
        w.SetWebView(1, 2, 3, 4);
        w.CloseWeb("1");
        var view = ui.transform.Find("WebViewGo").GetComponent<ULiteWebView>();
        Assert.Equal(new[] { "Show", "LoadUrl http://127.0.0.1/page", "CallJS f m", "SetWebView 1,2,3,4", "Close 1" }, view.Calls);
        var own = new GameObject("Web");
        var kept = new GameObject("WebViewGo", typeof(ULiteWebView)).GetComponent<ULiteWebView>();
        kept.transform.SetParent(own.transform);
        // WebViewGo already exists here, so no second child is made, and WebViewMgr.Instance is
        // the manager added last.
        own.AddComponent<WebViewMgr>().OpenWebUrl("http://127.0.0.1/page");
        WebViewMgr.Instance.CloseWeb("1");
        Assert.Equal(1, own.transform.childCount);
        Assert.Equal(new[] { "Show", "LoadUrl http://127.0.0.1/page", "Close 1" }, kept.Calls);
    }

    // Battery every 10 s and network every 2 s set the bound UI.
    [Fact]
    public void BatteryAndNetRefreshOverFrames()
    {
        TestEnv.Reset();
        string battery = "80|1";
        // The answer reads battery on every call, so changing the variable changes the next
        // reading. "80|1" gives level 80.
        AndroidJavaObject.Answers["com.zaldelin.batteryandnet.GetBattery.MonitorBatteryState"] = (Func<object[], object>)(_ => battery);
        var go = new GameObject("BatteryAndNet", typeof(RectTransform));
        // The object stays inactive while the fields are set, because Unity runs Awake only when
        // it becomes active.
        go.SetActive(false);
        var b = go.AddComponent<BatteryAndNet>();
        Func<string, Type, Component> ui = (n, t) => { var c = new GameObject(n, typeof(RectTransform), t); c.transform.SetParent(go.transform); return c.GetComponent(t); };
        Func<Sprite[]> sprites = () => new[] { new Sprite(), new Sprite(), new Sprite() };
        b.WiFiImages = sprites();
        b.PhoneNetImages = sprites();
        b.NoNetImage = new Sprite();
        b.PingText = (Text)ui("Ping", typeof(Text));
        b.batteryAmount = (Text)ui("Amount", typeof(Text));
        b.batterySlider = (Slider)ui("Slider", typeof(Slider));
        b.batterySlider.maxValue = 100;
        b.NetWorkType = (Image)ui("Net", typeof(Image));
        b.battryImage = (Image)ui("Battery", typeof(Image));
        b.NetWaringTips = (Text)ui("Warning", typeof(Text));
        go.SetActive(true);
        // Each frame is 0.25 s, so 40 frames make the 10 s battery period and 8 frames the 2 s
        // network period.
        Action<int> frames = n => { for (int i = 0; i < n; i++) Engine.Step(0.25f); };
        frames(1);
        Assert.Equal((80f, "80", Color.green), (b.batterySlider.value, b.batteryAmount.text, b.battryImage.color));
        Assert.Equal((b.WiFiImages[0], "20ms", Color.green, false), (b.NetWorkType.sprite, b.PingText.text, b.PingText.color, b.NetWaringTips.gameObject.activeSelf));
        foreach (var (level, colour) in new[] { ("40", Color.yellow), ("60", Color.yellow), ("x", Color.yellow) })
        {
            string before = b.batteryAmount.text;
            battery = level + "|1";
            // After 39 frames the text is unchanged, and the 40th updates it. A non-numeric level
            // keeps the text "60" but still turns the icon yellow.
            frames(39);
            Assert.Equal(before, b.batteryAmount.text);
            frames(1);
            Assert.Equal((level == "x" ? "60" : level, colour), (b.batteryAmount.text, b.battryImage.color));
        }
        // The private delayTime field is set by reflection, so each case expects its own ping
        // text, colour and warning.
        var delay = typeof(BatteryAndNet).GetField("delayTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        foreach (var (reach, ms, sprite, text, colour, warn) in new[] {
            (NetworkReachability.ReachableViaCarrierDataNetwork, 250, b.PhoneNetImages[0], "120ms", Color.yellow, false),
            (NetworkReachability.ReachableViaLocalAreaNetwork, 700, b.WiFiImages[0], "300ms", Color.red, true),
            (NetworkReachability.NotReachable, 0, b.NoNetImage, "无网络", Color.red, true) })
        {
            Application.internetReachability = reach;
            delay.SetValue(b, ms);
            // 7 frames (1.75 s) leave the ping text unchanged; the 8th frame reaches 2 s and
            // refreshes it.
            frames(7);
            Assert.NotEqual(text, b.PingText.text);
            frames(1);
            Assert.Equal((sprite, text, colour, warn), (b.NetWorkType.sprite, b.PingText.text, b.PingText.color, b.NetWaringTips.gameObject.activeSelf));
        }
    }
}
