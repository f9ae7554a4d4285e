/*
 * Holds the string names of the known scenes as constants.
 */
using UnityEngine;

public class SceneDef
{
    public const string scene_Open = "Open";//开机
    public const string scene_main = "Main";
    public const string scene_entrance = "Entrance";//认证加载入口场景（无界面显示）
}
