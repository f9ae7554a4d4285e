using UnityEngine;

/// <summary>
/// Paths: the writable data folder and the read-only streaming assets.
/// </summary>
public static class GameSetting
{
    public static string DataPath { get { return Application.persistentDataPath + "/"; } }
    public static string LuaPatchFolder { get { return DataPath + "luaPatch/"; } }

    public static string WWWStreamingPath() { return "file://" + Application.streamingAssetsPath + "/"; }
    public static string AppStreamingPath() { return Application.streamingAssetsPath + "/"; }
}
