/*
 * Opens and closes UI window prefabs under layer transforms, using the project's resource, layer,
 * input and event managers. ShowWindow looks up the window's config and loads its prefab. It then
 * instantiates and configures the window, fades it in, and calls Show when the fade ends. Closing
 * is event-driven: CloseWindow raises CloseWindows, and the listener added in Awake hides, unloads
 * and destroys every open window with that name. Dialogs and tips reuse the DialogUI window with a
 * five-slot object array as parameter, and tips close themselves from a coroutine after a delay.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
/// <summary>
/// 窗口管理器
/// </summary>
public class WindowManager : BaseComponent<WindowManager>
{
    /// <summary>
    /// Registers OnCloseWindows on the shared event center; CloseWindow depends on this listener to
    /// do the actual closing.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        EventCenterManager.Instance.AddListener(GameConstManager.EventConfig.CloseWindows, OnCloseWindows);
    }

    /// <summary>
    /// Hides and destroys every open window of that name; one that is not cached also releases its prefab.
    /// </summary>
    void OnCloseWindows(object winName)
    {
        foreach (UIBase win in LayerManager.OpenWindows((string)winName)) HideWindow(win);
    }

    void HideWindow(UIBase win)
    {
        // Stops the fade tween first, so its OnComplete cannot call Show on a window that is being
        // destroyed.
        win.GetComponent<CanvasGroup>().DOKill();
        win.CacheGameobject.SetActive(false);
        // Releases the pooled prefab before the instance is destroyed; for cached windows
        // DestroyWindow returns without doing anything.
        DestroyWindow(win);
        Destroy(win.CacheGameobject);
    }

    /// <summary>
    /// 显示窗口
    /// </summary>
    /// <param name="name">窗口名字</param>
    /// <param name="layer">窗口的层级（枚举类型自定义）</param>
    /// <param name="args">需要往窗口脚本传的数据OpenUIParameter里面</param>
    /// <param name="isNew">是否再开一个相同的窗口</param>
    /// <param name="iscache">是否缓存窗口</param>
    /// <param name="IsSendOpenEvent">是否开启打开窗口事件</param>
    public void ShowWindow(string name, int layer, object args = null, bool isNew = false, bool iscache = false, Action cbShowInEndFun = null,bool IsSendOpenEvent = true)
    {
        layer = LayerManager.ParsingLayerOrder(layer);
        // name must have a config entry: its folder is where the prefab is loaded from, and its
        // IsCache decides whether closing releases the prefab.
        WindowConf stConfig = Dark.WindowsConfig.GetConfigByName(name);
        string dirPath = stConfig.folder;

        UIBase obj = null;
        // Everything below runs inside the load callback; obj is only assigned there.
        ResManager.LoadPrefabByDir(dirPath, name, (GameObject prefab) =>
        {
            GameObject goSurface = GameObject.Instantiate<GameObject>(prefab);
            goSurface.transform.SetParent(LayerManager.uiLayerDics[layer], false);

            RectTransform rect = goSurface.transform as RectTransform;
            if (rect != null)
            {
                rect.anchoredPosition = Vector3.zero;
                rect.sizeDelta = Vector3.zero;
                rect.localScale = Vector3.one;
            }

            // Prefabs without a UIBase get a UIModule added, so every opened window carries the
            // fields set below.
            obj = goSurface.GetComponent<UIBase>();
            if (obj == null) obj = goSurface.AddComponent<UIModule>();
            obj.panelName = name;
            obj.layerIndex = layer;
            obj.isESC = stConfig.isESC;
            obj.Parameter = args;
            
            // Parameter has to be assigned before ResolveParameter runs.
            obj.ResolveParameter();
            
            // Instantiate names the copy with a (Clone) suffix; renaming it to the plain window
            // name lets CurWindowIsOpen and GetWindowOBj find it with GameObject.Find.
            goSurface.name = name;
            
            InputManager.Instance.SetUITouch(obj.touchType);
            if (IsSendOpenEvent)
            {
                EventCenterManager.Instance.Trigger(GameConstManager.EventConfig.OpenWindows, obj.panelName);
            }

            // Only non-cached windows get destroyData, which DestroyWindow later uses to unload
            // the prefab from the pool.
            if (stConfig.IsCache != true)
            {
                obj.destroyData = new UIBase.DestroyData(stConfig.folder, stConfig.winName);
            }

            // Runs before the fade starts, so before the window's Show.
            cbShowInEndFun?.Invoke();
            
            Action cbShowFun= delegate
            {
                obj.Show();
            };
            var canvasGroupView = goSurface.GetComponent<CanvasGroup>();
            if (canvasGroupView == null)
            {
                canvasGroupView = goSurface.AddComponent<CanvasGroup>();
            }
            // Starts fully transparent; Show runs only after the 0.2 second fade to alpha 1
            // completes.
            canvasGroupView.alpha = 0;

            canvasGroupView.DOFade(1, 0.2f).OnComplete((() =>
            {
                cbShowFun();
            }));
        });
    }
    /// <summary>
    /// 关闭窗口
    /// </summary>
    public void CloseWindow(string winName)
    {
         // Handled by OnCloseWindows, which closes every open window with this name, not just one.
         EventCenterManager.Instance.Trigger(GameConstManager.EventConfig.CloseWindows,winName);
        // Only windows on the UI layer reset touch input to NoTouch.
        if (LayerManager.GetLayerByWindowName(winName) == GameConstManager.LayerIndex.UI)
        {
            InputManager.Instance.SetUITouch(UITouchType.NoTouch);
        }
    }
    /// <summary>
    /// 清理资源
    /// </summary>
    public void DestroyWindow(UIBase uiBase)
    {
        // Null for cached windows or after an earlier call, so the pool is unloaded at most once
        // per window.
        if(uiBase.destroyData == null) return;
        ResManager.UnLoadFromPool(uiBase.destroyData.dirPath, uiBase.destroyData.prefabName);
        uiBase.destroyData = null;
    }

    /// <summary>
    /// True whenever WindowsConfig has an entry for name; it does not look at instantiated windows.
    /// </summary>
    public bool CurWinIsLoad(string name)
    {
        if (Dark.WindowsConfig.GetConfigByName(name) != null)
            return true;
        return false;
    }
    
    /// <summary>
    /// 判断窗口是否加载显示中
    /// </summary>
    public bool CurWindowIsOpen(string name)
    {
        // GameObject.Find returns only active objects, so an inactive window counts as closed,
        // while any active object with this name matches.
        GameObject go = UnityEngine.GameObject.Find(name);
        if (go != null)
        {
            return true;
        }
        return false;
    }
    
    public UIBase GetWindowOBj(string name)
    {
        GameObject go = UnityEngine.GameObject.Find(name);
        if (go != null)
        {
            return go.GetComponent<UIBase>();
        }
        return null;
    }
     /// <summary>
    /// 关闭所有界面，一般在场景切换时用到
    /// </summary>
    public  void CloseAllWindow()
    {
        if (!InputManager.Instance.IsInit) return;
        // Each name goes through CloseWindow, so two windows sharing a name both close on the
        // first call.
        foreach (UIBase win in LayerManager.OpenWindows()) CloseWindow(win.panelName);
        InputManager.Instance.SetUITouch(UITouchType.NoTouch);
    }

    /// <summary>
    /// Reports the current touch mode rather than the window list: true unless it is NoTouch.
    /// </summary>
    public bool GetCurOpenUI()
    {
        if (InputManager.Instance.uiTouchType == UITouchType.NoTouch)
            return false;
        else
            return true;
    }
    
    
    
    
    /// <summary>
    /// DialogUI receives this array as Parameter in the order tips, right, left, rightBtn, leftBtn.
    /// </summary>
    public void ShowDialog(string tips, Action right = null, Action left = null, string rightBtn = null, string leftBtn = null, bool isTime = false)
    {
        ShowWindow("DialogUI", GameConstManager.LayerIndex.UI, new object[] { tips, right, left, rightBtn, leftBtn });
    }
    
    public void ShowWaringDialog(string tips, Action right = null, Action left = null, string rightBtn = null, string leftBtn = null, bool isTime = false)
    {
        ShowDialog(tips, right, left, rightBtn, leftBtn, isTime);
    }
    
    
    /// <summary>
    /// 显示提示信息（独立的窗口）,  无标题，内容不多
    /// </summary>
    /// <param name="text">提示内容</param>
    /// <param name="time">显示时间</param>
    public void ShowTips(string text, float time = 1.5f)
    {
        // Same five-slot layout as ShowDialog with no callbacks or labels; this array instance
        // also identifies the tip when it is closed.
        object[] tip = new object[] { text, null, null, null, null };
        ShowWindow("DialogUI", GameConstManager.LayerIndex.UI, tip);
        StartCoroutine(CloseTips(time, tip));
    }

    /// <summary>
    /// Closes only the window that this tip opened; other dialogs stay open.
    /// </summary>
    IEnumerator CloseTips(float time, object tip)
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 keeps the tip open.
        yield return new WaitForSeconds(time);
        foreach (UIBase win in LayerManager.OpenWindows("DialogUI"))
        {
            // Reference comparison: a second tip opened meanwhile has its own array and is
            // skipped.
            if (win.Parameter != tip) continue;
            // Hides directly instead of raising CloseWindows, which would close every DialogUI.
            HideWindow(win);
            InputManager.Instance.SetUITouch(UITouchType.NoTouch);
        }
    }



}
