/*
 * Loads the version file once START_VERSION_INIT arrives: Awake registers the listener, a
 * coroutine fetches the file with UnityWebRequest, and JsonUtility fills StreamVersion before
 * INIT_VERSION_FINISH goes out. On a read error only a log line is written, so no finish event
 * follows.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Reads the version file (Version.json; a copy in the data folder wins over StreamingAssets) on
/// START_VERSION_INIT, then dispatches INIT_VERSION_FINISH.
/// </summary>
public class ConfigModel : MonoBehaviour
{
    [Serializable]
    public class VersionInfo
    {
        public string CurrentVersion;
        public string ResVersion;
    }

    public const string VersionFile = "Version.json";

    public static ConfigModel Instance { get; private set; }

    /// <summary>
    /// Its fields stay null until a load succeeds.
    /// </summary>
    public VersionInfo StreamVersion = new VersionInfo();

    void Awake()
    {
        Instance = this;
        EventDispatcher.AddEventListener(Cmd.START_VERSION_INIT, InitVersion);
    }

    void InitVersion()
    {
        StartCoroutine(LoadVersion());
    }

    IEnumerator LoadVersion()
    {
        string url = File.Exists(GameSetting.DataPath + VersionFile)
            ? "file://" + GameSetting.DataPath + VersionFile
            : GameSetting.WWWStreamingPath() + VersionFile;
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (string.IsNullOrEmpty(www.error))
        {
            StreamVersion = JsonUtility.FromJson<VersionInfo>(www.downloadHandler.text);
            EventDispatcher.Dispatch(Cmd.INIT_VERSION_FINISH);
        }
        else
        {
            Debuger.LogError("[版本文件读取错误]：" + www.error + url);
        }
        www.Dispose();
    }
}
