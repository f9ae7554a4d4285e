/*
 * Wraps the OpenInstall Unity component that sits on the same GameObject. InitOpenninStall must
 * run first: it stores that component and registers the wakeup logging callback, and every other
 * method calls through the stored reference. openGetInstall asks for install parameters. Its
 * callback parses the bound data as JSON into OpenData and, depending on whether a channel code is
 * present, copies a numeric channel code from AppMgr into ChannelInfo and records the referrer.
 */
using io.openinstall.unity;
using UnityEngine;

/// <summary>
/// Shape of the bound-data JSON read in getInstallFinish. JsonUtility matches these public field
/// names to the JSON keys, so renaming a field changes what gets parsed.
/// </summary>
[System.Serializable]
public class OpenData
{
    public string ChannelCode;
    public string UserID;
}

public class OpenninStallMgr : MonoBehaviour
{
    /// <summary>
    /// Stays null until Awake runs, and any later instance's Awake replaces it.
    /// </summary>
    private static OpenninStallMgr _instance;

    public static OpenninStallMgr Instance
    {
        get { return _instance; }
    }


    void Awake()
    {
        _instance = this;
    }

    // 记得OpenInstall 是继承于 MonoBehaviour 的，OpenninStall对象也必须继承它
    OpenInstall openinstall;

    public void InitOpenninStall()
    {
        // OpenInstall 被封装为 OpenInstall类，调用OpenInstall提供的方法时，始终使用OpenInstall实例调用
        openinstall = this.GetComponent<OpenInstall>();
        // 注册全局的获取唤醒的回调
        openinstall.RegisterWakeupHandler(getWakeupFinish);
        Debuger.Log("初始化OpenninStall");
    }

    /**
 * 全局获取唤醒参数的回调方法
 */
    public void getWakeupFinish(OpenInstallData wakeupData)
    {
        Debuger.Log("OpenInstallUnity getWakeupFinish : " +
                 "渠道编号=" + wakeupData.channelCode + "， 自定义数据=" + wakeupData.bindData);
    }

    /**
     * 获取安装参数的方法
     */
    public void openGetInstall()
    {
        // Timeout value passed straight to GetInstall; getInstallFinish runs later, when the SDK
        // answers.
        int outTime = 3;
        openinstall.GetInstall(outTime, getInstallFinish);
    }

    /**
     * 获取安装参数的回调方法
     */
    public void getInstallFinish(OpenInstallData installData)
    {
        Debuger.Log("OpenInstallUnity getInstallFinish : " +
                 "渠道编号=" + installData.channelCode + "，自定义数据=" + installData.bindData);
        // Empty bind data skips parsing and leaves ChannelInfo untouched, so only the final two
        // logs run.
        if (installData.bindData != "")
        {
            OpenData data = JsonUtility.FromJson<OpenData>(installData.bindData);
            // Example: bind data {"ChannelCode":"5","UserID":"u1"} takes this branch, so
            // channelCode comes from AppMgr's ShareChannelCode and ReferrerID becomes "u1".
            // Without ChannelCode, only AppMgr's ChannelCode is used and ReferrerID keeps its old
            // value.
            if (data.ChannelCode != "" && data.ChannelCode != null)
            {
                //从openinstall获取的是分享的渠道，赋值给 游戏自身的上次渠道变量
                if (NumUtil.IsNumber(AppMgr.Instance.ShareChannelCode))//填自定义的渠道
                {
                    ChannelInfo.channelCode = int.Parse(AppMgr.Instance.ShareChannelCode);
                }
                ChannelInfo.ReferrerID = data.UserID;
            }
            else
            {
                if (NumUtil.IsNumber(AppMgr.Instance.ChannelCode))//填自定义的渠道
                {
                    ChannelInfo.channelCode = int.Parse(AppMgr.Instance.ChannelCode);
                }
            }
            Debuger.Log("channelCode:"+ ChannelInfo.channelCode);
            Debuger.Log("ReferrerID:"+ ChannelInfo.ReferrerID);
        }
        Debuger.Log("Last_channelCode:"+ ChannelInfo.channelCode);
        Debuger.Log("Last_ReferrerID:"+ ChannelInfo.ReferrerID);
    }

    /**
     * 上报注册的方法
     */
    public void openReportRegister()
    {
        openinstall.ReportRegister();
    }

    /**
     * 数据效果点统计
     */
    public void openReportEffectPoint()
    {
        // Always reports the fixed point name "effect_test" with value 1.
        openinstall.ReportEffectPoint("effect_test", 1);
    }
}
