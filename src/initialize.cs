/*
 * Boots the game: Awake keeps this object across scene loads, subscribes to two completion events
 * and adds manager components, some on new children and some on itself. Start initializes the SDK
 * and dispatches the version and SDK start events. The chain then runs through events.
 * INIT_VERSION_FINISH resets saved credentials on a version change, loads the main scene and
 * dispatches START_RES_INIT. ResMgr answers that by building its Resources table and dispatching
 * INIT_IALIZE_FINISH, and InitializeFinish then either skips the update or starts it.
 */
using DG.Tweening;
using LuaFramework;
using UnityEngine;
using UnityEngine.Networking;


public class initialize : MonoBehaviour
{
    void Awake()
    {
        // The child managers created below persist as well, because they are parented under this
        // object.
        DontDestroyOnLoad(this);
        EventDispatcher.AddEventListener(Cmd.INIT_IALIZE_FINISH, InitializeFinish);
        EventDispatcher.AddEventListener(Cmd.INIT_VERSION_FINISH, InitVersionFinish);
        
        //初始化OpenninStall智能安装
        GameObject openInstall = new GameObject("OpenInstall");
        openInstall.transform.SetParent(transform);
        openInstall.AddComponent<OpenninStallMgr>();
        // Both components share one GameObject so OpenninStallMgr.InitOpenninStall can find
        // OpenInstall with GetComponent.
        openInstall.AddComponent<io.openinstall.unity.OpenInstall>();
        
        
        //初始化webview
        GameObject webview = new GameObject("WebViewUI");
        webview.transform.SetParent(transform);
        webview.AddComponent<WebViewMgr>();

        //初始化LuaScrpitMgr
        GameObject LSMgr = new GameObject("LuaManager");
        LSMgr.transform.SetParent(transform);
        LSMgr.AddComponent<LuaManager>();


        //初始化UpdateMgr启动器
        GameObject updateMgr = new GameObject("UpdateMgr");
        updateMgr.transform.SetParent(transform);
        updateMgr.AddComponent<UpdateMgr>();

        //初始化SceneMgr
        transform.Find("SceneRoot").gameObject.AddComponent<SceneMgr>();

        //----------------------绑定脚本 Start------------------------
        //添加ResMgr 
        gameObject.AddComponent<ResMgr>();
        //添加NetSocket管理器
        gameObject.AddComponent<ParaSocket>();
        //添加配置加载器
        gameObject.AddComponent<ConfigModel>();
        //添加音效播放器
        gameObject.AddComponent<SoundMgr>();
        //添加背景音乐播放器
        gameObject.AddComponent<BGMMgr>();
        //添加窗口管理器
        gameObject.AddComponent<WindowManager>();
        gameObject.AddComponent<AsyncImageDownload>();
        gameObject.AddComponent<TimeDelay>();
        //----------------------绑定脚本 End--------------------------
    }

    void Start()
    {
        //初始化SDK工具
        SDKMgr.Instance.InitSdkMgr();
        EventDispatcher.Dispatch(Cmd.START_VERSION_INIT);
        EventDispatcher.Dispatch(Cmd.START_SDK_INIT);

    }

    /// <summary>
    /// 初始化版本文件完成
    /// </summary>
    private void InitVersionFinish()
    {
        // GetString returns "" when no version is stored, so on first run any non-empty version
        // saves itself and blanks the stored login fields.
        if (ConfigModel.Instance.StreamVersion.CurrentVersion != PlayerPrefs.GetString("Version"))
        {
            PlayerPrefs.SetString("Version",ConfigModel.Instance.StreamVersion.CurrentVersion);
            PlayerPrefs.SetString("username","");
            PlayerPrefs.SetString("password","");
            PlayerPrefs.SetString("ticket","");
        }
        Debuger.GreenLog("当前的游戏版本号: " + ConfigModel.Instance.StreamVersion.CurrentVersion);
        Debuger.GreenLog("当前的资源版本号：" + ConfigModel.Instance.StreamVersion.ResVersion + "");
        Debuger.GreenLog("当前的游戏渠道号：" + ChannelInfo.channelCode + "");
        Debuger.GreenLog("当前的画面等级: " + QualitySettings.GetQualityLevel());
        Debuger.GreenLog("当前的操作系统：" +  SystemInfo.operatingSystem);
        //初始化Bugly
        SDKMgr.Instance.InitBugly();
        SceneMgr.Instance.LoadScene(SceneDef.scene_main);
        // ResMgr.InitResMgr handles this event and dispatches INIT_IALIZE_FINISH once its table is
        // built.
        EventDispatcher.Dispatch(Cmd.START_RES_INIT);
    }

    /// <summary>
    /// 初始化ResMgr完成
    /// </summary>
    void InitializeFinish()
    {
        Debuger.GreenLog("初始化框架完成");
        // When updating is closed, UPDATE_INIT_FINISH is sent directly and START_UPDATE_INIT is
        // skipped.
        if (AppMgr.Instance.CloseUpdate)
        {
            EventDispatcher.Dispatch(Cmd.UPDATE_INIT_FINISH);
            return;
        }
        EventDispatcher.Dispatch(Cmd.START_UPDATE_INIT);
    }
}
