/*
 * Tests the game's start-up from the boot scene: managers and children present, the update screen
 * reached, the order of start-up log lines, and the effects of inspector settings, server and
 * download choices, app actions, the tester panel and the opening logo. Every test shares one
 * update server, started once, that serves a minimal apkInfo.json and an empty VersionList.xml
 * from a temporary folder. It also shares one log and one scene list, filled by hooks added in the
 * static constructor; Start or Restart clears both before each boot, so lookups only see the
 * current run. TestEnv.Until steps the engine until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
    /// <summary>
    /// Static and shared by every test in the class; both lists are emptied by Clear, not
    /// recreated.
    /// </summary>
    static readonly List<string> log = new List<string>(), scenes = new List<string>();
    static readonly UpdateServer server = Serve();

    static BootTests()
    {
        // The log is locked here and at every read, so a message logged while a test reads the log
        // is not lost or seen half-added.
        Debug.LogMessage += (m, t) => { lock (log) log.Add(m); };
        // Records the name of each scene as it finishes loading, in load order, so a test can
        // compare the exact sequence.
        SceneManager.sceneLoaded += (s, m) => scenes.Add(s.name);
    }

    static UpdateServer Serve()
    {
        // A fresh folder for each process, with the apkInfo.json and res/VersionList.xml that the
        // update flow requests from server.Url.
        string dir = Path.Combine(Path.GetTempPath(), "gc-boot-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "res"));
        File.WriteAllText(Path.Combine(dir, "apkInfo.json"), "{\"version\":\"1.0\",\"apkUrl\":\"game.apk\",\"resUrl\":\"res/\"}");
        File.WriteAllText(Path.Combine(dir, "res", "VersionList.xml"), "<Root></Root>");
        var s = new UpdateServer(dir, 0);
        s.Start();
        return s;
    }

    static void Clear()
    {
        lock (log) log.Clear();
        scenes.Clear();
    }

    /// <summary>
    /// Clears the log and scene list first, so At and scene checks see only this boot, then boots
    /// against the shared server with the given inspector settings and returns the boot root.
    /// </summary>
    static GameObject Start(params string[] settings)
    {
        Clear();
        return TestEnv.Boot(server.Url, settings);
    }

    static void Restart(string data)
    {
        // The engine is reset first. The saved data path is then put back and PlayerPrefs reloaded
        // from it, so the restart sees the prefs and Version.json the earlier run left.
        TestEnv.Reset();
        Application.persistentDataPath = data;
        PlayerPrefs.Reload();
        Clear();
        Player.Program.LayOutBootScene(server.Url);
    }

    /// <summary>
    /// Index of the first log line starting with the given text, or -1 if there is none; comparing
    /// indexes checks the order of start-up steps.
    /// </summary>
    static int At(string line)
    {
        lock (log) return log.FindIndex(l => l.StartsWith(line));
    }

    static T Until<T>(Func<T> get, string what) where T : class
    {
        // Waits until get returns non-null and, for a UnityEngine.Object, one not destroyed (its
        // bool test is false once destroyed); the value returned comes from a fresh call.
        TestEnv.Until(() => get() as object != null && !(get() is UnityEngine.Object o && !o), what);
        return get();
    }

    /// <summary>
    /// Fires the button's click handler directly, with an event that has no EventSystem, instead of
    /// going through input.
    /// </summary>
    static void Click(Button b) => b.OnPointerClick(new PointerEventData(null));

    // Managers wired, version/channel/OS logged, Main loaded, ResPathInfo parsed, Update_UI asks for apk info; login kept per version.
    [Fact]
    public void BootReachesUpdateScreenAndKeepsLoginPerVersion()
    {
        // An empty path in the list below means the component must sit on the root itself; any
        // other path is a child found by name.
        var root = Start();
        string data = Application.persistentDataPath;
        var parts = new (string, Type)[] { ("", typeof(ResMgr)), ("", typeof(ParaSocket)), ("", typeof(ConfigModel)), ("", typeof(SoundMgr)),
            ("", typeof(BGMMgr)), ("", typeof(WindowManager)), ("", typeof(AsyncImageDownload)), ("", typeof(TimeDelay)),
            ("OpenInstall", typeof(OpenninStallMgr)), ("OpenInstall", typeof(io.openinstall.unity.OpenInstall)), ("WebViewUI", typeof(WebViewMgr)),
            ("LuaManager", typeof(LuaFramework.LuaManager)), ("UpdateMgr", typeof(UpdateMgr)), ("SceneRoot", typeof(SceneMgr)) };
        foreach (var (path, type) in parts)
            Assert.NotNull((path == "" ? root.transform : root.transform.Find(path)).GetComponent(type));

        // Update_UI is created after boot, so this waits for it; it must be parented under
        // SceneMgr's SceneHolder.
        var v = Until(() => UpdateMgr.Instance.vMgr, "Update_UI");
        Assert.Equal(SceneMgr.Instance.SceneHolder, v.transform.parent);
        Until(() => v.apkInfo, "InitApkInfoVo answered");
        // Exactly Entrance, then Main, with no other scene loaded in between or twice.
        Assert.Equal(new[] { "Entrance", "Main" }, scenes);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.True(root);
        // Each line must be present (no -1), and the indexes must already be ascending, which
        // proves the version, channel, OS, resource list and framework lines were logged in that
        // order.
        int[] order = { At("当前的游戏版本号: 1.0"), At("当前的游戏渠道号：" + ChannelInfo.channelCode), At("当前的操作系统：" + SystemInfo.operatingSystem),
            At("加载[RES]资源配置列表成功"), At("初始化框架完成") };
        Assert.DoesNotContain(-1, order);
        Assert.Equal(order.OrderBy(i => i), order);

        // Same version on restart: the saved username survives.
        PlayerPrefs.SetString("username", "bob");
        Restart(data);
        TestEnv.Until(() => At("当前的游戏版本号: 1.0") >= 0, "same version");
        Assert.Equal("bob", PlayerPrefs.GetString("username"));
        PlayerPrefs.SetString("password", "pw");
        PlayerPrefs.SetString("ticket", "tk");
        // A Version.json claiming 1.1 makes the next boot log 1.1 and treat the version as
        // changed, which must empty username, password and ticket.
        File.WriteAllText(Path.Combine(data, "Version.json"), "{\"CurrentVersion\":\"1.1\",\"ResVersion\":\"0\"}");
        Restart(data);
        TestEnv.Until(() => At("当前的游戏版本号: 1.1") >= 0, "changed version");
        Assert.All(new[] { "username", "password", "ticket" }, k => Assert.Equal("", PlayerPrefs.GetString(k)));
    }

    // Inspector settings reach the app: apk mode, resolution, orientation (re-applied), apk info url, Reporter shown.
    [Fact]
    public void AppSettingsApply()
    {
        // Settings are given as key=value strings, as set in the inspector.
        var root = Start("apkmode=硬盒包", "Resolution=1280,720", "orientation=竖屏", "ShowReporter=true");
        // One frame lets the settings apply before they are checked.
        Engine.Step();
        Assert.Equal("HardBox", AppMgr.Instance.ApkMode);
        Assert.All(root.GetComponentsInChildren<CanvasScaler>(), c => Assert.Equal(new Vector2(1280, 720), c.referenceResolution));
        Assert.True(Screen.orientation == ScreenOrientation.Portrait && Screen.autorotateToPortrait && !Screen.autorotateToLandscapeLeft);
        // Changing the orientation by hand is undone within one frame, so the portrait setting is
        // re-applied each frame and not only at start.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Engine.Step();
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);

        // The groups hold the base address, channel and millisecond time; the base must be this
        // server's URL.
        var m = Regex.Match(AppMgr.GetApkInfo(), @"^(.*)/apkInfo\?channel=(\d+)&terminal=1&time=(\d+)");
        Assert.Equal((server.Url, ChannelInfo.channelCode.ToString()), (m.Groups[1].Value, m.Groups[2].Value));
        // The timestamp must lie between one minute before now and one second after.
        Assert.InRange(long.Parse(m.Groups[3].Value) - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), -60000, 1000);

        var rep = root.transform.Find("Reporter");
        Assert.True(rep.gameObject.activeSelf && rep.GetComponent<Reporter>().enabled && rep.GetComponent<ReporterMessageReceiver>().enabled);
        // A log line must reach the shown Reporter, prefixed with "Log: ".
        Debug.Log("seen");
        Assert.Contains("Log: seen", rep.GetComponent<Reporter>().Logs);
    }

    // Every server choice gives its own address and a log line; an unknown one keeps the address.
    [Fact]
    public void EachServerChoiceGivesApkInfoUrl()
    {
        Start();
        Engine.Step();
        var urls = new List<string>();
        // Every defined server choice plus 99, a value outside the enum, to reach the
        // unknown-value case.
        foreach (AppMgr.IpAdress ip in Enum.GetValues(typeof(AppMgr.IpAdress)).Cast<AppMgr.IpAdress>().Append((AppMgr.IpAdress)99))
        {
            AppMgr.Instance.iplink = ip;
            // The log is cleared before each choice, so Assert.Single proves each call writes
            // exactly one line.
            Clear();
            AppMgr.Instance.initIPAdress();
            Assert.Single(log);
            Assert.StartsWith("http://", AppMgr.ApkInfoUrl);
            urls.Add(AppMgr.ApkInfoUrl);
        }
        // The asserts need seven distinct addresses with entries 6 and 7 equal: the out-of-range
        // 99 is last and must leave the address set by the choice before it.
        Assert.Equal(7, urls.Distinct().Count());
        Assert.Equal(urls[6], urls[7]);
        // After the loop the log holds only the line from the 99 case, the last one cleared for.
        Assert.Contains("有误", log[0]);
    }

    // ReturnNet, ClearDataPath, hidden Reporter, the three update restarts, QuitGame ends the start.
    [Fact]
    public void AppActionsWork()
    {
        var root = Start();
        string data = Application.persistentDataPath;
        Directory.CreateDirectory(Path.Combine(data, "a"));
        File.WriteAllText(Path.Combine(data, "a", "b.txt"), "x");
        // The folder must stay but end up empty, including nested folders.
        AppMgr.Instance.ClearDataPath();
        Assert.True(Directory.Exists(data));
        Assert.Empty(Directory.GetFileSystemEntries(data));

        // Each reachability value is set in turn and mapped through ReturnNet.
        var nets = new[] { NetworkReachability.NotReachable, NetworkReachability.ReachableViaCarrierDataNetwork, NetworkReachability.ReachableViaLocalAreaNetwork }
            .Select(r => { Application.internetReachability = r; return AppMgr.ReturnNet(); }).ToArray();
        Assert.Equal(new[] { "NoNetwork", "蜂窝网络", "WiFi" }, nets);

        // Without ShowReporter the Reporter stays inactive and disabled after a frame.
        Engine.Step();
        var rep = root.transform.Find("Reporter");
        Assert.False(rep.gameObject.activeSelf || rep.GetComponent<Reporter>().enabled);
        // Each of the three actions must rebuild Update_UI; the old one is destroyed one frame
        // later, so it tests false.
        foreach (Action restart in new Action[] { AppMgr.Instance.ReloadGame, DownloadMgr.Instance.StartDownLoad, UpdateMgr.Instance.UpdateVersion })
        {
            var old = Until(() => UpdateMgr.Instance.vMgr, "Update_UI");
            restart();
            Until(() => UpdateMgr.Instance.vMgr != old ? UpdateMgr.Instance.vMgr : null, "new Update_UI");
            Engine.Step();
            Assert.False(old);
        }

        // A fresh engine for the full program run below.
        TestEnv.Reset();
        // Quits on the third frame.
        Engine.PreUpdate += () => { if (Time.frameCount == 3) AppMgr.Instance.QuitGame(); };
        // The run is allowed 20 seconds; a return of 0 with QuitRequested set and the frame count
        // still 3 shows QuitGame ended it, not the time limit.
        Assert.Equal(0, Player.Program.Main(new[] { "--assets", TestEnv.Assets, "--data", Application.persistentDataPath, "--seconds", "20" }));
        Assert.True(Engine.QuitRequested && Time.frameCount == 3);
    }

    // The shipped tester panel, opened from Lua, shows the current settings and applies channel, server and apk mode only on its button.
    [Fact]
    public void TesterPanelAppliesOnButton()
    {
        // Server and apk mode come from settings, the channel from the static field set next.
        Start("iplink=内网唐康雄", "apkmode=硬盒包");
        ChannelInfo.channelCode = 55;
        TestEnv.Until(() => At("Lua starting") >= 0, "Lua started");
        LuaFramework.LuaManager.luaEnv.DoString("WindowManager.Instance:ShowWindow('TestPanel', 0)");
        var p = Until(() => TestPanelCtrl.Instance, "TestPanel");
        // The panel opens showing channel 55, server index 4 and pack index 1, and no
        // missing-resource line may have been logged while it loaded.
        Assert.Equal(("55", 4, 1), (p.ChanelInput.text, p.serverSelet.value, p.PackSelet.value));
        lock (log) Assert.DoesNotContain(log, l => l.Contains("资源不存在"));

        // Edits in the panel change nothing until the button is clicked.
        p.ChanelInput.text = "77";
        p.serverSelet.value = 1;
        p.PackSelet.value = 0;
        Assert.Equal((55, AppMgr.IpAdress.内网唐康雄, "HardBox"), (ChannelInfo.channelCode, AppMgr.Instance.iplink, AppMgr.Instance.ApkMode));
        Click(p.clickBtn);
        // Clicking applies channel 77, server index 1, an empty apk mode and that server's apk
        // info address.
        Assert.Equal((77, AppMgr.IpAdress.预发布服, "", "http://203.0.113.20:3003"),
            (ChannelInfo.channelCode, AppMgr.Instance.iplink, AppMgr.Instance.ApkMode, AppMgr.ApkInfoUrl));
        // A channel that is not a number is ignored and 77 stays.
        p.ChanelInput.text = "abc";
        Click(p.clickBtn);
        Assert.Equal(77, ChannelInfo.channelCode);
        // channelCode is static and outlives the test, so it is set back to 0.
        ChannelInfo.channelCode = 0;
    }

    // Each download choice sets and logs its download address.
    [Fact]
    public void DownloadChoiceLogsUrl()
    {
        // Only a reset engine is needed here, without a boot.
        TestEnv.Reset();
        foreach (DownIpAdress d in Enum.GetValues(typeof(DownIpAdress)))
        {
            // Each manager is created inactive so its download choice is set before activation
            // runs its start-up.
            var go = new GameObject("DownloadMgr");
            go.SetActive(false);
            var m = go.AddComponent<DownloadMgr>();
            m.下载地址 = d;
            Clear();
            go.SetActive(true);
            Assert.Same(m, DownloadMgr.Instance);
            // Every choice must make this manager the Instance and log exactly this one line.
            Assert.Equal("你现在链接的下载ip是http://apk/", Assert.Single(log));
        }
    }

    // The start's logo loads Entrance held until 0.9, then plays its clip, whose end event DisSelf lets the update ask for apk info.
    [Fact]
    public void OpeningLogoHoldsUpdateUntilGone()
    {
        Start();
        var logo = OpenLoad.Instance;
        // One frame after boot the logo's tween is still off; it turns on when LoadEnd runs.
        Engine.Step();
        Assert.False(logo.Opentween.enabled);
        TestEnv.Until(() => logo.Opentween.enabled, "LoadEnd");
        float shown = Time.time;
        // Entrance has not loaded when the tween starts; it loads one frame later.
        Assert.DoesNotContain("Entrance", scenes);
        Engine.Step();
        Assert.Contains("Entrance", scenes);

        var v = Until(() => UpdateMgr.Instance.vMgr, "Update_UI");
        Assert.True(logo);
        // While the logo exists, the update screen has not started checking and has no apk info.
        Assert.NotEqual("正在检查更新", v.titleText.text);
        Assert.Null(v.apkInfo);
        TestEnv.Until(() => !logo, "DisSelf");
        // The logo must be gone between 3 and 3.1 seconds after its tween started; only then is
        // apk info requested.
        Assert.InRange(Time.time - shown, 3, 3.1);
        Until(() => v.apkInfo, "InitApkInfoVo answered");
    }
}
