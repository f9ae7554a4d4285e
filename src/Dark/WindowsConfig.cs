using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dark
{
    /// <summary>
    /// The window configuration, Resources/WindowConfig.json: {"windows":[WindowConf, ...]}.
    /// </summary>
    public static class WindowsConfig
    {
        [Serializable]
        class ConfigFile
        {
            public List<WindowConf> windows = new List<WindowConf>();
        }

        static List<WindowConf> windows;

        /// <summary>
        /// null when the name has no entry.
        /// </summary>
        public static WindowConf GetConfigByName(string name)
        {
            if (windows == null)
                windows = JsonUtility.FromJson<ConfigFile>((Resources.Load("WindowConfig") as TextAsset).text).windows;
            return windows.Find(w => w.winName == name);
        }
    }
}

/// <summary>
/// One window: prefab name and folder, closes on Esc, prefab kept after closing.
/// </summary>
[Serializable]
public class WindowConf
{
    public string winName;
    public string folder;
    public bool isESC;
    public bool IsCache;
}
