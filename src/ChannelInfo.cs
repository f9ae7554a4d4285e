/// <summary>
/// Static channel settings: a constant app ID, a settable channel code and a referrer code that
/// starts null.
/// </summary>
public class ChannelInfo
{
    // 正式服AppID
    public const string AppID = "YOUR_WECHAT_APP_ID";
    // 渠道平台Code
    public static int channelCode;
    // 推荐码
    public static string ReferrerID = null;
}
