/*
 * Static wrappers over unscaled time, which keep advancing while Time.timeScale is zero.
 */
using LuaFramework;
using UnityEngine;

/// <summary>
/// 不受暂停timescale影响的Time脚本
/// </summary>
public class RealTime : MonoBehaviour
{
    public static float time
    {
        get
        {
            return Time.unscaledTime;
        }
    }

    public static float deltaTime
    {
        get
        {
            return Time.unscaledDeltaTime;
        }
    }
}
