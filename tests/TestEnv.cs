using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Puts the engine stand-in back to a fresh start for each test: no objects, no listeners, the
/// repository's Assets/ and an empty data folder.
/// </summary>
public static class TestEnv
{
    public static readonly string Repo = FindRepo();
    public static string Assets => Path.Combine(Repo, "Assets");

    static string FindRepo()
    {
        string d = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(d, "Assets", "Resources"))) d = Path.GetDirectoryName(d);
        return d;
    }

    /// <summary>Resets everything and gives a new, empty data folder (returned).</summary>
    public static string Reset()
    {
        Engine.Reset();
        var listeners = (Dictionary<string, Delegate>)typeof(EventDispatcher).GetField("listeners", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        listeners.Clear();
        typeof(Dark.WindowsConfig).GetField("windows", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Engine.AssetsPath = Assets;
        string data = Path.Combine(Path.GetTempPath(), "gc-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Application.persistentDataPath = data;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        PlayerPrefs.Reload();
        AppMgr.ApkInfoUrl = null; // a test that chose a fixed server leaves nothing behind to call
        AndroidJavaObject.Reset();
        io.openinstall.unity.OpenInstall.Reset();
        return data;
    }

    /// <summary>Resets and lays out the boot scene as the start does, with AppMgr settings "Field=value".</summary>
    public static GameObject Boot(string serverUrl, params string[] settings)
    {
        Reset();
        return Player.Program.LayOutBootScene(serverUrl, settings);
    }

    /// <summary>Steps the given number of frames of 1/30 s.</summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Step(1f / 30);
    }

    /// <summary>
    /// Steps frames (1/30 s each, about real time, since file and HTTP reads run on other threads)
    /// until the condition holds; fails the test when it does not within the given seconds.
    /// </summary>
    public static void Until(Func<bool> condition, string what, float seconds = 15)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) throw new Xunit.Sdk.XunitException("never happened: " + what);
            Engine.Step(1f / 30);
            System.Threading.Thread.Sleep(5);
        }
    }
}
