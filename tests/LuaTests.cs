/*
 * Tests the Lua side of the game: boot through update and preload to START_LOGIN, C# bindings
 * called from Lua with their error messages, where LuaLoader finds scripts, events and socket
 * packets reaching Lua, and how Lua errors surface. xUnit builds one instance per test, so each
 * test gets its own update server in a temporary folder, serving the project's apkInfo.json and an
 * empty VersionList.xml, plus its own log. The constructor disposes any Lua environment left from
 * an earlier test so the boot makes a new one, and Dispose stops the server, unhooks the log and
 * clears the Lua folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Cyratra;
using GameServer;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using Xunit;

public class LuaTests : IDisposable
{
    /// <summary>
    /// A Main.lua used in place of the game's: each OnEvent call is stored in got as a packed
    /// argument list (name first), and each onSocket call replaces sock with its arguments.
    /// </summary>
    const string Recorder = "got = {} function OnEvent(...) got[#got + 1] = table.pack(...) end function onSocket(...) sock = {...} end return {['1'] = 1}";
    readonly UpdateServer srv;
    readonly List<string> log = new List<string>();
    readonly Action<string, LogType> hook;

    public LuaTests()
    {
        string dir = Dir(("apkInfo.json", File.ReadAllText(Path.Combine(TestEnv.Assets, "Server", "apkInfo.json"))), ("res/VersionList.xml", "<Root></Root>"));
        srv = new UpdateServer(dir, 0);
        srv.Start();
        // Kept in a field so Dispose can remove exactly this handler.
        Debug.LogMessage += hook = (m, t) => log.Add(m);
        LuaManager.luaEnv?.Dispose();
        LuaManager.luaEnv = null;
    }

    public void Dispose()
    {
        srv.Stop();
        Debug.LogMessage -= hook;
        LuaFileUtils.LuaDir = null;
    }

    static string Dir(params (string name, string text)[] files)
    {
        string d = Path.Combine(Path.GetTempPath(), "gc-lua-" + Guid.NewGuid().ToString("N"));
        foreach (var f in files)
        {
            // Creates parent folders so names like "sub/mod.lua" work; the temporary root is
            // returned.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(d, f.name)));
            File.WriteAllText(Path.Combine(d, f.name), f.text);
        }
        return d;
    }

    static byte[] Zip(params (string name, string text)[] files)
    {
        var ms = new MemoryStream();
        // The archive must be disposed before ToArray so its closing records are written; ToArray
        // still works on the closed MemoryStream.
        using (var z = new ZipArchive(ms, ZipArchiveMode.Create))
            foreach (var f in files)
                using (var s = z.CreateEntry(f.name).Open()) s.Write(Encoding.UTF8.GetBytes(f.text), 0, Encoding.UTF8.GetByteCount(f.text));
        return ms.ToArray();
    }

    /// <summary>
    /// First value returned by the chunk; a chunk with no return has no first value, which is why
    /// calls end with "return 0".
    /// </summary>
    static object Lua(string code) => LuaManager.luaEnv.DoString(code)[0];
    /// <summary>
    /// False until a Lua environment exists; otherwise looks for any recorded event whose name
    /// matches.
    /// </summary>
    static bool Got(string ev) => LuaManager.luaEnv != null && (bool)Lua($"for _, e in ipairs(got) do if e[1] == '{ev}' then return true end end return false");
    static string Text(byte[] b) => b == null ? null : Encoding.UTF8.GetString(b);

    // Boots with a recording Main.lua from disk and steps until Lua has START_LOGIN.
    void BootRecorder()
    {
        // sub/mod.lua is there for the require test in LuaErrorsSurface.
        LuaFileUtils.LuaDir = Dir(("Main.lua", Recorder), ("sub/mod.lua", "return 'mod'"));
        TestEnv.Boot(srv.Url);
        TestEnv.Until(() => Got("START_LOGIN"), "START_LOGIN", 3000);
    }

    // The start's boot: update, Lua, preload (bar at 100%), then Lua handles START_LOGIN.
    [Fact]
    public void BootReachesStartLogin()
    {
        TestEnv.Boot(srv.Url);
        string text = null;
        int words = 0;
        // Captures the progress text and sensitive-word count at the moment START_LOGIN is logged,
        // before later steps can change them.
        Debug.LogMessage += (m, t) =>
        {
            if (!m.StartsWith("Lua: START_LOGIN")) return;
            text = UpdateMgr.Instance.vMgr.progressText.text;
            words = ResMgr.Instance.SentiWords.Length;
        };
        TestEnv.Until(() => log.Any(m => m.StartsWith("开始加载场景：Main")), "GotoScene(Main) from Lua", 3000);
        // Each step must be logged, and in this order.
        string[] steps = { "游戏更新完成", "Lua starting", "[LUA脚本]加载完毕", "加载[AB]资源配置列表成功", "加载[敏感词]配置列表成功", "加载[资源组]配置列表成功", "资源加载完毕", "Lua: START_LOGIN", "开始加载场景：Main" };
        var at = steps.Select(s => log.FindIndex(m => m.StartsWith(s))).ToArray();
        Assert.DoesNotContain(-1, at);
        Assert.Equal(at.OrderBy(i => i), at);
        Assert.Equal("100.00%", text);
        Assert.True(words > 0);
    }

    // Wraps called from Lua, and their error paths (arg count, read-only, Unity ==).
    [Fact]
    public void BindingsFromLua()
    {
        BootRecorder();
        string xml = Path.Combine(Dir(("a.xml", "<xml><name>x</name></xml>")), "a.xml");
        // Each r[n] below comes back as element n-1 of the result, so the asserts read one index
        // lower: r[10] is at index 9.
        var r = LuaManager.luaEnv.DoString($"local xml = '{xml}'" + @"
local m, w, r = SceneMgr.Instance, WindowManager.Instance, {}
m.HasSceneLoading = true
r[1] = m.HasSceneLoading
m.HasSceneLoading = false
r[2] = m:IsScene('Nowhere')
r[3] = m:GetActiveScene() == nil
m:GotoScene('Main')
r[4] = w:CurWinIsLoad('DialogUI') and not w:CurWinIsLoad('Nope')
w:ShowWindow('DialogUI', 1, nil, false, false, function() shown = true end)
w:ShowTips('hi')
r[5] = SDKMgr.Instance:GetDeviceName()
r[6] = SDKMgr.Instance:GetTerminal()
r[7] = tonumber(SDKMgr.GetTimeStamp()) > 0
r[8] = XmlToJson.XmlToJsonStr(xml)
r[9] = TMPro.FontStyles.Bold == TMPro.FontStyles.IntToEnum(1) and TMPro.FontStyles.IntToEnum(3) ~= TMPro.FontStyles.Bold
local ok, e = pcall(m.IsScene, m)
r[10] = not ok and e
ok, e = pcall(function() SceneMgr.Instance = nil end)
r[11] = not ok and e
r[12] = SceneMgr.Instance == SceneMgr.Instance and not rawequal(SceneMgr.Instance, SceneMgr.Instance) and SceneMgr.Instance ~= w
ok, e = pcall(function() return SceneMgr.Instance.NoSuchMember end)
r[13] = not ok and e
return table.unpack(r, 1, 13)");
        Assert.Equal(true, r[0]);
        Assert.Equal(false, r[1]);
        Assert.Equal(true, r[2]);
        Assert.Equal(true, r[3]);
        Assert.False(string.IsNullOrEmpty((string)r[4]));
        Assert.Equal(1.0, r[5]);
        Assert.Equal(true, r[6]);
        Assert.Contains("\"name\"", (string)r[7]);
        Assert.Equal(true, r[8]);
        // Calling IsScene without its name argument gives this message, caught by pcall.
        Assert.Contains("invalid arguments to method: SceneMgr.IsScene", (string)r[9]);
        Assert.Contains("Instance", (string)r[10]);
        // Two reads of the same instance compare equal with == yet are not rawequal, so each read
        // yields a new wrapper compared by __eq.
        Assert.Equal(true, r[11]);
        Assert.Contains("field or property NoSuchMember does not exist", (string)r[12]);
        // GotoScene and ShowWindow finish in later frames, so the scene and the window callback
        // are waited for.
        TestEnv.Until(() => SceneMgr.Instance.IsScene("Main") && (bool)Lua("return shown == true"), "Main scene and window callback");
        Assert.True(WindowManager.Instance.CurWindowIsOpen("DialogUI"));
    }

    // LuaLoader: disk, bundles (external first, Resources "lua" else), patches, duplicates, AddBundle, bad bundle.
    [Fact]
    public void LoaderSources()
    {
        BootRecorder();
        // A Resources/lua.bytes zip under a separate assets folder serves as the fallback bundle.
        string data = GameSetting.DataPath, assets = Dir(("Resources/lua.bytes", ""));
        File.WriteAllBytes(Path.Combine(assets, "Resources/lua.bytes"), Zip(("assets/lua/which.lua.bytes", "resources")));
        Engine.AssetsPath = assets;
        // Entries are keyed in lower case with the assets/lua/ prefix and .bytes dropped and
        // slashes made dots, so a/b.lua and a.b.lua collide; the checks show the first one is
        // kept.
        File.WriteAllBytes(data + "lua.unity3d", Zip(("assets/lua/which.lua.bytes", "external"), ("assets/lua/foo/bar.lua.bytes", "bar"),
            ("assets/lua/a/b.lua.bytes", "first"), ("assets/lua/a.b.lua.bytes", "second"), ("assets/lua/main.lua.bytes", "main")));
        Directory.CreateDirectory(data + "luaPatch/p");
        // The patch list names main.lua and p/new.lua, which override or add to the bundle;
        // skip.txt is listed but does not end up as a key.
        File.WriteAllText(GameSetting.LuaPatchFolder + "luaPatch.pls", "main.lua\np/new.lua\nskip.txt\n");
        File.WriteAllText(GameSetting.LuaPatchFolder + "main.lua", "patched");
        File.WriteAllText(GameSetting.LuaPatchFolder + "p/new.lua", "new");
        File.WriteAllText(GameSetting.LuaPatchFolder + "skip.txt", "skip");
        // With debug mode off, scripts come from bundles and patches, not from the Lua folder on
        // disk.
        AppConst.LuaDebugMode = false;
        Func<LuaLoader> load = () =>
        {
            bool done = false;
            var l = new LuaLoader();
            l.AddLuaDataBundle("Lua.unity3d", () => done = true);
            TestEnv.Until(() => done, "lua bundle loaded");
            return l;
        };
        var ld = load();
        Assert.Equal("external", Text(ld.ReadFile("which")));
        // Lookups ignore case and an optional .lua ending: Foo/Bar finds foo.bar.lua.
        Assert.Equal("bar", Text(ld.ReadFile("Foo/Bar")));
        Assert.Equal("first", Text(ld.ReadFile("a/b.lua")));
        Assert.Equal("patched", Text(ld.ReadFile("Main")));
        Assert.Equal("new", Text(ld.ReadFile("p/new")));
        var keys = ((Dictionary<string, byte[]>)typeof(LuaLoader).GetField("luaDataBundle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ld)).Keys;
        Assert.Equal(new[] { "a.b.lua", "foo.bar.lua", "main.lua", "p.new.lua", "which.lua" }, keys.OrderBy(k => k, StringComparer.Ordinal));
        // With the external bundle gone, the same load falls back to the Resources copy.
        File.Delete(data + "lua.unity3d");
        Assert.Equal("resources", Text(load().ReadFile("which")));
        Engine.AssetsPath = TestEnv.Assets;

        Directory.CreateDirectory(data + "lua");
        File.WriteAllBytes(data + "lua/lua_common.unity3d", Zip(("assets/lua/common/x.lua.bytes", "common")));
        LuaFileUtils.LuaDir = Dir(("Foo/Bar.lua", "disk"));
        // With debug mode on, the disk folder answers first; beZip then lets the added common
        // bundle answer.
        AppConst.LuaDebugMode = true;
        ld = new LuaLoader();
        ld.AddBundle("lua/lua_common.unity3d");
        Assert.Equal("disk", Text(ld.ReadFile("Foo/Bar")));
        ld.beZip = true;
        Assert.Equal("common", Text(ld.ReadFile("common/x")));
        // A bundle that is not a zip must be ignored by AddBundle without throwing.
        File.WriteAllText(data + "lua/bad.unity3d", "not a zip");
        ld.AddBundle("lua/bad.unity3d");

        AppConst.LuaDebugMode = false;
        // A broken main bundle instead opens a warning dialog and never calls the done callback.
        File.WriteAllText(data + "lua.unity3d", "not a zip");
        bool called = false;
        new LuaLoader().AddLuaDataBundle("lua.unity3d", () => called = true);
        TestEnv.Until(() => WindowManager.Instance.CurWindowIsOpen("DialogUI"), "warning dialog");
        Assert.False(called);
    }

    // C# events reach Lua OnEvent (pause, Esc unless loading, scene finished) and packets reach onSocket.
    [Fact]
    public void EventsReachLua()
    {
        BootRecorder();
        Engine.ApplicationPause(true);
        // The pause event carries the pause flag and an integer as its second and third values.
        Assert.Equal(true, Lua("local e = got[#got] return e[1] == 'ONAPPLICATIONPAUSE' and e[2] == true and math.type(e[3]) == 'integer'"));
        Lua("got = {} return 0");
        // Escape is ignored while a scene is loading and dispatched once loading is off.
        SceneMgr.Instance.HasSceneLoading = true;
        Input.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.False(Got("KEYDOWN_ESCSSCENE"));
        SceneMgr.Instance.HasSceneLoading = false;
        Input.PressKey(KeyCode.Escape);
        Engine.Step();
        Assert.True(Got("KEYDOWN_ESCSSCENE"));
        // The registry size must not change over 1000 dispatches, so dispatching leaves no
        // references behind in Lua.
        const string registrySize = "local n = 0 for _ in pairs(debug.getregistry()) do n = n + 1 end return n";
        object before = Lua(registrySize);
        for (int i = 0; i < 1000; i++) LuaManager.Instance.DispatchLuaEvent("PING");
        Assert.Equal(before, Lua(registrySize));
        SceneMgr.Instance.GotoScene("Main");
        TestEnv.Until(() => Got("LOAD_SCENE_FINISH_CALLLUA"), "LOAD_SCENE_FINISH_CALLLUA");
        var scene = Lua("for _, e in ipairs(got) do if e[1] == 'LOAD_SCENE_FINISH_CALLLUA' then return e[2] end end");
        // The scene passed to Lua must be the same object as the active scene's CurScene.
        Assert.Same(SceneMgr.Instance.GetActiveScene().CurScene, scene);
        // The command id reaches Lua as a string, and the payload, including 0 and 255 bytes, as a
        // raw Lua string, followed by the socket name.
        var p = new SocketPackage(1001);
        p.addProtobuf(new byte[] { 1, 2, 0, 255 });
        new SocketStatu("game").Decode(p.buffer);
        Assert.Equal(true, Lua("return sock[1] == '1001' and sock[2] == '\\1\\2\\0\\255' and sock[3] == 'game'"));
    }

    // Lua failures surface: bound C# exceptions are pcall-able, OnEvent errors are logged, an onSocket error opens the dialog.
    [Fact]
    public void LuaErrorsSurface()
    {
        BootRecorder();
        // A dotted module name is resolved to sub/mod.lua in the Lua folder.
        Assert.Equal("mod", Lua("return require 'sub.mod'"));
        // An unknown window fails with a NullReferenceException that Lua can catch with pcall, and
        // a wrong third argument type is reported as a bad argument.
        Assert.Contains("NullReferenceException", (string)Lua("local w = WindowManager.Instance return select(2, pcall(w.ShowWindow, w, 'Nope', 1))"));
        Assert.Contains("bad argument #3", (string)Lua("local w = WindowManager.Instance return select(2, pcall(w.ShowWindow, w, 'DialogUI', 'x'))"));
        // Replaces the recorder's handlers with ones that always fail.
        Lua("function OnEvent() error('boom') end function onSocket() error('bad packet') end return 0");
        Engine.ApplicationPause(false);
        // An OnEvent error is logged with the event name and does not propagate to the caller.
        Assert.Contains(log, m => m.Contains("Lua OnEvent ONAPPLICATIONPAUSE") && m.Contains("boom"));
        // Calling onSocket directly from C# throws the Lua error, whereas a packet decode catches
        // it and opens the dialog, logging the command id.
        Assert.Throws<LuaException>(() => LuaManager.Instance.CallFunction("onSocket", new object[0]));
        var p = new SocketPackage(7);
        p.addProtobuf(new byte[0]);
        new SocketStatu("game").Decode(p.buffer);
        TestEnv.Until(() => WindowManager.Instance.CurWindowIsOpen("DialogUI"), "error dialog");
        Assert.Contains(log, m => m.Contains("cmdId:7") && m.Contains("bad packet"));
    }
}
