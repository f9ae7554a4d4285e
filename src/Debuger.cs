using UnityEngine;

/// <summary>
/// Log front end: every line goes to the console; while EnableLog is on it is also written to the
/// file log, which is started (Logger.InitStartLog) the first time logging is switched on.
/// </summary>
public static class Debuger
{
    static bool enableLog, logStarted, writing;

    public static bool EnableLog
    {
        get { return enableLog; }
        set
        {
            if (value && !logStarted)
            {
                logStarted = true;
                global::Logger.InitStartLog();
            }
            enableLog = value;
        }
    }

    public static void Log(object msg) { Debug.Log(msg); ToFile(msg); }
    public static void LogError(object msg) { Debug.LogError(msg); ToFile(msg); }
    public static void LogWarning(object msg) { Debug.LogWarning(msg); ToFile(msg); }
    public static void GreenLog(object msg) { Log(msg); }
    public static void RedLog(object msg) { Log(msg); }
    public static void YelloLog(object msg) { Log(msg); }
    public static void LogJH(object msg) { Log(msg); }
    public static void LogMN(object msg) { Log(msg); }

    static void ToFile(object msg)
    {
        // Logger.WriteLog reports its own failures through LogError; the flag stops that looping.
        if (!enableLog || writing) return;
        writing = true;
        global::Logger.WriteLog(msg + "");
        writing = false;
    }
}
