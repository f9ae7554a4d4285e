/*
 * Loads and caches game assets from two sources: Resources files listed in the ResPathInfo XML,
 * and AssetBundles mapped per asset by AbPathInfo.xml. Load checks the mDicAssets cache first,
 * then the Resources list, then the bundle map. Bundle requests wait in mLoadWait; Update moves
 * them into mLoadIn, up to mValidProcessorCount at a time, and passes finished bundles to
 * LoadAbFinish, which loads each requested asset, caches it and calls its listener. TempAbDic
 * keeps each loaded bundle with a count of cached assets: PushUnLoadAsset followed by ReleaseAsset
 * drops non-resident cache entries and unloads bundles whose count reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.U2D;

public class ResMgr : MonoBehaviour {
    /// <summary>
    /// 资源缓存
    /// </summary>
    Dictionary<string, AssetPack> mDicAssets = new Dictionary<string, AssetPack>();

    /// <summary>
    /// 正在加载的队列
    /// </summary>
    List<ABReqInfo> mLoadIn = new List<ABReqInfo>();
    
    /// <summary>
    /// 等待加载的队列
    /// </summary>
    Queue<ABReqInfo> mLoadWait = new Queue<ABReqInfo>();

    /// <summary>
    /// Cap on bundles loading at once, set in Awake from the processor count clamped to 1..8; for
    /// example, 12 cores give 8 and 1 core gives 1.
    /// </summary>
    int mValidProcessorCount;
    /// <summary>
    /// Keyed by the file name from ResPathInfo. LoadResIni rejects duplicates, so the first entry
    /// for a name wins.
    /// </summary>
    Dictionary<string, ResInfo> resIniDic = new Dictionary<string, ResInfo>();

    /// <summary>
    /// Keyed by asset file name without extension. LoadAbPathInfo fills it, and a later node with
    /// the same fileName overwrites an earlier one.
    /// </summary>
    Dictionary<string, AbInfo> abInfoDic = new Dictionary<string, AbInfo>();

    /// <summary>
    /// Loaded bundles by bundle name. refCount counts cache entries served from each bundle, and
    /// UnLoadAB unloads a bundle once it drops to zero.
    /// </summary>
    Dictionary<string, ABReqInfo> TempAbDic = new Dictionary<string, ABReqInfo>();
    
    /// <summary>
    /// Cache keys marked by PushUnLoadAsset; UnLoadAsset walks them to drop entries.
    /// </summary>
    private Queue<string> mOldRes = new Queue<string>();

    /// <summary>
    /// 静态资源数据结构
    /// </summary>
    [HideInInspector] public SceneCfg resCfg = new SceneCfg();
    
    /// <summary>
    /// ABReqInfo's constructor reads Instance.TarAbPath, so bundle requests can only be built after
    /// this Awake has run.
    /// </summary>
    public static ResMgr Instance { get; private set; }
    [HideInInspector] public string[] SentiWords;
    [HideInInspector] public string TarAbPath;
    /// <summary>
    /// Completed loading tasks. LoadAsset seeds it and each config coroutine adds one through
    /// LoadAssetBack.
    /// </summary>
    int CurTaskNum;
    
    void Awake() {
        // Registered in Awake, so the events are handled as soon as the component is added.
        EventDispatcher.AddEventListener(Cmd.START_RES_INIT, InitResMgr);
        EventDispatcher.AddEventListener<int>(Cmd.START_LOAD_ASSET, LoadAsset);
        Instance = this;
        mValidProcessorCount = SystemInfo.processorCount;
        mValidProcessorCount = mValidProcessorCount < 1 ? 1 : mValidProcessorCount;
        mValidProcessorCount = mValidProcessorCount > 8 ? 8 : mValidProcessorCount;
        // Fixed folder name, so bundle paths become DataPath + "Android/" + bundle name, or the
        // streaming path with the same suffix.
        TarAbPath = "Android";
    }

    /// <summary>
    /// 初始化资源管理器
    /// </summary>
    public void InitResMgr() {
        Debuger.GreenLog("开始初始化[ResPathInfo]资源列表");
        // Builds the table only once. A repeated START_RES_INIT after a successful build does
        // nothing, so INIT_IALIZE_FINISH is not dispatched again.
        if (resIniDic.Count == 0) {
            LoadResIni();
        }
    }

    /// <summary>
    /// 开始预加载资源组配置
    /// </summary>
    public void LoadAsset(int Curloadindex)
    {
        // The count continues from tasks already done. Example: index 5 with a maximum of 8
        // reaches 8 after the three coroutines below finish, in whatever order they complete.
        CurTaskNum = Curloadindex;
        UpdateMgr.Instance.SetLoadingTitle("正在加载资源");
        StartCoroutine(LoadAbPathInfo());
        StartCoroutine(LoadSentiWordsWWW());
        StartCoroutine(LoadResGroup());
 
    }

    private void LoadAssetBack()
    {
        CurTaskNum++;
        // Completion needs exact equality with the maximum; the counter then resets to 0 and
        // LOAD_ASSET_FINISH is dispatched.
        if (CurTaskNum == UpdateMgr.Instance.GetProgressMax())
        {
            UpdateMgr.Instance.SetLoadingProgress(CurTaskNum, NumShowStype.PRECENT);
            Debuger.GreenLog("完成任务数：" + CurTaskNum);
            CurTaskNum = 0;
            EventDispatcher.Dispatch(Cmd.LOAD_ASSET_FINISH);
        }
        else
        {
            UpdateMgr.Instance.SetLoadingProgress(CurTaskNum, NumShowStype.PRECENT);
        }
    }

    /// <summary>
    /// 根据资源名称获取ab包
    /// </summary>
    /// <param name="assetsName">资源名称</param>
    /// <returns></returns>
    private AbInfo GetAbInfo(string assetsName)
    {
        // A null name returns null instead of reaching ContainsKey, which throws on a null key.
        if (assetsName != null)
        {
            if (abInfoDic.ContainsKey(assetsName))
            {
                return abInfoDic[assetsName];
            }
        }

        return null;
    }

    /// <summary>
    /// 根据资源名称获取资源信息
    /// </summary>
    /// <param name="assetName">资源名称</param>
    /// <returns></returns>
    private ResInfo GetResInfo(string assetName) {
        if (resIniDic != null) {
            if (resIniDic.ContainsKey(assetName)) {
                return resIniDic[assetName];
            }
        }
        return null;
    }

    /// <summary>
    /// 根据名字获取资源信息
    /// </summary>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public GroupInfoData GetGroupInfo(string assetName) {
        // Linear search that returns the first resource whose name matches, or null if none does.
        GroupInfoData groupInfo = null;
        if (resCfg != null) {
            foreach(var res in resCfg.resources) {
                if(res.name == assetName) {
                    groupInfo = res;
                    break;
                }
            }
        }
        return groupInfo;
    }

    /// <summary>
    /// 根据场景名字获取场景组信息
    /// </summary>
    /// <param name="groupName"></param>
    /// <returns></returns>
    public SceneGroupCfg GetSceneGroupCfg(string groupName) {
        // Returns the first group whose sceneName matches, or null.
        SceneGroupCfg sceneGroup = null;
        if (resCfg != null) {
            foreach (var scene in resCfg.groups) {
                if (scene.sceneName == groupName) {
                    sceneGroup = scene;
                    break;
                }
            }
        }
        return sceneGroup;
    }

    /// <summary>
    /// 加载资源包
    /// </summary>
    /// <returns></returns>
    public IEnumerator LoadResGroup() {
        string ResPathUrl = "";
        if (File.Exists(GameSetting.DataPath + "/SceneConfig.json"))
        {
            ResPathUrl = "file:///" + GameSetting.DataPath + "/SceneConfig.json";
        }
        else
        {
            ResPathUrl = GameSetting.WWWStreamingPath() + "SceneConfig.json";
        }
            
        UnityWebRequest www = UnityWebRequest.Get(ResPathUrl);
        yield return www.SendWebRequest();
        if (www.isDone) {
            if (string.IsNullOrEmpty(www.error)) {
                resCfg = JsonUtility.FromJson<SceneCfg>(www.downloadHandler.text);
                Debuger.GreenLog("加载[资源组]配置列表成功");
                // Both success and error call LoadAssetBack, so progress advances either way; on
                // error resCfg keeps its previous value.
                LoadAssetBack();
            }
            else {
                Debuger.LogError("[预加载资源组配置错误]：" + www.error + ResPathUrl);
                LoadAssetBack();
            }
        }

        www.Dispose();
    }

    /// <summary>
    /// Finished requests are handled first; waiting ones then fill free slots in FIFO order. A
    /// request started in this frame is first polled on the next frame.
    /// </summary>
    private void Update() {
        if (mLoadIn.Count != 0) {
            for (int i = 0; i < mLoadIn.Count; ++i) {
                if (mLoadIn[i].IsDone) {
                    LoadFinish(mLoadIn[i]);
                    mLoadIn.RemoveAt(i);
                }
            }
        }
        // Example: with a limit of 4, 3 in flight and 5 waiting, one request is dequeued and
        // started this frame.
        while (mLoadIn.Count < mValidProcessorCount && mLoadWait.Count != 0) {
            var req = mLoadWait.Dequeue();
            mLoadIn.Add(req);
            req.DoAsync();
        }
    }


    /// <summary>
    /// 加载敏感词配置
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadSentiWordsWWW() {
        string ResPathUrl = "";
        if (File.Exists(GameSetting.DataPath + "/CensorWords.txt"))
        {
            ResPathUrl = "file:///" + GameSetting.DataPath + "/CensorWords.txt";
        }
        else
        {
            ResPathUrl = GameSetting.WWWStreamingPath() + "CensorWords.txt";
        }

        UnityWebRequest www = UnityWebRequest.Get(ResPathUrl);
        yield return www.SendWebRequest();
        if (www.isDone) {
            if (string.IsNullOrEmpty(www.error)) {
                // Splits on commas only, with no trimming, so "a, b" gives "a" and " b".
                SentiWords = www.downloadHandler.text.Split(',');
            }
            else {
                Debuger.LogError("预加载敏感词错误！！！！！！");
            }
        }
        www.Dispose();
        // Counted whether or not the request succeeded.
        LoadAssetBack();
        Debuger.GreenLog("加载[敏感词]配置列表成功");
    }

    /// <summary>
    /// 加载AB信息配置
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadAbPathInfo()
    {
        string ResPathUrl = "";
        // Same fallback as the other configs: a copy under DataPath wins over the streaming copy.
        if (File.Exists(GameSetting.DataPath + "AbPathInfo.xml"))
        {
            ResPathUrl = "file:///" + GameSetting.DataPath + "AbPathInfo.xml";
        }
        else
        {
            ResPathUrl = GameSetting.WWWStreamingPath() + "AbPathInfo.xml";
        }

        UnityWebRequest www = UnityWebRequest.Get(ResPathUrl);

        yield return www.SendWebRequest();

        if (www.isDone)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                XmlDocument tXmlDoc = new XmlDocument();
                tXmlDoc.LoadXml(www.downloadHandler.text);
                var tRootNode = tXmlDoc.SelectSingleNode("Root");
                var tList = tRootNode.SelectNodes("Asset");
                foreach (XmlNode tNode in tList)
                {
                    // Example: fileName "Hero", extend ".prefab", AbName "heroes" gives
                    // abInfoDic["Hero"] with fullName "Hero.prefab", the name later passed to the
                    // bundle's LoadAsset.
                    var tFileName = tNode.Attributes["fileName"].Value;
                    string fullName = tFileName + tNode.Attributes["extend"].Value;
                    var tABName = tNode.Attributes["AbName"].Value;
                    abInfoDic[tFileName] = new AbInfo(tFileName, fullName, tABName);
                }
                Debuger.GreenLog("加载[AB]资源配置列表成功");
            }
            else
            {
                Debuger.LogError("加载[AB]资源配置列表错误！！！！！！");
            }
        }

        www.Dispose();
        
        LoadAssetBack();
    }

    /// <summary>
    /// 加载ResPathInfo文件
    /// </summary>
    void LoadResIni() {
        XmlDocument tXmlDoc = new XmlDocument();
        // A missing ResPathInfo logs and returns without dispatching INIT_IALIZE_FINISH, so the
        // startup chain in initialize does not continue.
        TextAsset xmlText = Resources.Load("ResPathInfo") as TextAsset;
        if (xmlText == null)
        {
            Debug.LogError("未生成ResPathInfo配置文件，请检查");
            return;
        }
        tXmlDoc.LoadXml(xmlText.ToString());
        var tRootNode = tXmlDoc.SelectSingleNode("Root");

        var tList = tRootNode.SelectNodes("Asset");
        foreach (XmlNode tNode in tList) {
            var tPath = tNode.Attributes["Path"].Value;
            // The XML must spell the attribute exactly "Flie" for this lookup to find it.
            var tFileName = tNode.Attributes["Flie"].Value;
            var tIsResources = tNode.Attributes["IsResources"].Value;
            ResInfo tInfo = new ResInfo(tFileName, tPath, tIsResources);
            if (resIniDic.ContainsKey(tFileName)) {
                Debuger.LogError("存在相同名字的资源，请检查：" + tFileName);
            }
            else {
                resIniDic.Add(tFileName, tInfo);
            }
        }
        
        Debuger.GreenLog("加载[RES]资源配置列表成功");
        // initialize.InitializeFinish listens for this event to move on to the update step.
        EventDispatcher.Dispatch(Cmd.INIT_IALIZE_FINISH);
    }
    
    /// <summary>
    /// 资源加载接口
    /// </summary>
    /// <param name="listener"></param>
    /// <param name="isKeepInMemory"></param>
    /// <param name="isAsync"></param>
    public void Load(string assetName, Action<object> listener, Type type = null, bool isAsync = true, bool isKeepInMemory = false) {
        // Lookup order is cache, then Resources, then bundles. Exceptions are only logged, and the
        // listener is then not called.
        try {
            if (type == null)
                type = typeof(object);
            // A cache hit answers synchronously, even when isAsync is true, and ignores type and
            // isKeepInMemory.
            if (mDicAssets.ContainsKey(assetName) && mDicAssets[assetName] != null) {
                listener?.Invoke(mDicAssets[assetName].asset);
                return;
            }
            ResInfo resInfo = GetResInfo(assetName);
            // Only entries whose flag is the literal "true" load from Resources, even if abInfoDic
            // also lists the name.
            if (resInfo != null && resInfo.IsResources && resIniDic.ContainsKey(assetName)) {
                LoadForRes(assetName, listener, type, isAsync, isKeepInMemory);
                return;
            }
            if (abInfoDic.ContainsKey(assetName)) {
                LoadForAB(assetName, listener, isAsync, isKeepInMemory);
            }
            else {
                // With a null listener an unknown name is ignored without logging.
                if (listener != null) {
                    Debuger.LogError("你要加载的资源不存在 资源名称：" + assetName);
                    listener(null);
                }
            }
        }
        catch (Exception ce) {
            Debug.LogError("加载资源错误：" + ce);
        }
    }
    #region ab包的加载

    /// <summary>
    /// 加载ab包资源的方法
    /// </summary>
    public void LoadForAB(string assetName, Action<object> listener, bool isAsync, bool isKeepInMemory)
    {
        // The caller must pass a name that abInfoDic lists. Requests are merged per bundle: a
        // listener joins a load that is running or waiting, or, for a bundle already loaded, is
        // served at once.
        AbInfo abInfo = GetAbInfo(assetName);
        //判断当前包有没有正在等待回调
        for (int i = 0; i < mLoadIn.Count; ++i)
        {
            if (mLoadIn[i].mAssetName == abInfo.abName)
            {
                mLoadIn[i].AddListener(assetName, listener, isKeepInMemory);
                return;
            }
        }
        //判断当前包有没有在等待队列中
        for (int i = 0; i < mLoadWait.Count; ++i)
        {
            // ToArray copies only references, so AddListener reaches the queued request itself.
            if (mLoadWait.ToArray()[i].mAssetName == abInfo.abName)
            {
                mLoadWait.ToArray()[i].AddListener(assetName, listener, isKeepInMemory);
                return;
            }
        }

        if (TempAbDic.ContainsKey(abInfo.abName))
        {
            // The stored request's listener list was cleared by Dispose after its first finish, so
            // only this new listener is served.
            TempAbDic[abInfo.abName].AddListener(assetName, listener, isKeepInMemory);
            LoadFinish(TempAbDic[abInfo.abName]);
            return;
        }

        ABReqInfo info = new ABReqInfo(abInfo.abName);
        info.AddListener(assetName, listener, isKeepInMemory);
        //将当前加载请求添加至等待队列
        if (isAsync)
        {
            // Async requests wait for Update to start them; the sync path below loads the file and
            // calls the listener before returning.
            mLoadWait.Enqueue(info);
        }
        else
        {
            info.Do();
            LoadFinish(info);
        }
    }
    #endregion
    #region 加载图集

    /// <summary>
    /// Listeners get the loaded object cast with as, so anything that is not a SpriteAtlas arrives
    /// as null.
    /// </summary>
    public void LoadAtlas(string asset_Name, Action<object> listener, bool isAsync = true, bool isKeepInMemory = false)
    {
        Load(asset_Name, atlas =>
        {
            listener?.Invoke(atlas as SpriteAtlas);
        }, typeof(SpriteAtlas), isAsync, isKeepInMemory);
    }

    #endregion

    #region 加载Resources目录下的资源
    /// <summary>
    /// 加载Resources目录下的资源的方法
    /// </summary>
    public void LoadForRes(string assetName, Action<object> listener, Type type = null, bool isAsync = true, bool isKeepInMemory = false)
    {
        // Called directly it defaults to GameObject, whereas Load passes object.
        if (type == null)
            type = typeof(GameObject);

        // The path is the configured folder plus "/" plus the name. When Resources.Load finds
        // nothing, the pack still holds null and later cache hits return that null.
        var asset = Resources.Load(resIniDic[assetName].path + "/" + assetName, type);
        AssetPack pack = new AssetPack(asset, isKeepInMemory);
        mDicAssets[assetName] = pack;
        if (listener != null)
        {
            listener(asset);
        }
    }
    #endregion
    #region 加载完成回调
    ///加载完成回调
    void LoadFinish(ABReqInfo req) {
        // Keeps an exception from escaping into Update's loop or the caller.
        try {
            LoadAbFinish(req);
        }
        catch (Exception ce) {
            Debug.LogError("资源加载完毕后错误：" + ce);
        }
    }

    /// <summary>
    /// 读取ab包加载的回调
    /// </summary>
    /// <param name="req"></param>
    void LoadAbFinish(ABReqInfo req) {
        try {
            // The bundle is registered once, then each listener's asset is loaded synchronously by
            // fullName, cached and counted. Listeners whose name is not in abInfoDic are skipped
            // and never called.
            if (req.assetbundle_obj != null) {
                if (!TempAbDic.ContainsKey(req.mAssetName)) {

                    TempAbDic.Add(req.mAssetName, req);
                }
                //遍历当前包中所有未被释放的资源
                for (int i = 0; i < req.loadFinishListener.Count; ++i) {
                    var info = req.loadFinishListener[i];

                    //得到资源的包名和目录信息
                    AbInfo res = GetAbInfo(info.assetName);

                    if (res != null) {
                        var asset = req.assetbundle_obj.LoadAsset(res.fullName);
                        AssetPack pack = new AssetPack(asset, info.mIsKeepInMemory);

                        // An entry already cached for this asset (a second request before the
                        // bundle arrived) is replaced without counting it again.
                        if (TempAbDic.ContainsKey(req.mAssetName) && !mDicAssets.ContainsKey(res.assetName))
                        {
                            TempAbDic[req.mAssetName].refCount++;
                        }
                        mDicAssets[res.assetName] = pack;
                        // Each listener has its own try, so one throwing does not stop the rest.
                        try {
                            if (asset != null) {

                                info.listener(asset);
                            }
                            else {
                                info.listener(asset);
                                Debug.LogError("资源加载错误：" + res.assetName);
                            }
                        }
                        catch (Exception ce) {
                            Debug.LogError("LoadAbFinish错误：" + ce);
                        }
                    }
                }
            }
            else {
                // The bundle did not load: each waiting caller gets null.
                for (int i = 0; i < req.loadFinishListener.Count; ++i) {
                    req.loadFinishListener[i].listener(null);
                }
            }

            // Clears listeners and the async handle but keeps assetbundle_obj and refCount,
            // because TempAbDic still holds this object for reuse.
            req.Dispose();
        }
        catch (Exception ce) {
            Debug.LogError("LoadAbFinish错误：" + ce);
        }
    }

    /// <summary>
    /// 异步加载ab包中的资源
    /// </summary>
    IEnumerator LoadAbAsync(AssetBundle ab, string assetName, List<Action<object>> listener, bool isKeepInMemory) {
        // Loads one asset asynchronously by fullName, caches it and calls each non-null listener.
        // For an unlisted name areq stays null, so the yield only waits a frame before the error
        // log.
        AssetBundleRequest areq = null;
        if (GetAbInfo(assetName) != null) {
            areq = ab.LoadAssetAsync(GetAbInfo(assetName).fullName);
        }

        yield return areq;

        try {
            if (areq != null) {
                AssetPack pack = new AssetPack(areq.asset, isKeepInMemory);
                mDicAssets[assetName] = pack;
                for (int i = 0; i < listener.Count; ++i) {
                    if (listener[i] != null) {
                        listener[i](areq.asset);
                    }
                }
            }
            else {
                Debug.LogError("异步加载AB资源是空");
            }
        }
        catch (Exception ce) {
            Debug.LogError("异步加载AB资源是错误：" + ce);
        }
    }

    #endregion

    #region 资源卸载

    /// <summary>
    /// 将一些需要释放的资源加入队列
    /// </summary>
    public void PushUnLoadAsset()
    {
        // Replaces the previous snapshot. Assets cached after this call are not in it and survive
        // the next ReleaseAsset.
        mOldRes.Clear();

        foreach (var k in mDicAssets)
        {
            if (!k.Value.isKeepInMemory)
            {
                mOldRes.Enqueue(k.Key);
                Debuger.Log("待释放资源:  " + k.Key);
            }
        }
    }

    /// <summary>
    /// 释放资源方法
    /// </summary>
    public void ReleaseAsset() {
        SoundMgr.Instance.Release();
        BGMMgr.Instance.Release();
        // Order matters: cache entries go first to lower bundle counts, UnLoadAB then reads those
        // counts, and GC runs last.
        UnLoadAsset();
        UnLoadAB();
        GC();
        Debuger.Log("清理内存资源");
    }

    public void ReleaseAllAsset()
    {
        // Stops tweens, windows and scenes before ForceReleaseRes drops the loaded data.
        DOTween.KillAll(false);
        WindowManager.Instance.CloseAllWindow();
        SceneMgr.Instance.ClearAllScene();
        SoundMgr.Instance.Release();
        BGMMgr.Instance.Release();
        Instance.ForceReleaseRes();
    }
    
    /// <summary>
    /// 卸载Asset资源
    /// </summary>
    void UnLoadAsset() {
        foreach (var key in mOldRes) {
            if (mDicAssets.ContainsKey(key)) {
                if (!mDicAssets[key].isKeepInMemory)
                {
                    AbInfo abInfo = GetAbInfo(key);

                    // Only assets mapped to a loaded bundle lower a count; Resources-only assets
                    // leave counts alone.
                    if (abInfo != null && TempAbDic.ContainsKey(abInfo.abName))
                    {

                        TempAbDic[abInfo.abName].refCount -= 1;
                    }

                    mDicAssets.Remove(key);
                    Debuger.Log("释放资源：" + key);
                }
            }
        }

    }
    /// <summary>
    /// 卸载ab资源
    /// </summary>
    void UnLoadAB() {
        Queue<string> temp_AbQue = new Queue<string>();

        foreach (var key in TempAbDic) {
            // Names are collected first because removing from a Dictionary while enumerating it
            // throws. Unload(true) also destroys objects loaded from the bundle.
            if (key.Value.refCount <= 0) {
                temp_AbQue.Enqueue(key.Key);
            }
        }
        foreach (var key in temp_AbQue) {
            if (TempAbDic.ContainsKey(key)) {
                TempAbDic[key].assetbundle_obj.Unload(true);
                TempAbDic.Remove(key);
                Debuger.Log("释放AB：" + key);
            }
        }
    }

    void UnLoadAllAB(bool Force=false)
    {
        foreach (var key in TempAbDic)
        {
            if (key.Value != null)
            {
                // With Force false, objects already loaded from the bundle stay alive; with true
                // they are destroyed.
                key.Value.assetbundle_obj.Unload(Force);
            }
        }
         TempAbDic.Clear();
        Debuger.LogJH("清理所有Ab资源");

    }

    public void GC()
    {
        StartCoroutine(StartGC());
    }
    
    IEnumerator StartGC() {
        Debuger.LogWarning("启动GC");
        System.GC.Collect();
        // Any plain value yielded from a Unity coroutine waits one frame, so asset unloading runs
        // a frame after Collect.
        yield return 10;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// resIniDic is kept, so InitResMgr will not rebuild it. abInfoDic is cleared, so bundle assets
    /// are unknown to Load until LoadAbPathInfo runs again through LoadAsset.
    /// </summary>
    public void ForceReleaseRes()
    {
        mDicAssets.Clear();
        mLoadIn.Clear();
        mLoadWait.Clear();
        abInfoDic.Clear();
        mOldRes.Clear();
        UnLoadAllAB(true);
        resCfg = new SceneCfg();
        SentiWords = null;
        GC();
    }

    #endregion

    #region 功能类

    /// <summary>
    /// ab请求信息
    /// </summary>
    private class ABReqInfo {
        /// <summary>
        /// ab路径
        /// </summary>
        private string AssetPathUrl;
        /// <summary>
        /// ab名
        /// </summary>
        public string mAssetName;
        /// <summary>
        /// ab加载完成回调列表
        /// </summary>
        public List<ListenerInfo> loadFinishListener = new List<ListenerInfo>();
        /// <summary>
        /// 引用次数
        /// </summary>
        public int refCount = 0;

        /// <summary>
        /// ab包资源
        /// </summary>
        public AssetBundle assetbundle_obj = null;

        /// <summary>
        /// Handle of the async file load started by DoAsync; IsDone polls it.
        /// </summary>
        private AssetBundleCreateRequest LoadFromFile = null;

        /// <summary>
        /// Set when DoAsync meets a bundle that is already loaded, so IsDone reports finished
        /// without a new file load.
        /// </summary>
        bool IsStack = false;

        public ABReqInfo(string abName) {
            mAssetName = abName;
            // Example: bundle "ui" checks DataPath + "Android/ui" first and otherwise uses the app
            // streaming path with the same suffix.
            if (File.Exists(GameSetting.DataPath + ResMgr.Instance.TarAbPath + "/" + abName)) {
                AssetPathUrl = GameSetting.DataPath + ResMgr.Instance.TarAbPath + "/" + abName;
            }
            else
            {
                AssetPathUrl = GameSetting.AppStreamingPath() + ResMgr.Instance.TarAbPath + "/" + abName;
            }
        }

        public void DoAsync() {
            if (assetbundle_obj != null) 
            {
                IsStack = true;
            }
            else
            {
                Debuger.Log("异步加载资源地址是：" + AssetPathUrl);
                LoadFromFile = AssetBundle.LoadFromFileAsync(AssetPathUrl);
            }
        }

        public void Do() {
            Debuger.Log("加载资源地址是：" + AssetPathUrl);
            assetbundle_obj = AssetBundle.LoadFromFile(AssetPathUrl);
        }

        /// <summary>
        /// Turns true once the async load ends; a bundle it yields is copied into assetbundle_obj
        /// for LoadAbFinish, which hands null to the listeners when there is none.
        /// </summary>
        public bool IsDone {
            get {
                if (IsStack)
                {
                    return IsStack;
                }
                else if (LoadFromFile != null && LoadFromFile.isDone)
                {
                    if (LoadFromFile.assetBundle != null)
                    {
                        Debuger.Log("加载AB成功： " + mAssetName);
                        assetbundle_obj = LoadFromFile.assetBundle;
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
                else 
                { 
                    return false; 
                }
            }
            
        }

        public void Dispose() {
            if (LoadFromFile != null)
            {
                LoadFromFile = null;
            }
            if (loadFinishListener != null) {
                loadFinishListener.Clear();
            }
        }

        /// <summary>
        /// No duplicate check: the same asset requested twice adds two entries, and each gets its
        /// own callback.
        /// </summary>
        public void AddListener(string assetName, Action<object> listener, bool isKeepInMemory) {
            ListenerInfo info = new ListenerInfo(assetName, listener, isKeepInMemory);
            loadFinishListener.Add(info);
        }

    }
    /// <summary>
    /// 资源监听类
    /// </summary>
    public class ListenerInfo {
        public string assetName;
        public Action<object> listener = null;
        public bool mIsKeepInMemory = false;

        public ListenerInfo(string _assetName, Action<object> _listener, bool _isKeepInMemory) {
            assetName = _assetName;
            listener = _listener;
            mIsKeepInMemory = _isKeepInMemory;
        }
    }

    public class ResInfo {
        public string assetName;
        public string path;
        public string _IsResources;
        public bool IsResources
        {
            get
            {
                // Case-sensitive, so "True" or "1" count as false.
                if (_IsResources == "true")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public ResInfo(string _name, string _path, string _isres) {
            assetName = _name;
            path = _path;
            _IsResources = _isres;
        }
    }

    public class AbInfo {
        public string assetName;
        public string fullName; //资源完整名称
        public string abName;  //ab包名

        public AbInfo(string _assetName, string _fullName, string _abName) {
            abName = _abName;
            assetName = _assetName;
            fullName = _fullName;
        }
    }

    /// <summary>
    /// The keep flag comes from the request that stored this pack; cache hits never change it, and
    /// PushUnLoadAsset reads it.
    /// </summary>
    class AssetPack {
        public bool isKeepInMemory;
        public object asset;

        public AssetPack(object _asset, bool _isKeepInMemory) {
            asset = _asset;
            isKeepInMemory = _isKeepInMemory;
        }
    }
    #endregion

}
