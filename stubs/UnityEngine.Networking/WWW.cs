// Stand-in for Unity's legacy WWW and WWWForm, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly WebTransfer transfer = new WebTransfer();

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            transfer.Start(url, postData == null ? "GET" : "POST", postData, headers, 0);
        }

        public bool isDone => transfer.done;
        public string error => isDone ? transfer.error : null;
        public byte[] bytes => isDone ? transfer.data : null;
        public string text => WebTransfer.Text(bytes);
        public override bool keepWaiting => !transfer.done;
    }

    public class WWWForm
    {
        readonly StringBuilder fields = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (fields.Length > 0)
                fields.Append('&');
            // Escaped by Uri.EscapeDataString, so a space becomes %20; Unity's WWWForm writes it
            // as '+'.
            fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value));
        }

        public byte[] data => Encoding.UTF8.GetBytes(fields.ToString());
    }
}
