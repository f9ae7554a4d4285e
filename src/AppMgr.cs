using UnityEngine;
using UnityEngine.UI;
using LuaFramework;
using System.IO;

[ExecuteInEditMode]
public class AppMgr : MonoBehaviour
{
    private ScreenOrientation CurscreenOrientation;
    public bool Background;
    public bool PutTheLog;
    public bool CloseUpdate;
    public bool TestMode;
    [Tooltip("是否启用lua调试模式,如果为false，会从lua.data文件中读取,开发时设置为勾选状态，打包时候去掉勾选状态")]
    public bool LuaDebugMode;
    [Tooltip("是否启用本地加载资源模式,如果为false，会从AssetBundle文件中读取,如果true,会通过Resources加载")]
    public bool localResourcesLoad;
    [Tooltip("是否启动后台LOG窗口")]
    public bool ShowReporter;
    public int Fps;

    [Header("当前分辨率")]
    public Vector2 Resolution;
    [Header("选择屏幕模式")]
    public Orientation orientation;
    [Header("选择包体模式")]
    public APKMode apkmode;
    public enum APKMode
    {
        无,
        硬盒包
    }
    public string ChannelCode = "100";
    public string ShareChannelCode = "888"; //分享通道号
    public string IOSChannelCode = "101";
    public string IOSShareChannelCode = "102"; //分享通道号

    public enum Orientation
    {
        横屏,
        竖屏
    }
    [HideInInspector] public static string ApkInfoUrl;
    [HideInInspector] public string type = "";

    [Header("选择服务器地址")]
    public IpAdress iplink;
    public enum IpAdress
    {
        开发服,
        内网海英,
        内网范颖懋,
        内网唐康雄,
        内网张子阳,
        正式服,
        预发布服,
    }
    [HideInInspector] public string ApkMode;

    public void initIPAdress()
    {
        type = iplink.ToString();
        switch (iplink)
        {
            case IpAdress.开发服:
                ApkInfoUrl = "http://dev-server.example:6003";
                Debuger.GreenLog("你现在链接的ip是203.0.113.10开发服");
                break;
            case IpAdress.内网海英:
                ApkInfoUrl = "http://192.168.140.24:6003";
                Debuger.GreenLog("你现在链接的ip是192.168.140.24:3003内网-pelronix");
                break;
            case IpAdress.内网范颖懋:
                ApkInfoUrl = "http://lan-server.example:6003";
                Debuger.GreenLog("你现在链接的ip是lan-server.example:3003内网范颖懋");
                break;
            case IpAdress.内网唐康雄:
                ApkInfoUrl = "http://192.168.140.30:6003";
                Debuger.GreenLog("你现在链接的ip是192.168.140.30:3003内网唐康雄");
                break;
            case IpAdress.内网张子阳:
                ApkInfoUrl = "http://192.168.140.33:6003";
                Debuger.GreenLog("你现在链接的ip是192.168.140.33:9001张子阳");
                break;
            case IpAdress.正式服:
                ApkInfoUrl = "http://api.game-server.example";
                Debuger.GreenLog("你现在链接的ip是http://api.game-server.example正式服");
                break;
            case IpAdress.预发布服:
                ApkInfoUrl = "http://203.0.113.20:3003";
                Debuger.GreenLog("你现在链接的ip是203.0.113.20预发布服");
                break;
            default:
                Debuger.GreenLog("你的操作有误！！！！！！！！！！");
                break;
        }
        if (ApkInfoUrl == "")
        {
            Debuger.RedLog("地址错误！");
        }
    }
    private void initApkMode()
    {
        switch (apkmode)
        {
            case APKMode.无:
                Instance.ApkMode = "";
                Debuger.GreenLog("你现在启用的是 正常 模式");
                break;
            case APKMode.硬盒包:
                Instance.ApkMode = "HardBox";
                Debuger.GreenLog("你现在启用的是 硬盒包 模式");
                break;
            default:
                Debuger.RedLog("你的操作有误！");
                break;
        }
    }
    public static AppMgr Instance { get; private set; }

    public void Awake()
    {
        Instance = this;

        Application.runInBackground = Background;

        Application.targetFrameRate = Fps;
        Screen.sleepTimeout = SleepTimeout.NeverSleep; //屏幕常亮

        Debuger.EnableLog = PutTheLog; // 开启日志

        AppConst.LuaDebugMode = LuaDebugMode; //开启lua调试模式

        Input.multiTouchEnabled = false;

        SetResolution(); // 设置适配分辨率
        SetOrientation(); // 设置屏幕模式
    }
    public void Start()
    {
        transform.Find("Reporter").gameObject.SetActive(ShowReporter);
        transform.Find("Reporter").GetComponent<Reporter>().enabled = ShowReporter;
        transform.Find("Reporter").GetComponent<ReporterMessageReceiver>().enabled = ShowReporter;
        initIPAdress();
        initApkMode();
    }
    //检测网络状态
    public static string ReturnNet()
    {
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            return "蜂窝网络";
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            return "WiFi";
        }
        return "NoNetwork";
    }
    /// <summary>
    /// 设置适配分辨率
    /// </summary>
    private void SetResolution()
    {
        CanvasScaler[] Scaler = transform.GetComponentsInChildren<CanvasScaler>();
        foreach (CanvasScaler c in Scaler)
        {
            c.referenceResolution = Resolution;
        }
    }
    /// <summary>
    /// 设置屏幕模式
    /// </summary>
    private void SetOrientation()
    {
        switch (orientation)
        {
            case Orientation.横屏:
                Screen.orientation = ScreenOrientation.LandscapeLeft;
                CurscreenOrientation = ScreenOrientation.LandscapeLeft;
                Screen.autorotateToLandscapeLeft = true;
                Screen.autorotateToLandscapeRight = true;
                Screen.autorotateToPortrait = false;
                Screen.autorotateToPortraitUpsideDown = false;
                break;

            case Orientation.竖屏:
                Screen.orientation = ScreenOrientation.Portrait;
                CurscreenOrientation = ScreenOrientation.Portrait;
                Screen.autorotateToLandscapeLeft = false;
                Screen.autorotateToLandscapeRight = false;
                Screen.autorotateToPortrait = true;
                Screen.autorotateToPortraitUpsideDown = false;
                break;
        }
    }
    public static string GetSystemInfo()
    {
        return SystemInfo.operatingSystem;
    }
    public static string GetApkInfo()
    {
        int TerminalCode = 1;
#if TERMINAL_IOS
        TerminalCode = 1;
#elif TERMINAL_ANDROID
        TerminalCode = 0;
#endif
        return ApkInfoUrl + "/apkInfo" + "?channel=" + ChannelInfo.channelCode + "&terminal=" + TerminalCode + "&" + NumUtil.GT();
    }
    void OnApplicationPause(bool pauseStatus)
    {
        //通知lua应用程序进入前后台
        if (LuaManager.Instance != null)
        {
            LuaManager.Instance.DispatchLuaEvent(Cmd.ONAPPLICATIONPAUSE, pauseStatus, (int)Time.realtimeSinceStartup);
        }
    }
    private void Update()
    {
        if (Screen.orientation != CurscreenOrientation)
        {
            SetOrientation();
        }
    }
    public void QuitGame()
    {
        Application.Quit();
    }
    /// <summary>
    /// 重新加载游戏
    /// </summary>
    public void ReloadGame()
    {
        EventDispatcher.Dispatch(Cmd.START_UPDATE_INIT);
    }
    /// <summary>
    /// 清除游戏资源目录
    /// </summary>
    public void ClearDataPath()
    {
        if (Directory.Exists(GameSetting.DataPath))
        {
            Directory.Delete(GameSetting.DataPath, true);
            Directory.CreateDirectory(GameSetting.DataPath);
        }
    }
}
