/*
 * Loads the resource groups listed in a scene's config, then instantiates the scene prefab under
 * the scene holder. Enter sets the task counts and the loader's maximum, and each finished group
 * calls Loaded. When the number of loaded groups reaches the number of config keys, LoadedScene
 * fetches the prefab, InitScene builds it once, and OnFinished hides the bar and dispatches
 * LOAD_SCENE_FINISH. Groups stay in mResGroups for lookup by name until Leave clears them and
 * destroys the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneBase {


    private bool isLoadingShowWait = false;
    private int CurTaskNum;
    private int TempTaskNum;
    private object mParam;
    private bool SceneIsKeepMemory = true;

    public string SceneName { get; set; }

    public GameObject CurScene;

    /// <summary>
    /// Counts one finished task and reports it as progress. With three keys the maximum is 4, so
    /// progress goes 1, 2, 3, then 4 (100%) before the scene prefab is loaded.
    /// </summary>
    public void Loaded()
    {
        TempTaskNum++;
        SceneMgr.Instance.Loader.SetLoadingProgress(TempTaskNum);
        
        if (CurTaskNum == TempTaskNum)
        {
            SceneMgr.Instance.Loader.SetLoadingProgress(CurTaskNum + 1);
            LoadedScene();
        }
    }


    public void Enter(object param)
    {
        // Starting at one makes a single Loaded call finish entry when the scene instance already
        // exists.
        CurTaskNum = 1;
        TempTaskNum = 0;
        mParam = param;

        SceneGroupCfg cfg = ResMgr.Instance.GetSceneGroupCfg(SceneName);
        if (cfg != null)
        {
            Input.multiTouchEnabled = cfg.MultiTouch;

            isLoadingShowWait = cfg.isShowWait;

            SceneIsKeepMemory = cfg.isKeepInMemory;
        }
        else
        {
            Debug.LogError("错误，该场景没有配置文件：" + SceneName);
        }

        if (isLoadingShowWait)
        {
            // The bar may still be loading here, so the progress set below is dropped while its
            // maximum is kept.
            SceneMgr.Instance.Loader.LoadStart();
            Debuger.GreenLog("显示加载界面");
        }


        if (CurScene == null)
        {
            int index = mResGroups.Count;

            // Without a config the count is zero, the maximum becomes 1, and the else branch loads
            // the prefab directly.
            CurTaskNum = cfg != null ? cfg.keys.Count : 0;

            SceneMgr.Instance.Loader.SetMaxProgress(CurTaskNum + 1);

            SceneMgr.Instance.Loader.SetLoadingProgress(0);

            // When the held group count already equals the key count (or there is no config),
            // nothing is reloaded and the scene prefab loads at once.
            if (cfg != null && index != cfg.keys.Count)
            {
                mResGroups.Clear();
                if (cfg != null)
                {
                    foreach (var key in cfg.keys)
                    {
                        GroupInfoData groupinfo = ResMgr.Instance.GetGroupInfo(key);
                        if (groupinfo == null)
                        {
                            SceneMgr.Instance.LoadSceneFailed(key);
                            Debug.LogError("加载了从未使用的资源AssetName：" + key);
                            // Stops requesting further groups; requests already issued here are
                            // not cancelled and still call Loaded.
                            return;
                        }

                        ResMgr.Instance.Load(groupinfo.name, (Obj) =>
                        {
                            if (Obj != null)
                            {
                                mResGroups.Add(Obj as UnityEngine.Object);
                                Loaded();
                            }
                            else
                            {
                                SceneMgr.Instance.LoadSceneFailed(groupinfo.name);
                            }

                        }, typeof(UnityEngine.Object), true, groupinfo.isKeepInMemory);
                    }
                }
            }
            else
            {
                SceneMgr.Instance.Loader.SetLoadingProgress(index);
                LoadedScene();
                return;
            }
        }
        else
        {
            Loaded();
        }
    }

    public void LoadedScene()
    {
        ResMgr.Instance.Load(SceneName, (Obj) =>
        {
            if (Obj == null)
            {
                SceneMgr.Instance.LoadSceneFailed(SceneName);
                return;
            }

            InitScene(Obj as GameObject);
            OnFinished();

        }, typeof(GameObject), true, SceneIsKeepMemory);
    }

    /// <summary>
    /// 压入场景资源
    /// </summary>
    List<UnityEngine.Object> mResGroups = new List<UnityEngine.Object>();

    /// <summary>
    /// 按资源名称取场景资源
    /// </summary>
    /// <param name="name"></param>
    public UnityEngine.Object GetScenemResbyGroups(string name)
    {
        // Returns the first held asset whose name matches exactly, or null when none matches or
        // nothing is held.
        if (mResGroups != null && mResGroups.Count > 0)
        {
            foreach (var key in mResGroups)
            {
                if (key.name == name)
                {
                    return key;
                }
            }
            return null;
        }
        else
        {
            return null;
        }
    }

    void InitScene(GameObject CurSceneObj)
    {
        // An instance that still exists is kept, so entering again does not build a second one.
        if(CurSceneObj != null && CurScene == null)
        {
            GameObject obj = GameObject.Instantiate(CurSceneObj);
            // Instantiate appends (Clone) to the name, and removing it keeps the prefab's name.
            obj.name = obj.name.Replace("(Clone)", "");
            obj.transform.SetParent(SceneMgr.Instance.SceneHolder);
            obj.GetComponent<RectTransform>().localPosition = Vector3.zero;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<RectTransform>().sizeDelta = Vector3.zero;

            CurScene = obj;
        }
    }

    public void OnFinished()
    {
        // Hides the bar only if Enter showed it for this scene's config.
        if (isLoadingShowWait)
        {
            SceneMgr.Instance.Loader.LoadEnd();
        }

        EventDispatcher.Dispatch(Cmd.LOAD_SCENE_FINISH);

    }

    public void Leave()
    {
        // After clearing, the next Enter reloads every group unless the config is missing or lists
        // no keys.
        mResGroups.Clear();
        if (CurScene != null)
        {
            GameObject.Destroy(this.CurScene);
        }

        LuaFramework.LuaManager.Instance.DispatchLuaEvent(Cmd.LOAD_SCENE_DESTROY, SceneName);


    }

    public void OnDestroy()
    {
        Leave();
    }
}
