/*
 * Runs the update and startup chain through dispatched events. START_UPDATE_INIT stops all
 * sockets, releases assets and loads the update UI. That UI's VersionManager starts its check at
 * once or, if the opening logo still exists, after the logo is gone. UPDATE_INIT_FINISH starts the
 * Lua step, LUA_COMPLETE sets the progress maximum and starts asset loading, and LOAD_ASSET_FINISH
 * asks Lua to begin login. The progress methods pass through to the VersionManager whenever the
 * update UI exists.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using UnityEngine.Networking;

public class UpdateMgr : MonoBehaviour
{
    public static UpdateMgr Instance { get; private set; }
    
    private GameObject UpdateObj;

    [HideInInspector]
    public VersionManager vMgr;

    private long progressMax;

    void Awake()
    {
        // The most recently awakened component becomes Instance.
        Instance = this;

        EventDispatcher.AddEventListener(Cmd.START_UPDATE_INIT, StartUpdate);
        EventDispatcher.AddEventListener(Cmd.UPDATE_INIT_FINISH, UpdateFinish);

        EventDispatcher.AddEventListener<object>(Cmd.LUA_COMPLETE, OnLuaComplete);
        EventDispatcher.AddEventListener(Cmd.LOAD_ASSET_FINISH, OnLoadAssetFinish);

    }

    void StartUpdate()
    {
        InitUpdate();

    }

    void InitUpdate()
    {
        // Destroys any earlier update UI so a repeated update does not leave two instances.
        if (UpdateObj != null)
        {
            GameObject.Destroy(UpdateObj);
        }

        ParaSocket.instance.unRegisterAllHandler();
        ParaSocket.instance.StopAllSocket(false);
        ResMgr.Instance.ReleaseAllAsset();
        ResMgr.Instance.Load("Update_UI", (obj) =>
        {
            UpdateObj = GameObject.Instantiate(obj as GameObject);
            UpdateObj.transform.SetParent(SceneMgr.Instance.SceneHolder);
            UpdateObj.GetComponent<RectTransform>().localPosition = Vector3.zero;
            UpdateObj.transform.localPosition = Vector3.zero;
            UpdateObj.transform.localScale = Vector3.one;
            UpdateObj.GetComponent<RectTransform>().sizeDelta = Vector3.zero;
            vMgr = UpdateObj.transform.GetComponent<VersionManager>();
            // When the opening logo still exists, the version check is deferred until it is gone.
            if (OpenLoad.Instance == null)
            {
                vMgr.InitApkInfoVo();
            }
            else
            {
                CheckCloseOpenLogo();
            }

        }, null, true, false);
    }

    void CheckCloseOpenLogo()
    {
        StartCoroutine(DestroyOpenLogo());
    }

    IEnumerator DestroyOpenLogo()
    {
        // Polls once per frame with no time limit, and the loop ends only when the logo is gone
        // and the version manager is set.
        while (true)
        {
            if(OpenLoad.Instance == null && vMgr != null)
            {
                vMgr.InitApkInfoVo();
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    void UpdateFinish()
    {
        SetLoadingTitle("游戏更新完成");
        Debuger.GreenLog("游戏更新完成");
        EventDispatcher.Dispatch(Cmd.START_LUA_INIT);

    }

	public void UpdateVersion() {
		EventDispatcher.Dispatch(Cmd.START_UPDATE_INIT);
	}

    private void OnLuaComplete(object data)
    {
        if (data != null)
        {
            // The Lua table carries the script count as a string under key "1", and int.Parse
            // throws if that text is not an integer. For example, a count of 10 gives a maximum of
            // 13.
            int counts = int.Parse((data as LuaInterface.LuaTable).GetStringField("1"));
            Debuger.GreenLog("[LUA脚本]加载完毕");
            // ResMgr's preload adds three steps (AbPathInfo, CensorWords, SceneConfig) after these.
            SetProgressMax(counts + 3);
            EventDispatcher.Dispatch(Cmd.START_LOAD_ASSET, counts);
        }
    }

    void OnLoadAssetFinish()
    {
        SetLoadingTitle("资源加载完成");
        Debuger.GreenLog("资源加载完毕");
        Debuger.GreenLog("更新流程结束");

        LuaFramework.LuaManager.Instance.DispatchLuaEvent(Cmd.START_LOGIN);
    }

    /// <summary>
    /// These accessors do nothing until the update UI has loaded; the maximum is kept without it
    /// (CloseUpdate), so the preload still finishes.
    /// </summary>
    public float GetProgressMax()
    {
        // Unity's bool conversion is false for a destroyed object, so once EndUpdate has taken
        // effect the stored maximum is returned.
        if(vMgr)
        {
            return vMgr.UpdateLoadingSlider.maxValue;
        }

        return progressMax;
    }

    public void SetLoadingTitle(string title)
    {
        if(vMgr)
        {
            vMgr.SetLoadingTitle(title);
        }
    }

    public void SetProgressMax(long max)
    {
        progressMax = max;
        if(vMgr)
        {
            vMgr.SetMaxProgress(max);
        }
    }

    public void SetLoadingProgress(long progress, NumShowStype style = NumShowStype.PRECENT, float duration = 0, string postFix = "")
    {
        if(vMgr)
        {
            vMgr.SetLoadingProgress(progress, style, duration,postFix);
        }
    }

    public void EndUpdate()
    {
        if (UpdateObj != null)
        {
            GameObject.Destroy(UpdateObj);
        }

        Debuger.GreenLog("结束更新");
    }

    public void OnDestroy()
    {
        // Removes the same four handlers Awake added, so no dispatch reaches a destroyed
        // component.
        EventDispatcher.RemoveEventListener(Cmd.START_UPDATE_INIT, StartUpdate);
        EventDispatcher.RemoveEventListener(Cmd.UPDATE_INIT_FINISH, UpdateFinish);
        EventDispatcher.RemoveEventListener<object>(Cmd.LUA_COMPLETE, OnLuaComplete);
        EventDispatcher.RemoveEventListener(Cmd.LOAD_ASSET_FINISH, OnLoadAssetFinish);
    }
}
