/*
 * Integration tests for the client's start-up, resource manager, scene manager and window manager,
 * run against a local UpdateServer that each test instance starts and stops. Each test calls Boot,
 * which starts the client through TestEnv.Boot, writes override files into a temporary copy of the
 * assets folder or into the persistent data folder, and waits until the Main scene exists. The
 * constructor hooks Debug.LogMessage into a list, so assertions can check log text and "Lua event"
 * lines. Zip, Pf, Ab and Cfg build bundle archives, prefab JSON, bundle index XML and scene config
 * text for those overrides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Window script used in the prefab that the tests build. It records each lifecycle call with its
/// parameter. OnShow also records the CanvasGroup alpha, so a test can tell whether Show ran after
/// the fade.
/// </summary>
public class ProbeWin : UIBase
{
    /// <summary>
    /// Entries are kept in call order: "create p" first, then "show p alpha" once the window has
    /// faded in.
    /// </summary>
    public readonly List<string> Calls = new List<string>();
    protected override void OnCreate(object p) => Calls.Add("create " + p);
    protected override void OnShow(object p) => Calls.Add("show " + p + " " + GetComponent<CanvasGroup>().alpha);
}

public class SceneWindowTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own server, started in the
    /// constructor and stopped in Dispose.
    /// </summary>
    readonly UpdateServer srv = new UpdateServer(Path.Combine(TestEnv.Assets, "Server"), 0);
    /// <summary>
    /// Every message and log type raised while this test instance lives, searched by Logged and by
    /// direct Contains checks.
    /// </summary>
    readonly List<(string m, LogType t)> log = new List<(string, LogType)>();
    readonly Action<string, LogType> hook;

    public SceneWindowTests()
    {
        srv.Start();
        // The delegate is kept in a field so Dispose can remove the same instance; otherwise later
        // tests would keep adding to a list nobody reads.
        Debug.LogMessage += hook = (m, t) => log.Add((m, t));
    }

    public void Dispose()
    {
        srv.Stop();
        Debug.LogMessage -= hook;
        // Undoes the value of 2 that ResMgrLoadsCachesAndReleases sets, so tests that run later
        // see the real core count.
        SystemInfo.processorCount = Environment.ProcessorCount;
    }

    /// <summary>
    /// Takes name/text pairs: Zip("gem.prefab", Pf("Gem")) makes one entry. An odd argument count
    /// throws on nameText[i + 1].
    /// </summary>
    static byte[] Zip(params string[] nameText)
    {
        var ms = new MemoryStream();
        // Disposing the archive writes the zip directory into ms; ToArray still works after the
        // MemoryStream has been closed.
        using (var z = new ZipArchive(ms, ZipArchiveMode.Create))
            for (int i = 0; i < nameText.Length; i += 2)
                using (var s = z.CreateEntry(nameText[i]).Open()) { var b = Encoding.UTF8.GetBytes(nameText[i + 1]); s.Write(b, 0, b.Length); }
        return ms.ToArray();
    }

    /// <summary>
    /// Names are not escaped. Pf("X", "ProbeWin") gives
    /// {"name":"X","rect":true,"components":[{"type":"ProbeWin"}]}.
    /// </summary>
    static string Pf(string name, string comp = null) => "{\"name\":\"" + name + "\",\"rect\":true" + (comp == null ? "" : ",\"components\":[{\"type\":\"" + comp + "\"}]") + "}";
    /// <summary>
    /// Each row is "file extension bundle" split on spaces, so "Gem .prefab a2" becomes &lt;Asset
    /// fileName="Gem" extend=".prefab" AbName="a2"/&gt;.
    /// </summary>
    static string Ab(params string[] rows) => "<Root>" + string.Concat(rows.Select(r => r.Split(' ')).Select(p => $"<Asset fileName=\"{p[0]}\" extend=\"{p[1]}\" AbName=\"{p[2]}\"/>")) + "</Root>";
    /// <summary>
    /// Always includes the Main group with the SceneRes key. groups is added after a comma, so it
    /// must hold at least one group object.
    /// </summary>
    static string Cfg(string groups) => "{\"resources\":[{\"name\":\"SceneRes\",\"path\":\"Scene\",\"isResourcesPath\":true},{\"name\":\"Gem\"}],\"groups\":[{\"sceneName\":\"Main\",\"isShowWait\":true,\"keys\":[\"SceneRes\"]}," + groups + "]}";
    /// <summary>
    /// Prefix match over every message captured so far in this test.
    /// </summary>
    bool Logged(string start) => log.Any(l => l.m.StartsWith(start));

    // Boots as the start does (files "@x" go to a copy of Assets, others to the data folder; null content deletes) until Lua's GotoScene("Main") is done.
    void Boot(params (string name, object content)[] files)
    {
        // The client is booted before the files are written; TestEnv.Until below is what lets the
        // start continue.
        TestEnv.Boot(srv.Url);
        // A new folder per call, so overrides from one Boot never reach another.
        string assets = Path.Combine(Path.GetTempPath(), "gc-assets-" + Guid.NewGuid().ToString("N"));
        // The whole Assets tree is copied only when an '@' file is given; the loop below then
        // overwrites or deletes single files in that copy.
        if (files.Any(f => f.name[0] == '@'))
            foreach (string f in Directory.GetFiles(TestEnv.Assets, "*", SearchOption.AllDirectories))
                Put(assets + f.Substring(TestEnv.Assets.Length), File.ReadAllBytes(f));
        foreach (var f in files)
        {
            // The '@' is stripped from the name, and the rest is taken as relative to the copied
            // folder.
            string path = f.name[0] == '@' ? Path.Combine(assets, f.name.Substring(1)) : Path.Combine(Application.persistentDataPath, f.name);
            // A null content removes the copied or existing file, so the client sees it as
            // missing.
            if (f.content == null) File.Delete(path);
            else Put(path, f.content as byte[] ?? Encoding.UTF8.GetBytes((string)f.content));
        }
        // The copy exists only if something was written under it, so a Boot without '@' files
        // leaves AssetsPath unchanged.
        if (Directory.Exists(assets)) Engine.AssetsPath = assets;
        // Waits until the active scene has built its object, with a limit of 60.
        TestEnv.Until(() => SceneMgr.Instance.GetActiveScene()?.CurScene != null, "Main scene", 60);
    }

    static void Put(string path, byte[] data)
    {
        // File.WriteAllBytes does not create missing folders, so the parent path is created first.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
    }

    // ResMgr loads Resources and bundle entries (data folder first), queues async bundles, caches and releases.
    [Fact]
    public void ResMgrLoadsCachesAndReleases()
    {
        // With three bundle loads queued, the test expects two to start on the first step and the
        // third only later.
        SystemInfo.processorCount = 2;
        // Cap differs from Box only in the case of IsResources ("True"), and the test expects
        // loading Cap to give null.
        string rows = File.ReadAllText(Path.Combine(TestEnv.Assets, "Resources/ResPathInfo.xml")).Replace("</Root>", "<Asset Path=\"T\" Flie=\"Box\" IsResources=\"true\"/><Asset Path=\"T\" Flie=\"Cap\" IsResources=\"True\"/></Root>");
        // Bundle a1 exists in StreamingAssets with an "Old" Hero and in the data folder with
        // "Hero". Expecting "Hero" shows the data folder wins. Bad points to bundle a5, which has
        // no file.
        Boot(("@Resources/ResPathInfo.xml", rows), ("@Resources/T/Box.prefab", Pf("Box")), ("@Resources/T/Cap.prefab", Pf("Cap")),
            ("@StreamingAssets/AbPathInfo.xml", Ab("Hero .prefab a1", "Icons .spriteatlas a1", "Gem .prefab a2", "Ice .prefab a3", "Orb .prefab a4", "Bad .prefab a5")),
            ("@StreamingAssets/Android/a1", Zip("hero.prefab", Pf("Old"), "icons.spriteatlas", "")),
            ("@StreamingAssets/Android/a2", Zip("gem.prefab", Pf("Gem"))), ("@StreamingAssets/Android/a3", Zip("ice.prefab", Pf("Ice"))),
            ("@StreamingAssets/Android/a4", Zip("orb.prefab", Pf("Orb"))), ("Android/a1", Zip("hero.prefab", Pf("Hero"), "icons.spriteatlas", "")));
        var rm = ResMgr.Instance;
        var got = new Dictionary<string, object>();
        Func<string, Action<object>> into = k => o => got[k] = o;
        Func<string, UnityEngine.Object> obj = k => (UnityEngine.Object)got[k];
        // Resources entries answer at once: Box arrives before the next assert without any engine
        // step.
        rm.Load("Box", into("box"));
        rm.Load("Cap", into("cap"));
        rm.Load("Nope", into("nope"));
        // A false fourth argument makes the bundle load synchronous, so Orb is already there at
        // the assert.
        rm.Load("Orb", into("orb"), null, false);
        Assert.Equal("Box", obj("box").name);
        Assert.Equal("Orb", obj("orb").name);
        Assert.True(got["cap"] == null && got["nope"] == null);

        // Counts the log lines that open with this prefix, one per async bundle load that has
        // started.
        Func<int> started = () => log.Count(l => l.m.StartsWith("异步加载资源地址是"));
        rm.Load("Hero", into("hero"));
        rm.Load("Gem", into("gem"));
        rm.Load("Ice", into("ice"));
        Engine.Step();
        Assert.Equal(2, started());
        // Seven keys expected: box, cap, nope, orb, hero, gem and ice.
        TestEnv.Until(() => got.Count == 7, "async bundle loads");
        Assert.Equal(3, started());
        Assert.Equal("Hero", obj("hero").name);
        // A second load of a cached asset calls back at once with the same object.
        rm.Load("Hero", into("again"));
        Assert.Same(got["hero"], got["again"]);
        rm.LoadAtlas("Icons", into("atlas"), true, true);
        Assert.IsType<UnityEngine.U2D.SpriteAtlas>(got["atlas"]);

        // After the release, Gem and Orb are destroyed (Unity's == null is true for destroyed
        // objects) while Hero stays. The log shows Hero was still processed, but neither the Icons
        // atlas nor bundle a1 was released.
        rm.PushUnLoadAsset();
        rm.ReleaseAsset();
        Assert.True(obj("gem") == null && obj("orb") == null && obj("hero") != null);
        Assert.True(Logged("释放资源：Hero") && !Logged("释放资源：Icons") && !Logged("释放AB：a1"));
        got.Remove("atlas");
        // The atlas comes back at once, but Gem's bundle was released, so its reload is async and
        // gem2 only appears later.
        rm.LoadAtlas("Icons", into("atlas"));
        rm.Load("Gem", into("gem2"));
        Assert.True(obj("atlas") != null && !got.ContainsKey("gem2"));
        TestEnv.Until(() => got.ContainsKey("gem2"), "Gem reloaded");
        // For a bundle with no file, the sync load calls back with null at once, while the async
        // load reports null only after a delay.
        rm.Load("Bad", into("bad"), null, false);
        rm.Load("Bad", into("bad2"));
        Assert.True(got.ContainsKey("bad") && got["bad"] == null);
        TestEnv.Until(() => got.ContainsKey("bad2"), "missing bundle reported");
        Assert.Null(got["bad2"]);

        // After a forced release, Hero is destroyed and Icons loaded through Load gives null. Box
        // from Resources still loads, and both the scene group config and SentiWords read as null.
        rm.ForceReleaseRes();
        rm.Load("Icons", into("atlas"));
        rm.Load("Box", into("box"));
        Assert.True(got["atlas"] == null && obj("hero") == null && obj("box") != null);
        Assert.True(rm.GetSceneGroupCfg("Main") == null && rm.SentiWords == null);
    }

    // From the start Lua's GotoScene("Main") builds Main (its bar and a group from bundles); a bundle scene then loads with the bar and replaces it.
    [Fact]
    public void GotoSceneLoadsGroupsAndReplacesScene()
    {
        string res = Path.Combine(TestEnv.Assets, "Resources");
        // The config from the data folder gives Main the keys SceneRes and Ice, and Far the keys
        // SceneRes and Gem. Both new names are added to the resources list.
        Boot(("SceneConfig.json", Cfg("{\"sceneName\":\"Far\",\"isShowWait\":true,\"keys\":[\"SceneRes\",\"Gem\"]}").Replace("[\"SceneRes\"]", "[\"SceneRes\",\"Ice\"]").Replace("{\"name\":\"Gem\"}", "{\"name\":\"Gem\"},{\"name\":\"Ice\"}")),
            ("@Resources/ResPathInfo.xml", File.ReadAllText(Path.Combine(res, "ResPathInfo.xml")).Replace("<Asset Path=\"UI\" Flie=\"LoadingSlider\" IsResources=\"true\"/>", "")),
            ("AbPathInfo.xml", Ab("Gem .spriteatlas a2", "Far .prefab a2", "Ice .spriteatlas a3", "LoadingSlider .prefab ui")), ("Android/a2", Zip("Gem.spriteatlas", "", "far.prefab", Pf("Far"))),
            ("Android/a3", Zip("ice.spriteatlas", "")), ("Android/ui", Zip("loadingslider.prefab", File.ReadAllText(Path.Combine(res, "UI/LoadingSlider.prefab")))));
        var sm = SceneMgr.Instance;
        // Main is the first child of SceneHolder, and the loading bar is the first child of the
        // loader.
        GameObject main = sm.SceneHolder.GetChild(0).gameObject, bar = sm.Loader.transform.GetChild(0).gameObject;
        Func<string> text = () => bar.transform.Find("Process").GetComponent<Text>().text;
        Func<float> max = () => bar.transform.Find("Slider").GetComponent<Slider>().maxValue;
        Assert.Equal(("Main", 1), (main.name, sm.SceneHolder.childCount));
        Assert.True(Logged("Lua event:\tLOAD_SCENE_FINISH_CALLLUA\tMain"));
        Assert.Equal(("100.00%", 3f, false), (text(), max(), bar.activeSelf));

        // The tip stays open until the scene switch, which the assert at the end of the switch
        // shows has closed it.
        WindowManager.Instance.ShowTips("tip", 100);
        sm.GotoScene("Far");
        // The bar starts at 33.33%, which is 1 of 3 steps done, as soon as loading begins.
        Assert.Equal(("33.33%", 3f, true), (text(), max(), bar.activeSelf));
        // A second GotoScene during a load does not replace Far. Escape pressed while loading does
        // not raise the KEYDOWN_ESCSSCENE Lua event.
        sm.GotoScene("Entrance");
        Input.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.True(sm.IsScene("Far") && sm.HasSceneLoading && !Logged("Lua event:\tKEYDOWN_ESCSSCENE"));
        TestEnv.Until(() => sm.GetActiveScene().CurScene != null, "Far scene");
        // One more step so the Destroy of the old Main object takes effect before the checks.
        Engine.Step();
        Assert.Equal("Far", sm.SceneHolder.GetChild(0).name);
        Assert.True(main == null && sm.SceneHolder.childCount == 1 && !WindowManager.Instance.CurWindowIsOpen("DialogUI"));
        Assert.True(Logged("Lua event:\tLOAD_SCENE_DESTROY\tMain") && Logged("Lua event:\tLOAD_SCENE_FINISH_CALLLUA\tFar"));
        Assert.Equal(("100.00%", false), (text(), bar.activeSelf));
        Assert.True(sm.GetScene("Main") == null && sm.GetScene("Far") == sm.GetActiveScene() && !sm.IsScene("Main"));
        Assert.IsType<UnityEngine.U2D.SpriteAtlas>(sm.GetActiveScene().GetScenemResbyGroups("Gem"));
        GameObject far = sm.GetActiveScene().CurScene;
        // Entering Far again logs its finish event a second time but keeps the same scene object
        // and adds no second child.
        sm.GetActiveScene().Enter(null);
        TestEnv.Until(() => log.Count(l => l.m.StartsWith("Lua event:\tLOAD_SCENE_FINISH_CALLLUA\tFar")) == 2, "Far entered again");
        Engine.Step();
        Assert.True(sm.SceneHolder.childCount == 1 && sm.GetActiveScene().CurScene == far);
        // Going to the scene that is already active starts no load. Escape then reaches Lua.
        sm.GotoScene("Far");
        Assert.False(sm.HasSceneLoading);
        Input.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.True(Logged("Lua event:\tKEYDOWN_ESCSSCENE"));
    }

    // Empty name, missing prefab, missing group (sockets stop, confirm restarts the update); ClearAllScene; ClearObj.
    [Fact]
    public void SceneFailuresAndClearing()
    {
        // Ghost uses the SceneRes group but has no prefab of its own; Lost uses a key that is
        // missing from the resources list.
        Boot(("SceneConfig.json", Cfg("{\"sceneName\":\"Ghost\",\"keys\":[\"SceneRes\"]},{\"sceneName\":\"Lost\",\"keys\":[\"Nope\"]}")));
        var sm = SceneMgr.Instance;
        var wm = WindowManager.Instance;
        sm.GotoScene("");
        Assert.Contains(("加载的场景名称为空", LogType.Error), log);
        // A missing prefab shows the error dialog and ends the load at once.
        sm.GotoScene("Ghost");
        Assert.False(sm.HasSceneLoading);
        Assert.Equal("加载游戏资源错误，请重新登录", ((DialogUICtrl)wm.GetWindowOBj("DialogUI")).tipText.text);
        wm.CloseWindow("DialogUI");

        // Port 0 on loopback gets a free port. One accepted peer is enough, so the listener is
        // stopped right after.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        ParaSocket.instance.StartConnect("game", "127.0.0.1", ((IPEndPoint)l.LocalEndpoint).Port);
        var peer = l.AcceptSocket();
        l.Stop();
        int restarts = 0;
        EventDispatcher.AddEventListener("START_UPDATE_INIT", () => restarts++);
        // When a group is missing, the client closes its socket. Receive returning 0 means the
        // peer closed the connection, and the 5000 ms timeout turns a hang into an exception.
        sm.GotoScene("Lost");
        peer.ReceiveTimeout = 5000;
        Assert.Equal(0, peer.Receive(new byte[8]));
        Assert.False(sm.HasSceneLoading);
        var dlg = (DialogUICtrl)wm.GetWindowOBj("DialogUI");
        // Confirming the dialog raises START_UPDATE_INIT once, and the start then runs again up to
        // Main.
        dlg.RightButton.OnPointerClick(null);
        Assert.Equal(1, restarts);
        TestEnv.Until(() => sm.IsScene("Main") && sm.GetActiveScene().CurScene != null, "Main after the update restart", 60);

        GameObject main = sm.GetActiveScene().CurScene, bar = sm.Loader.transform.GetChild(0).gameObject;
        // Clears the scene and the loader bar; the step lets Destroy take effect.
        sm.ClearAllScene();
        Engine.Step();
        Assert.True(main == null && bar == null && sm.GetActiveScene() == null && sm.GetScene("Main") == null);
        Assert.True(Logged("Lua event:\tLOAD_SCENE_DESTROY\tMain"));

        // ClearObj empties the scene, window and top window holders but keeps the holders
        // themselves.
        new GameObject("S").transform.SetParent(sm.SceneHolder);
        wm.ShowWindow("DialogUI", 0);
        wm.ShowWindow("DialogUI", 1);
        sm.ClearObj();
        Engine.Step();
        Assert.True(sm.SceneHolder != null && sm.WindowsHolder != null && sm.TopWindowsHolder != null);
        Assert.Equal((0, 0, 0), (sm.SceneHolder.childCount, sm.WindowsHolder.childCount, sm.TopWindowsHolder.childCount));

        // Without SceneConfig the preload still finishes and Main loads with no groups.
        Boot(("@StreamingAssets/SceneConfig.json", null));
        // The first prefix comes from the preload and the second from Main having no group.
        Assert.True(Logged("[预加载资源组配置错误]") && Logged("错误，该场景没有配置文件：Main"));
    }

    // ShowWindow builds the window on its layer (OnCreate, end callback, Show after the fade); close, destroy, close all.
    [Fact]
    public void WindowsShowCloseAndDestroy()
    {
        // This WindowConfig overrides the one in Resources. TestWin is cached and closes on
        // Escape, and its prefab (named X) carries ProbeWin.
        Boot(("@Resources/WindowConfig.json", "{\"windows\":[{\"winName\":\"DialogUI\",\"folder\":\"UI\"},{\"winName\":\"TestWin\",\"folder\":\"UI\",\"isESC\":true,\"IsCache\":true}]}"),
            ("AbPathInfo.xml", Ab("TestWin .prefab ui")), ("Android/ui", Zip("testwin.prefab", Pf("X", "ProbeWin"))));
        var wm = WindowManager.Instance;
        var sm = SceneMgr.Instance;
        wm.CloseAllWindow();
        Assert.False(InputManager.Instance.IsInit);
        // An unknown window name throws rather than being ignored.
        Assert.Throws<NullReferenceException>(() => wm.ShowWindow("Nope", 0));

        var opened = new List<object>();
        EventCenterManager.Instance.AddListener("OpenWindows", opened.Add);
        string atEnd = null;
        // Layer 1 goes to TopWindowsHolder. The end callback records the calls so far and
        // GetCurOpenUI at that moment.
        wm.ShowWindow("TestWin", 1, "args", false, false, () => atEnd = string.Join(",", ((ProbeWin)wm.GetWindowOBj("TestWin")).Calls) + " " + wm.GetCurOpenUI());
        TestEnv.Until(() => atEnd != null, "window built");
        var win = (ProbeWin)wm.GetWindowOBj("TestWin");
        Assert.Same(sm.TopWindowsHolder, win.transform.parent);
        Assert.Equal(("TestWin", "TestWin", 1, true, "args"), (win.name, win.panelName, win.layerIndex, win.isESC, (string)win.Parameter));
        // By the end callback only OnCreate has run, and GetCurOpenUI is already true.
        Assert.Equal("create args True", atEnd);
        Assert.Equal(new object[] { "TestWin" }, opened);
        Assert.True(wm.CurWinIsLoad("TestWin") && !wm.CurWinIsLoad("Nope") && wm.CurWindowIsOpen("TestWin"));
        // 0.1 s is not enough for the fade, so Show has not run yet. When it does, the alpha is 1.
        Engine.Step(0.1f);
        Assert.Single(win.Calls);
        TestEnv.Until(() => win.Calls.Count == 2, "Show after the fade");
        Assert.Equal("show args 1", win.Calls[1]);

        wm.ShowWindow("DialogUI", 7);
        var dlg = wm.GetWindowOBj("DialogUI");
        // Layer 7 is expected to fall back to WindowsHolder with layerIndex 0.
        Assert.Equal((sm.WindowsHolder, 0), (dlg.transform.parent, dlg.layerIndex));
        wm.CloseWindow("TestWin");
        Engine.Step();
        // Closing cached TestWin destroys the object but keeps its "UI/TestWin" pool entry.
        // Closing DialogUI, which is not cached, removes its entry.
        Assert.True(!wm.CurWindowIsOpen("TestWin") && win == null && wm.GetCurOpenUI() && ResManager.Pool.ContainsKey("UI/TestWin"));
        wm.CloseWindow("DialogUI");
        Engine.Step();
        Assert.True(dlg == null && !wm.GetCurOpenUI() && !ResManager.Pool.ContainsKey("UI/DialogUI"));

        wm.ShowWindow("DialogUI", 0);
        dlg = wm.GetWindowOBj("DialogUI");
        // DestroyWindow drops the pool entry. Once LoadPrefabByDir has added the entry again,
        // destroying the already destroyed reference leaves it in place.
        wm.DestroyWindow(dlg);
        Assert.False(ResManager.Pool.ContainsKey("UI/DialogUI"));
        ResManager.LoadPrefabByDir("UI", "DialogUI", p => { });
        wm.DestroyWindow(dlg);
        Assert.True(ResManager.Pool.ContainsKey("UI/DialogUI"));

        wm.ShowWindow("TestWin", 1);
        // CloseAllWindow empties the top layer but keeps the cached TestWin prefab in the pool.
        wm.CloseAllWindow();
        Engine.Step();
        Assert.True(!wm.CurWindowIsOpen("TestWin") && !wm.CurWindowIsOpen("DialogUI") && !wm.GetCurOpenUI());
        Assert.True(sm.TopWindowsHolder.childCount == 0 && ResManager.Pool.ContainsKey("UI/TestWin"));
    }

    // Dialogs show text, labels and buttons; confirm closes then calls back; tips close after their time.
    [Fact]
    public void DialogsAndTips()
    {
        Boot();
        var wm = WindowManager.Instance;
        Func<DialogUICtrl> dialog = () => (DialogUICtrl)wm.GetWindowOBj("DialogUI");
        bool? openAtConfirm = null;
        int cancels = 0;
        string wide = new string('w', 50);
        // The wide cancel label is 50 characters long; with it, the test expects widths of 350 for
        // the right button and 420 for the left.
        wm.ShowDialog("hello", () => openAtConfirm = wm.CurWindowIsOpen("DialogUI"), () => cancels++, "OK", wide);
        var d = dialog();
        Assert.Equal(("hello", "OK", wide), (d.tipText.text, d.ConfirmName.text, d.CancelName.text));
        Assert.True(d.LeftButton.gameObject.activeSelf && d.RightButton.gameObject.activeSelf && !d.CloseBtn.gameObject.activeSelf);
        Assert.Equal((350f, 420f), (d.RightButton.GetComponent<RectTransform>().sizeDelta.x, d.LeftButton.GetComponent<RectTransform>().sizeDelta.x));
        // The right button confirms. The dialog is already closed when the confirm callback runs,
        // and cancel is never called.
        d.RightButton.OnPointerClick(null);
        Assert.Equal((false, 0), (openAtConfirm, cancels));
        Engine.Step();
        Assert.True(d == null);

        // A warning dialog shows only the right button.
        wm.ShowWaringDialog("careful");
        d = dialog();
        Assert.Equal("careful", d.tipText.text);
        Assert.True(!d.LeftButton.gameObject.activeSelf && d.RightButton.gameObject.activeSelf);
        d.RightButton.OnPointerClick(null);
        Assert.False(wm.CurWindowIsOpen("DialogUI"));

        wm.ShowTips("tip", 0.5f);
        var tip = dialog();
        Assert.True(tip.tipText.text == "tip" && !tip.CloseBtn.gameObject.activeSelf);
        // At 0.4 of a 0.5 tip, a new dialog does not close the tip. After another 0.2 the tip is
        // destroyed, and dialog() then returns the new dialog.
        Engine.Step(0.4f);
        bool confirmed = false;
        wm.ShowDialog("sure?", () => confirmed = true, () => { });
        Assert.True(tip.IsOpen);
        Engine.Step(0.2f);
        Assert.True(tip == null);
        dialog().RightButton.OnPointerClick(null);
        Assert.True(confirmed && !wm.CurWindowIsOpen("DialogUI"));
    }
}
