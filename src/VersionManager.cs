/*
 * Runs the update in order: InitApkInfoVo requests the apk info, OnApkInfo stores it and starts
 * the list comparison (on Android without storage permission it asks for that first),
 * IDownVersions downloads every newer file, and CompareBigVersionUpdate finishes or fetches and
 * installs the apk. DownVersions and CompareBigVersionUpdate depend on apkInfo having been set by
 * OnApkInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Hot update, on the Update_UI prefab: apk info from the server, then every resource file the
/// server's version list has newer (VFStruct rows) into GameSetting.DataPath, then the big-version
/// (apk) check. Any failure shows the warning dialog, whose confirm restarts the update.
/// </summary>
public class VersionManager : MonoBehaviour
{
    /// <summary>
    /// The server's /apkInfo answer, e.g. {"version":"1.0.1","apkUrl":"game.apk","resUrl":"res/"}.
    /// Urls not starting with "http" are relative to AppMgr.ApkInfoUrl.
    /// </summary>
    public class ApkInfoVo
    {
        public string version;
        public string apkUrl;
        public string resUrl;
    }

    /// <summary>
    /// Version list: &lt;Root&gt;&lt;File file="a/b.txt" md5="..." size="12" resId="2"/&gt;&lt;/Root&gt;, on the
    /// server under resUrl, locally in GameSetting.DataPath (after an update) or StreamingAssets.
    /// </summary>
    public const string VersionListName = "VersionList.xml";

    public Slider UpdateLoadingSlider;
    public Text titleText;
    public Text progressText;
    public ApkInfoVo apkInfo;
    private Tweener mTweener;

    public void SetLoadingTitle(string title)
    {
        titleText.text = title;
    }

    public void SetMaxProgress(long max)
    {
        UpdateLoadingSlider.maxValue = max;
    }

    /// <summary>
    /// Same units as SetMaxProgress; shows e.g. "75.00%" plus postFix. A duration slides the bar.
    /// </summary>
    public void SetLoadingProgress(long progress, NumShowStype style = NumShowStype.PRECENT, float duration = 0, string postFix = "")
    {
        if (mTweener != null)
        {
            // Finishing the previous slide first puts the bar at that slide's target, so a new
            // slide starts from there rather than from a midpoint.
            mTweener.Kill(true);
        }
        // maxValue is a float, so this divides in floating point: progress 3 of max 4 shows
        // "75.00%".
        progressText.text = (progress / UpdateLoadingSlider.maxValue * 100).ToString("F2") + "%" + postFix;
        if (duration != 0)
        {
            mTweener = DOTween.To((val) => UpdateLoadingSlider.value = val, UpdateLoadingSlider.value, progress, duration);
        }
        else
        {
            UpdateLoadingSlider.value = progress;
        }
    }

    public void InitApkInfoVo()
    {
        SetLoadingTitle("正在检查更新");
        // The response arrives in OnApkInfo as the UnityWebRequest, passed as object.
        HttpUtil.Get(AppMgr.GetApkInfo(), OnApkInfo, 10);
    }

    void OnApkInfo(object req)
    {
        UnityWebRequest www = (UnityWebRequest)req;
        if (!string.IsNullOrEmpty(www.error))
        {
            ShowError(www.error);
            return;
        }
        apkInfo = JsonMapper.ToObject<ApkInfoVo>(www.downloadHandler.text);
        // The native side answers the permission request through SDKMgr.CheackStorePermission.
        if (Application.platform == RuntimePlatform.Android && !SDKMgr.Instance.isStorePermission())
        {
            SDKMgr.Instance.OpenStorePermission();
        }
        else
        {
            DownVersions(null);
        }
    }

    public void DownVersions(object arg)
    {
        StartCoroutine(IDownVersions());
    }

    IEnumerator IDownVersions()
    {
        // A relative resUrl such as "res/" becomes ApkInfoUrl + "/res/", and the list is fetched
        // from there.
        string resUrl = ServerUrl(apkInfo.resUrl);
        UnityWebRequest remote = UnityWebRequest.Get(resUrl + VersionListName);
        yield return remote.SendWebRequest();
        if (!string.IsNullOrEmpty(remote.error))
        {
            ShowError(remote.error);
            yield break;
        }
        string localFile = GameSetting.DataPath + VersionListName;
        // The local list is the one saved by an earlier update if there is one, else the copy in
        // StreamingAssets.
        UnityWebRequest local = UnityWebRequest.Get(File.Exists(localFile) ? "file://" + localFile : GameSetting.WWWStreamingPath() + VersionListName);
        yield return local.SendWebRequest();
        Dictionary<string, VFStruct> localList = ReadList(local.downloadHandler.text);
        List<VFStruct> newer = new List<VFStruct>();
        foreach (VFStruct vf in ReadList(remote.downloadHandler.text).Values)
        {
            VFStruct old;
            // old stays null for a file the local list lacks; IsNewerThan decides what that means.
            localList.TryGetValue(vf.file, out old);
            if (vf.IsNewerThan(old))
            {
                newer.Add(vf);
            }
        }
        // The local list is rewritten only after every newer file is saved, so an update stopped
        // part way keeps the old list and the next run compares against it again.
        if (newer.Count > 0)
        {
            SetLoadingTitle("正在更新资源");
            // Progress counts files: after 2 of 8 the text shows "25.00%".
            SetMaxProgress(newer.Count);
            SetLoadingProgress(0);
            for (int i = 0; i < newer.Count; i++)
            {
                UnityWebRequest www = UnityWebRequest.Get(resUrl + newer[i].file);
                yield return www.SendWebRequest();
                if (!string.IsNullOrEmpty(www.error))
                {
                    ShowError(www.error);
                    yield break;
                }
                string path = GameSetting.DataPath + newer[i].file;
                // A file such as "a/b.txt" needs its folder <data>/a created first.
                ZFileUtil.CreateDir(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, www.downloadHandler.data);
                SetLoadingProgress(i + 1);
            }
            File.WriteAllText(localFile, remote.downloadHandler.text);
        }
        // Runs whether or not any file was new.
        CompareBigVersionUpdate();
    }

    static Dictionary<string, VFStruct> ReadList(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        Dictionary<string, VFStruct> list = new Dictionary<string, VFStruct>();
        foreach (XmlNode node in doc.SelectNodes("Root/File"))
        {
            // A File node without resId throws here; with two nodes for one file, the later one
            // wins.
            VFStruct vf = new VFStruct(node, int.Parse(node.Attributes["resId"].Value));
            list[vf.file] = vf;
        }
        return list;
    }

    public void CompareBigVersionUpdate()
    {
        // System.Version compares part by part: server "1.0.1" against current "1.0.0" downloads
        // the apk, equal versions finish. A string that is not a version, or null, throws.
        if (new Version(apkInfo.version) <= new Version(ConfigModel.Instance.StreamVersion.CurrentVersion))
        {
            EventDispatcher.Dispatch(Cmd.UPDATE_INIT_FINISH);
            return;
        }
        // The apk keeps its file name in the data folder: "game.apk" becomes <data>/game.apk.
        string apkPath = GameSetting.DataPath + Path.GetFileName(apkInfo.apkUrl);
        SetLoadingTitle("正在下载新版本");
        SetMaxProgress(100);
        // Max is 100 and the reported fraction is scaled by 100, so 0.42 shows "42.00%"; any
        // non-zero code ends in the warning dialog.
        HttpUtil.DownFileResumeFromBreakPoint(ServerUrl(apkInfo.apkUrl), apkPath, (code) =>
        {
            if (code == 0)
            {
                SDKUtil.InstallApk(apkPath);
            }
            else
            {
                ShowError("apk download failed: " + code);
            }
        }, (p) => SetLoadingProgress((long)(p * 100)));
    }

    static string ServerUrl(string url)
    {
        // "https" urls also match; a relative "game.apk" becomes ApkInfoUrl + "/game.apk".
        return url.StartsWith("http") ? url : AppMgr.ApkInfoUrl + "/" + url;
    }

    void ShowError(string error)
    {
        // The failing coroutine or callback stops here; nothing retries until the dialog is
        // confirmed.
        Debuger.LogError("更新失败：" + error);
        WindowManager.Instance.ShowWaringDialog("连接服务器失败，请检查网络后重试", () =>
        {
            EventDispatcher.Dispatch(Cmd.START_UPDATE_INIT);
        });
    }
}
