/*
 * Declares per-platform web view operations: show, load a URL, close and call JavaScript.
 */
namespace Telvarel.ULiteWebView
{
    abstract class AULite4Platform
    {
        public abstract void Show(int top, int bottom, int left, int right);
        public abstract void LoadUrl(string url);
        public abstract void Close();
        public abstract void CallJS(string funName, string msg);
    }
}
