/// <summary>
/// Static wrapper that logs an APK path, passes it to SDKMgr.Instance.InstallApk, and logs any
/// exception instead of throwing.
/// </summary>
public class SDKUtil
{
	/// <summary>
	/// 调用到APK安装
	/// </summary>
	/// <param name="path"></param>
	public static void InstallApk(string path)
	{
		Debuger.Log("安装游戏包路径：" + path);
		try
		{
			SDKMgr.Instance.InstallApk(path);

		}
		catch (System.Exception e)
		{
			Debuger.Log("安装失败" + e.ToString());
		}
	}
}
