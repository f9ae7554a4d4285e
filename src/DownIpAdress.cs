/// <summary>
/// DownloadMgr's download address choice.
/// </summary>
public enum DownIpAdress
{
    本地,
    测试,
    正式,
}
