/*
 * Keeps one lazily created instance holding a scene name string, shared by every caller of
 * GetInstance.
 */
using UnityEngine;
public class SysGlobal 
{
    static SysGlobal instance;

    string m_scene_name;
    static public SysGlobal GetInstance()
    {
        
        if (instance == null)
        {
            instance = new SysGlobal();
        }
        return instance;
    }

    /// <summary>
    /// Returns null until a value is first assigned.
    /// </summary>
    public string scene_name { get => m_scene_name; set => m_scene_name = value; }
}
