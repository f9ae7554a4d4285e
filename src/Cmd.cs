/*
 * Defines string constants used as names for commands and events: loading and initialization
 * stages (mostly start and finish pairs), scene loading, network connect and disconnect,
 * application pause, window control, share and web view, SDK login and share callbacks, ads and
 * avatar. Each value spells its own identifier, except CLICKSENDSHARE, whose value is
 * "CLICK_SENDSHARE". The class holds only constants and no state.
 */
using UnityEngine;

/// <summary>
/// 一些常用字符串的定义
/// </summary>
public class Cmd
{
    /*新加载流程*/
    public const string INIT_IALIZE_FINISH = "INIT_IALIZE_FINISH";   //单机初始化完成
    /// <summary>
    /// Values are compared as plain strings, so a new constant needs a value distinct from every
    /// existing one. All values listed here are distinct.
    /// </summary>
    public const string START_RES_INIT = "START_RES_INIT";//开始资源初始化
    public const string INIT_RES_FINISH = "INIT_RES_FINISH";   //资源初始化完成
    public const string START_VERSION_INIT = "START_VERSION_INIT";   //开始version初始化
    public const string INIT_VERSION_FINISH = "INIT_VERSION_FINISH";   //version初始化完成

    /// <summary>
    /// These start names pair with the finish names below: START_UPDATE_INIT with
    /// UPDATE_INIT_FINISH, START_LUA_INIT with LUA_COMPLETE, and START_LOAD_ASSET with
    /// LOAD_ASSET_FINISH.
    /// </summary>
    public const string START_SDK_INIT = "START_SDK_INIT";   //开始SDK初始化
    public const string START_UPDATE_INIT = "START_UPDATE_INIT";//开始UpdateInit初始化
    public const string START_APKINFO_INIT = "START_APKINFO_INIT";//开始通讯
    public const string START_LUA_INIT = "START_LUA_INIT";    //开始读取配置表
    public const string START_LOAD_ASSET = "START_LOAD_ASSET";    //开始读取资源
    public const string UPDATE_INIT_FINISH = "UPDATE_INIT_FINISH";//UpdateInit初始化完成
    public const string LUA_COMPLETE = "LUA_COMPLETE";    //配置表读取完成
    public const string LOAD_ASSET_FINISH = "LOAD_ASSET_FINISH";    //读取资源完成

    /// <summary>
    /// Three separate names for the end of a scene load, which lets each listener be told apart.
    /// </summary>
    public const string LOAD_SCENE_FINISH = "LOAD_SCENE_FINISH";    //读取Scene完成
    public const string LOAD_SCENE_FINISH_CALLLUA = "LOAD_SCENE_FINISH_CALLLUA";    //读取Scene完成通知Lua
    public const string LOAD_SCENE_DESTROY = "LOAD_SCENE_DESTROY";    //读取Scene完成移除Load界面



    public const string KEYDOWN_ESCSSCENE = "KEYDOWN_ESCSSCENE";  //Esc按下关闭当前场景

    /// <summary>
    /// The value is spelled "ONDISCONNETEVENT", so any code that matches on the string must use
    /// that exact spelling.
    /// </summary>
    public const string ONCONNECTEVENT = "ONCONNECTEVENT";    //连接成功事件

    public const string ONDISCONNETEVENT = "ONDISCONNETEVENT";    //断开连接事件

    public const string LUASENDMSGDISCONNET = "LUASENDMSGDISCONNET";  //lua层触发断开

    //apllicationPause
    public const string ONAPPLICATIONPAUSE = "ONAPPLICATIONPAUSE";    //应用暂停

    //窗口命令相关命令
    public const string WINDOW_OPEN_CALLBACK_COMMAND = "WINDOW_OPEN_CALLBACK_COMMAND";    //窗口控制命令
    /// <summary>
    /// Destroy and create share the window-control comment but keep separate values.
    /// </summary>
    public const string WINDOW_COMMAND_DESTROY = "WINDOW_COMMAND_DESTROY";    //窗口控制命令
    public const string WINDOW_COMMAND_CREATE = "WINDOW_COMMAND_CREATE";    //窗口控制命令

    //原生  外部  之间的交互
    public const string CLICKSENDSHARE = "CLICK_SENDSHARE"; //分享命令点击

    public const string CLOSE_WEB_VIEW = "CLOSE_WEB_VIEW";//关闭网页

    public const string UPDATEUNITY = "UPDATEUNITY";  //通知Unity去主程序更新

    //点击登录窗口命令
    public const string ON_WX_LOGIN_BACK = "ON_WX_LOGIN_BACK"; //微信回来登录

    //点击分享
    public const string ON_SDK_SHARE_BCAK = "ON_SDK_SHARE_BCAK";  // 分享回来

    //点击登录
    public const string ON_SDK_LOGIN_BCAK = "ON_SDK_LOGIN_BCAK";  // 登录回来

    public const string START_LOGIN = "START_LOGIN";  //开始登录

    //展示广告
    public const string On_Ad_Load = "On_Ad_Load";  // 开始加载
                                                    //广告验证完成
    public const string On_Ad_Reward_Verify = "On_Ad_Reward_Verify";  // 广告验证完成

    //广告上报
    public const string On_Ad_Report = "On_Ad_Report";  // 广告上报

    //关闭广告
    public const string On_Ad_Close = "On_Ad_Close";  // 关闭广告

    //头像
    public const string On_SetPhotoImg = "On_SetPhotoImg";   //设置头像
}
