// Stand-in for Tencent Bugly's Unity agent (BuglyAgent, crash reports), written from this project's callers.
public static class BuglyAgent
{
    public static bool DebugMode;
    public static string Channel;
    public static string Version;
    public static string User;
    public static long Delay;
    public static string AppId;
    public static bool ExceptionHandlerEnabled;

    public static void ConfigDebugMode(bool enable)
    {
        DebugMode = enable;
    }

    public static void ConfigDefault(string channel, string version, string user, long delay)
    {
        Channel = channel;
        Version = version;
        User = user;
        Delay = delay;
    }

    /// <summary>
    /// Only records the id; Bugly's agent starts its native crash reporter here.
    /// </summary>
    public static void InitWithAppId(string appId)
    {
        AppId = appId;
    }

    public static void EnableExceptionHandler()
    {
        ExceptionHandlerEnabled = true;
    }
}
