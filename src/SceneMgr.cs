/*
 * Tracks the active scene and switches between SceneBase objects. GotoScene refuses while a load
 * is running, creates a SceneBase for each new name, marks cached assets for release, queues the
 * current scene as old and calls Enter on the new one. HasSceneLoading stays true until the
 * LOAD_SCENE_FINISH event reaches LoadSceneFinish. That handler closes windows, destroys and
 * forgets the old scenes, then either reports failure or notifies Lua and releases assets. Escape
 * presses are forwarded to Lua except during a load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LuaFramework;

public class SceneMgr : MonoBehaviour
{
    public static SceneMgr Instance { get; private set; }

    [HideInInspector]
    public Transform SceneHolder;
    [HideInInspector]
    public Transform WindowsHolder;
    [HideInInspector]
    public Transform TopWindowsHolder;

    [HideInInspector]
    public int LoadSceneIndex;

    [HideInInspector]
    public SceneAsyncLoader Loader;
    [HideInInspector]
    public bool HasSceneLoading;
    [HideInInspector]
    public SceneBase currentScene;
    [HideInInspector]
    private Dictionary<string, SceneBase> SceneList = new Dictionary<string, SceneBase>();

    public Queue<SceneBase> oldScenes = new Queue<SceneBase>();

    // Use this for initialization
    public void Awake()
    {
        Instance = this;

        // Requires children named SceneHolder, WindowsHolder, TopWindowsHolder and SceneLoader
        // under this object.
        SceneHolder = transform.Find("SceneHolder").transform;
        WindowsHolder = transform.Find("WindowsHolder").transform;
        TopWindowsHolder = transform.Find("TopWindowsHolder").transform;

        Loader = transform.Find("SceneLoader").GetComponent<SceneAsyncLoader>();

        EventDispatcher.AddEventListener(Cmd.LOAD_SCENE_FINISH, LoadSceneFinish);
    }

    // Use this for initialization
    void Start()
    {

    }



    //直接强制加载Unity场景
    public void LoadScene(string SceneName)
    {
        try
        {
            // Loads through Unity directly, without touching currentScene, SceneList or
            // HasSceneLoading.
            UnityEngine.SceneManagement.SceneManager.LoadScene(SceneName);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("加载场景失败：" + ex.ToString());
        }
    }


    /// <summary>
    /// 切换场景 加载目标场景并卸载之前的场景
    /// </summary>
    /// <param name="sceneName">要加载的场景的名字</param>
    public void GotoScene(string sceneName, object param = null)
    {
        Debuger.YelloLog("开始加载场景：" + sceneName);

        //在加载某个场景时不允许再加载其他场景
        if (HasSceneLoading)
        {
            // Only one switch at a time; the flag clears in LoadSceneFinish or LoadSceneFailed.
            Debug.LogWarning("当前有场景正在加载中！");
            return;
        }

        

        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("加载的场景名称为空");
            return;
        }

        // The entry is created before the repeat check. Example: calling GotoScene("A") while A is
        // current finds A already listed and returns below without any change.
        if (GetScene(sceneName) == null)
        {
            SceneBase scene = new SceneBase();
            scene.SceneName = sceneName;
            SceneList.Add(sceneName, scene);
        }

        if (currentScene != null && sceneName == currentScene.SceneName)
        {
            Debuger.YelloLog("当前场景和要到的目标场景重复！");
            return;
        }

        // Taken before the new scene loads, so its assets are not in the snapshot that
        // ReleaseAsset clears.
        ResMgr.Instance.PushUnLoadAsset();

        // Set before Enter, so any GotoScene reached during entering is refused.
        HasSceneLoading = true;

        if (currentScene != null)
        {
            oldScenes.Enqueue(currentScene);
        }

        currentScene = SceneList[sceneName];
        currentScene.Enter(param);
    }

    public SceneBase GetScene(string sceneName)
    {
        if (SceneList.ContainsKey(sceneName))
        {
            return SceneList[sceneName];
        }

        return null;
    }

    private void LoadSceneFinish()
    {
        WindowManager.Instance.CloseAllWindow();

        HasSceneLoading = false;

        if (UpdateMgr.Instance != null)
        {
            UpdateMgr.Instance.EndUpdate();
        }

        // Old scenes are destroyed and dropped from SceneList, so returning to one later builds a
        // fresh SceneBase.
        while (oldScenes.Count > 0)
        {
            SceneBase old = oldScenes.Dequeue();
            old.OnDestroy();//去掉场景对象

            if (SceneList.ContainsKey(old.SceneName))
            {
                SceneList.Remove(old.SceneName);
            }
            
        }

        // A missing CurScene returns before ReleaseAsset, so the marked assets stay cached.
        if (currentScene.CurScene == null)
        {
            LoadSceneFailed(currentScene.SceneName);
            Debuger.LogError("加载失败,失败场景是：" + currentScene.SceneName);
            return;
        }
        else
        {
            LuaFramework.LuaManager.Instance.DispatchLuaEvent(Cmd.LOAD_SCENE_FINISH_CALLLUA, currentScene.CurScene);

            Debuger.GreenLog("加载完成,当前场景是：" + currentScene.CurScene.name);
            // With no network, all sockets are stopped after the Lua event has been sent.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debuger.RedLog("网络连接失败，请检查网络");
                ParaSocket.instance.StopAllSocket(true);
            }
            
        }

        ResMgr.Instance.ReleaseAsset();
    }

    public void LoadSceneFailed(string errorAssetname)
    {
        HasSceneLoading = false;
        //加载资源失败，马上断了网络连接
        ParaSocket.instance.StopAllSocket(true);
        // Confirming the dialog dispatches START_UPDATE_INIT, which restarts the update flow.
        WindowManager.Instance.ShowWaringDialog("加载游戏资源错误，请重新登录", () => {
            EventDispatcher.Dispatch(Cmd.START_UPDATE_INIT);
        });
        Debug.LogError("该资源不存在: " + errorAssetname);
    }

    public bool IsScene(string name)
    {
        if (currentScene != null && currentScene.SceneName == name)
        {
            return true;
        }

        return false;
    }

    public SceneBase GetActiveScene()
    {
        if (currentScene != null)
        {
            return currentScene;
        }

        return null;
    }

    public void ClearObj()
    {
        Transform[] ts;
        ts = SceneHolder.GetComponentsInChildren<Transform>();

        // Starts at 1 because GetComponentsInChildren includes the holder's own transform first,
        // and the holder itself must survive.
        for (int i = 1; i < ts.Length; i++)
        {
            if (ts[i] != null)
                GameObject.Destroy(ts[i].gameObject);
        }

        ts = WindowsHolder.GetComponentsInChildren<Transform>();

        for (int i = 1; i < ts.Length; i++)
        {
            if (ts[i] != null)
                GameObject.Destroy(ts[i].gameObject);
        }

        ts = TopWindowsHolder.GetComponentsInChildren<Transform>();
        for (int i = 1; i < ts.Length; i++)
        {
            if (ts[i] != null)
                GameObject.Destroy(ts[i].gameObject);
        }
    }

    public void ClearAllScene()
    {
        HasSceneLoading = false;
        // Calls Leave on every tracked scene and on the current one, then resets all state and
        // destroys the loader.
        foreach(var scene in SceneList)
        {
            scene.Value.Leave();
        }

        if(currentScene != null)
        {
            currentScene.Leave();
        }
        
        SceneList.Clear();
        oldScenes.Clear();
        currentScene = null;

        Loader.DestroyLoader();
    }
    

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Blocks Escape while a scene is loading so Lua never receives it mid-switch.
            if (Instance != null && Instance.HasSceneLoading)
            {
                Debuger.RedLog("当前正在加载场景不能返回");
                return;
            }
            if (LuaManager.Instance != null)
                LuaFramework.LuaManager.Instance.DispatchLuaEvent(Cmd.KEYDOWN_ESCSSCENE);
        }

    }


}
