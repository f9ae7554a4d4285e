using System;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 所有的UI界面类都会继承自UIBase
/// </summary>
public abstract class UIBase : MonoBehaviour
{
    
    /// <summary>
    /// 界面的动画类型
    /// </summary>
    [NonSerialized] public int AnimationType;

    /// <summary>
    ///界面名称
    /// </summary>
    [NonSerialized] public string UIName;

    /// <summary>
    /// 该界面的黑色半透明背景
    /// </summary>
    [NonSerialized] public GameObject BlackBg;
    private GameObject mGo = null;

    /// <summary>  
    /// 界面是否已打开
    /// </summary>  
    public bool IsOpen
    {
        // A window under an inactive parent counts as closed, because it must be active both
        // itself and in the hierarchy.
        get { return this.CacheGameobject != null && (this.CacheGameobject.activeSelf && this.CacheGameobject.activeInHierarchy); }
    }

    /// <summary>
    /// 字典框GameObject
    ///通过该字段，可访问隐藏的窗体
    /// </summary>
    public GameObject CacheGameobject
    {
        // A value set earlier wins; otherwise this component's gameObject is cached on the first
        // read. The ?? is a plain reference check, not Unity's destroyed-object check.
        get { return this.mGo = this.mGo ?? base.gameObject; }
        set
        {
            mGo = value;
        }

    }
    /// <summary>
    /// 界面创建时由UIManager调用
    /// </summary>
    /// <param name="param1"></param>
    public virtual void Create(object param1)
    {
        this.OnCreate(param1);
    }
    /// <summary>
    /// 界面显示时由UIManager调用
    /// </summary>
    /// <param name="param1"></param>
    public virtual void Show(object param1)
    {
        // Activated before OnShow, so subclasses run with the window already visible.
        this.CacheGameobject.SetActive(true);
        this.OnShow(param1);
    }

    protected abstract void OnCreate(object param1);
    protected abstract void OnShow(object param1);

    /// <summary>
    /// Set by WindowManager.ShowWindow; a window closes through its panelName.
    /// </summary>
    [NonSerialized] public string panelName;
    [NonSerialized] public int layerIndex;
    [NonSerialized] public bool isESC;
    [NonSerialized] public object Parameter;
    [NonSerialized] public DestroyData destroyData;
    public UITouchType touchType = UITouchType.UITouch;

    /// <summary>
    /// Create and Show with the window's Parameter, so OnCreate and OnShow receive it.
    /// </summary>
    public void ResolveParameter()
    {
        Create(Parameter);
    }

    public void Show()
    {
        Show(Parameter);
    }

    /// <summary>
    /// The prefab DestroyWindow unloads for a window that is not cached.
    /// </summary>
    public class DestroyData
    {
        public string dirPath;
        public string prefabName;

        public DestroyData(string dirPath, string prefabName)
        {
            this.dirPath = dirPath;
            this.prefabName = prefabName;
        }
    }

}
