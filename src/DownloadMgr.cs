/*
 * Picks a download base URL in Awake from the inspector-chosen 下载地址 value, logs it, and publishes
 * the component through the static Instance. StartDownLoad does no downloading itself: it only
 * raises the START_UPDATE_INIT event for its listeners.
 */
using UnityEngine;

public class DownloadMgr : MonoBehaviour
{ 
    public DownIpAdress 下载地址;

    private string DownloadURL = "http://192.168.00.000:0000/";
    public static DownloadMgr Instance { get; private set; }
    public void Awake()
    {
        Instance = this;
        switch (下载地址)
        {
            case DownIpAdress.本地:
                DownloadURL = "http://apk/";
                Debuger.LogWarning("你现在链接的下载ip是"+DownloadURL);
                break;
            case DownIpAdress.测试:
                DownloadURL = "http://apk/";
                Debuger.LogWarning("你现在链接的下载ip是" + DownloadURL);
                break;
            case DownIpAdress.正式:
                DownloadURL = "http://apk/";
                Debuger.LogWarning("你现在链接的下载ip是" + DownloadURL);
                break;
            // A value outside the three listed cases keeps the field's initial URL and only logs a
            // warning.
            default:
                Debuger.LogWarning("你的操作有误！！！！！！！！！！");
                break;
        }
    }
    /// <summary>
    /// 开始热更新
    /// </summary>
    public void StartDownLoad()
    {
        EventDispatcher.Dispatch(Cmd.START_UPDATE_INIT);
    }
}
