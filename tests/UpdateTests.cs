/*
 * Drives the update flow end to end against a local UpdateServer that serves a temporary folder
 * holding apkInfo.json, res/VersionList.xml and test files. Each test boots the game with that
 * server's URL and, optionally, a local VersionList in the fresh data folder. It then steps frames
 * until an EventDispatcher event, an Android call recorded by AndroidJavaObject or a dialog
 * appears. It then checks which files landed in the data folder.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class UpdateTests
{
    /// <summary>
    /// Only path and resId vary, and md5 and size are fixed. ("same.txt", 1) gives one File element
    /// with resId="1".
    /// </summary>
    static string List(params (string file, int resId)[] rows) =>
        "<Root>" + string.Concat(rows.Select(r => $"<File file=\"{r.file}\" md5=\"\" size=\"1\" resId=\"{r.resId}\"/>")) + "</Root>";

    /// <summary>
    /// Every served file contains "server " plus its relative path, which tests compare against the
    /// downloaded copy.
    /// </summary>
    static UpdateServer Serve(string version, string list, params string[] files)
    {
        string dir = Path.Combine(Path.GetTempPath(), "gc-srv-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "res"));
        File.WriteAllText(Path.Combine(dir, "apkInfo.json"), "{\"version\":\"" + version + "\",\"apkUrl\":\"game.apk\",\"resUrl\":\"res/\"}");
        File.WriteAllText(Path.Combine(dir, "res", "VersionList.xml"), list);
        foreach (string f in files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, f)));
            File.WriteAllText(Path.Combine(dir, f), "server " + f);
        }
        var s = new UpdateServer(dir, 0);
        s.Start();
        return s;
    }

    static string Boot(string url, string localList = null)
    {
        TestEnv.Boot(url, "LuaDebugMode=true");
        string data = Application.persistentDataPath;
        // Written into the new data folder created by Boot's reset.
        if (localList != null) File.WriteAllText(Path.Combine(data, "VersionList.xml"), localList);
        return data;
    }

    /// <summary>
    /// The counter is read through the returned function. The listener lives until the next reset
    /// clears all listeners.
    /// </summary>
    static Func<int> Count(string ev)
    {
        int n = 0;
        EventDispatcher.AddEventListener(ev, () => n++);
        return () => n;
    }

    /// <summary>
    /// Null while no object named DialogUI exists.
    /// </summary>
    static DialogUICtrl Dialog() => GameObject.Find("DialogUI")?.GetComponent<DialogUICtrl>();

    // Only the file with a higher resId is fetched, the bar fills, then Lua starts.
    [Fact]
    public void ResourceUpdateFetchesOnlyNewerFiles()
    {
        var s = Serve("1.0", List(("a/new.txt", 2), ("same.txt", 1)), "res/a/new.txt", "res/same.txt");
        // Locally a/new.txt has resId 1 against the server's 2, while same.txt matches at 1, so
        // only a/new.txt, under a subfolder, should be fetched.
        string data = Boot(s.Url, List(("a/new.txt", 1), ("same.txt", 1)));
        var lua = Count("START_LUA_INIT");
        string shown = null;
        EventDispatcher.AddEventListener("UPDATE_INIT_FINISH", () => shown = UpdateMgr.Instance.vMgr.UpdateLoadingSlider.value + " " + UpdateMgr.Instance.vMgr.progressText.text);
        TestEnv.Until(() => lua() > 0, "START_LUA_INIT", 5000);
        s.Stop();
        Assert.Equal("server res/a/new.txt", File.ReadAllText(Path.Combine(data, "a/new.txt")));
        Assert.False(File.Exists(Path.Combine(data, "same.txt")));
        // Captured at UPDATE_INIT_FINISH: the slider is full at 1 and the text shows two decimals.
        Assert.Equal("1 100.00%", shown);
        // After the download the local list records the new resId.
        Assert.Contains("resId=\"2\"", File.ReadAllText(Path.Combine(data, "VersionList.xml")));
    }

    // A newer big version fetches the apk and hands its path to the Android side.
    [Fact]
    public void BigVersionDownloadsAndInstallsApk()
    {
        // Version 1.1, where the other servers give 1.0.
        var s = Serve("1.1", List(), "game.apk");
        string data = Boot(s.Url);
        var finish = Count("UPDATE_INIT_FINISH");
        string apk = Path.Combine(data, "game.apk");
        Func<bool> installed = () => AndroidJavaObject.Calls.Any(c => c.Member == "InstallApk" && (string)c.Args[0] == apk);
        TestEnv.Until(installed, "InstallApk", 5000);
        // Thirty more frames confirm that UPDATE_INIT_FINISH is never raised once the apk is
        // handed over.
        TestEnv.Frames(30);
        s.Stop();
        Assert.Equal("server game.apk", File.ReadAllText(apk));
        Assert.Equal(0, finish());
    }

    // Nothing newer on the server: nothing is fetched and the flow goes on.
    [Fact]
    public void NoUpdateGoesStraightOn()
    {
        var s = Serve("1.0", List(("same.txt", 3)), "res/same.txt");
        string data = Boot(s.Url, List(("same.txt", 3)));
        var lua = Count("START_LUA_INIT");
        TestEnv.Until(() => lua() > 0, "START_LUA_INIT", 5000);
        s.Stop();
        // Equal resIds mean no file is downloaded.
        Assert.False(File.Exists(Path.Combine(data, "same.txt")));
        Assert.False(File.Exists(Path.Combine(data, "game.apk")));
    }

    // Server down shows the dialog whose confirm restarts the update; refused storage permission skips downloads with a tip.
    [Fact]
    public void ErrorPathsShowDialogs()
    {
        // Starting and then stopping a server yields a URL that nobody answers.
        var down = new UpdateServer(Path.GetTempPath(), 0);
        down.Start();
        string url = down.Url;
        down.Stop();
        Boot(url);
        var restart = Count("START_UPDATE_INIT");
        var lua = Count("START_LUA_INIT");
        TestEnv.Until(() => WindowManager.Instance.CurWindowIsOpen("DialogUI"), "warning dialog", 5000);
        Assert.Equal(0, lua());
        var s = Serve("1.0", List());
        // Points the restart at a live server.
        AppMgr.ApkInfoUrl = s.Url;
        int before = restart();
        Dialog().RightButton.onClick.Invoke();
        // The confirm button raises START_UPDATE_INIT exactly once, synchronously.
        Assert.Equal(before + 1, restart());
        TestEnv.Until(() => lua() > 0, "START_LUA_INIT after restart", 5000);
        s.Stop();

        s = Serve("1.0", List(("new.txt", 1)), "res/new.txt");
        string data = Boot(s.Url);
        // Switched to Android after boot, with checkPermission answering -1.
        Application.platform = RuntimePlatform.Android;
        AndroidJavaObject.Answers["getPackageManager.checkPermission"] = -1;
        lua = Count("START_LUA_INIT");
        TestEnv.Until(() => AndroidJavaObject.Calls.Any(c => c.Member == "checkPermission" && (string)c.Args[0] == "1"), "permission request", 5000);
        // Feeds "0" back as the permission result once the request is seen.
        SDKMgr.Instance.CheackStorePermission("0");
        TestEnv.Until(() => Dialog() != null, "tip", 100);
        Assert.Equal("请允许储存权限以用于游戏更新", Dialog().tipText.text);
        TestEnv.Until(() => lua() > 0, "START_LUA_INIT without downloads");
        s.Stop();
        // The flow continues to Lua with the tip shown, but new.txt is never downloaded.
        Assert.False(File.Exists(Path.Combine(data, "new.txt")));
    }
}
