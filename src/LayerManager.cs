using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// UI layers: LayerIndex.UI is SceneMgr's WindowsHolder, LayerIndex.Top its TopWindowsHolder.
/// </summary>
public static class LayerManager
{
    public static Dictionary<int, Transform> uiLayerDics
    {
        get
        {
            return new Dictionary<int, Transform>
            {
                { GameConstManager.LayerIndex.UI, SceneMgr.Instance.WindowsHolder },
                { GameConstManager.LayerIndex.Top, SceneMgr.Instance.TopWindowsHolder },
            };
        }
    }

    /// <summary>
    /// Any value other than Top (Lua passes 0 when it gives none) is the UI layer.
    /// </summary>
    public static int ParsingLayerOrder(int layer)
    {
        return layer == GameConstManager.LayerIndex.Top ? layer : GameConstManager.LayerIndex.UI;
    }

    public static int GetLayerByWindowName(string winName)
    {
        return SceneMgr.Instance.TopWindowsHolder.Find(winName) != null ? GameConstManager.LayerIndex.Top : GameConstManager.LayerIndex.UI;
    }

    /// <summary>
    /// The open windows on every layer, all or those named winName.
    /// </summary>
    public static List<UIBase> OpenWindows(string winName = null)
    {
        return uiLayerDics.Values.SelectMany(t => t.GetComponentsInChildren<UIBase>())
            .Where(w => w.IsOpen && w.panelName != null && (winName == null || w.panelName == winName)).ToList();
    }
}
