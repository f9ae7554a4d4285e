using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 场景组配置
/// </summary>
[System.Serializable]
public class SceneGroupCfg {
    /// <summary>
    /// 场景名
    /// </summary>
    public string sceneName;
    /// <summary>
    /// 偌相同名字的资源是否常驻内存
    /// </summary>
    public bool isKeepInMemory = false;
    /// <summary>
    /// 多点触控
    /// </summary>
    public bool MultiTouch = false;
    /// <summary>
    /// 是否显示等待动画
    /// </summary>
    public bool isShowWait = false;
    /// <summary>
    /// 本场景组关联的资源
    /// </summary>
    public List<string> keys = new List<string>();
}

/// <summary>
/// 资源组信息
/// </summary>
[System.Serializable]
public class GroupInfoData {
    /// <summary>
    /// 资源名
    /// </summary>
    public string name;
    /// <summary>
    /// 资源路径
    /// </summary>
    public string path;
    /// <summary>
    /// 是否常驻内存
    /// Unlike SceneGroupCfg, entries here default to staying in memory.
    /// </summary>
    public bool isKeepInMemory = true;
    /// <summary>
    /// 是否是Resources目录下的资源
    /// </summary>
    public bool isResourcesPath;
    public string abname;
    public string type;
    /// <summary>
    /// Compares memory, location and name fields only; a difference in abname or type alone does
    /// not count as dirty.
    /// </summary>
    public bool IsDirty(GroupInfoData data) {
        return
            data.isKeepInMemory != this.isKeepInMemory
            || data.isResourcesPath != this.isResourcesPath
            || data.name != this.name
            || data.path != this.path;
    }
}
