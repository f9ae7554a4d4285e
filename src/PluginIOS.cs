/*
 * Declares static bindings to native functions linked into the iOS app binary through
 * "__Internal". They cover login, an install check, clipboard copy, battery, advertising
 * identifier, sharing, disk space, payment, app jump, channel and photo picking. Each call
 * resolves only where those symbols exist, so it fails on other platforms.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class PluginIOS
{

    [DllImport("__Internal", EntryPoint = "_wxLogin")]
    public static extern void _wxLogin();

    [DllImport("__Internal", EntryPoint = "_isWXInstall")]
    public static extern bool _isWXInstall();

    [DllImport("__Internal", EntryPoint = "_copyStr")]
    public static extern void _copyStr(string str);

    [DllImport("__Internal", EntryPoint = "_getBatteryLevel")]
    public static extern float _getBatteryLevel();

    /// <summary>
    /// Unlike the other symbols it has no leading underscore, and the native side must export
    /// exactly this name.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "getBatteryStateInt")]
    public static extern int getBatteryStateInt();

    [DllImport("__Internal", EntryPoint = "_getIDFA")]
    public static extern string _getIDFA();

    [DllImport("__Internal", EntryPoint = "_shareWX")]
    public static extern void _shareWX(string url, string title, string desc, string iconUrl, bool isToFriend);

    [DllImport("__Internal", EntryPoint = "_getDiskSpace")]
    public static extern ulong _getDiskSpace();
    //调用支付
    [DllImport("__Internal", EntryPoint = "_wxPoy")]
    public static extern void _wxPoy(string prepId, string checkCode);
    [DllImport("__Internal", EntryPoint = "_aliPoy")]
    public static extern void _aliPoy(string prepId);

    [DllImport("__Internal", EntryPoint = "_jumpToWechat")]
    public static extern void _jumpToWechat();
    [DllImport("__Internal", EntryPoint = "_getIOSChannel")]
    public static extern string _getIOSChannel();

    [DllImport("__Internal", EntryPoint = "_getIOSPhoto")]
    public static extern void _getIOSPhoto();
}
