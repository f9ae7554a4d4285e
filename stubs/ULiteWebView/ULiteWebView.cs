// Stand-in for the ULiteWebView native web view (Telvarel.ULiteWebView), written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

namespace Telvarel.ULiteWebView
{
    public class ULiteWebView : MonoBehaviour
    {
        public bool Shown;
        public string Url;
        public string CloseType;
        public int Top, Bottom, Left, Right;
        // Every call in order, e.g. "Show", "LoadUrl http://...", "CallJS fun msg", "Close 1", "SetWebView 1,2,3,4".
        public readonly List<string> Calls = new List<string>();

        public void Show()
        {
            Shown = true;
            Calls.Add("Show");
        }

        public void LoadUrl(string url)
        {
            Url = url;
            Calls.Add("LoadUrl " + url);
        }

        public void CallJS(string funName, string msg)
        {
            Calls.Add("CallJS " + funName + " " + msg);
        }

        public void Close(string type)
        {
            Shown = false;
            CloseType = type;
            Calls.Add("Close " + type);
        }

        public void SetWebView(int top, int bottom, int left, int right)
        {
            Top = top;
            Bottom = bottom;
            Left = left;
            Right = right;
            Calls.Add("SetWebView " + top + "," + bottom + "," + left + "," + right);
        }
    }
}
