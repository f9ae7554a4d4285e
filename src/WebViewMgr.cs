/*
 * Singleton wrapper around one ULiteWebView kept on a child named WebViewGo. Awake finds or
 * creates that child. The public methods forward to the web view only when one was found and are
 * skipped silently otherwise.
 */
using Telvarel.ULiteWebView;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WebViewMgr : MonoBehaviour
{
    ULiteWebView WebView;

    public static WebViewMgr Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        // A WebViewGo child that already exists (set up in a prefab or scene) is used as it is.
        if (transform.Find("WebViewGo")==null )
        {
            GameObject go = new GameObject("WebViewGo");
            go.transform.SetParent(transform);
            WebView = go.AddComponent<ULiteWebView>();
        }     
        else
        {
            // If the existing child has no ULiteWebView, WebView stays null and every method below
            // does nothing.
            WebView = transform.Find("WebViewGo").GetComponent<ULiteWebView>();
        }
    }
    /// <summary>
    /// url 需要以http开头
    /// </summary>
    /// <param name="url"></param>
    public void OpenWebUrl(string url)
    {
        if (WebView != null)
        {
            WebView.Show();
            WebView.LoadUrl(url);
        }

    }


    public void CallJS(string funName,string msg)
    {
        if (WebView != null)
        {
            WebView.CallJS(funName, msg);
        }

    }
    public void CloseWeb(string strType)
    {
        if (WebView != null)
        {
            WebView.Close(strType);
        }

    }
    public void SetWebView(int top,int bottom,int left,int right)
    {
        if (WebView != null)
        {
            // The margins are passed through in the order top, bottom, left, right.
            WebView.SetWebView( top, bottom, left,right);
        }

    }


}
