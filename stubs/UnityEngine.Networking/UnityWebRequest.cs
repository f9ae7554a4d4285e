// Stand-in for Unity's UnityWebRequest and its handlers (UnityEngine.Networking), written from this project's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string url, method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        WebTransfer transfer;
        public int timeout;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            var r = new UnityWebRequest(url, "POST") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(form.data) };
            r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
            return r;
        }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Each call starts a new transfer; Unity throws InvalidOperationException when a
            // request is sent a second time.
            transfer = new WebTransfer();
            if (downloadHandler != null)
                downloadHandler.transfer = transfer;
            transfer.Start(url, method, uploadHandler?.data, headers, timeout);
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone => transfer != null && transfer.done;
        public string error => isDone ? transfer.error : null;
        public float downloadProgress => transfer == null ? 0 : transfer.Progress;

        /// <summary>
        /// Does nothing, so an unfinished transfer keeps running; Unity's Dispose frees the request
        /// and its handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;

        public UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        public override bool isDone => request.isDone;
        public override float progress => request.downloadProgress;
    }

    public class DownloadHandler
    {
        internal WebTransfer transfer;
        public byte[] data => transfer?.data;
        public string text => WebTransfer.Text(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }
}
