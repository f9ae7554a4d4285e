// Stand-in for the transfer inside Unity's UnityWebRequest and WWW: real file:// and http:// I/O off the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    class WebTransfer
    {
        public volatile bool done;
        public byte[] data;
        public string error;
        public long code, received, total;

        public float Progress => done ? 1 : total > 0 ? (float)received / total : 0;

        /// <summary>
        /// Always decodes as UTF-8 and drops a leading byte-order mark; Unity's
        /// DownloadHandler.text takes the encoding from the response's Content-Type charset and
        /// keeps the mark.
        /// </summary>
        public static string Text(byte[] data) => data == null ? "" : Encoding.UTF8.GetString(data).TrimStart('\uFEFF');

        public void Start(string url, string method, byte[] body, Dictionary<string, string> headers, int timeout)
        {
            Task.Run(() =>
            {
                try
                {
                    if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                    {
                        // "file://", "file:///" and "file:////" + absolute path all name the same file.
                        string path = url.Substring(5).TrimStart('/');
                        data = File.ReadAllBytes(path.Length > 1 && path[1] == ':' ? path : "/" + path);
                    }
                    else
                        Http(url, method, body, headers, timeout);
                }
                catch (WebException e) when (e.Status == WebExceptionStatus.Timeout)
                {
                    error = "Request timeout";
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                done = true;
            });
        }

        void Http(string url, string method, byte[] body, Dictionary<string, string> headers, int timeout)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            req.Proxy = null;
            req.ServicePoint.Expect100Continue = false;
            if (timeout > 0)
                req.Timeout = req.ReadWriteTimeout = timeout * 1000;
            foreach (var h in headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    req.ContentType = h.Value;
                else
                    req.Headers[h.Key] = h.Value;
            }
            if (body != null)
                using (var s = req.GetRequestStream())
                    s.Write(body, 0, body.Length);
            HttpWebResponse resp;
            try
            {
                resp = (HttpWebResponse)req.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                resp = (HttpWebResponse)e.Response;
            }
            using (resp)
            using (var s = resp.GetResponseStream())
            {
                code = (long)resp.StatusCode;
                total = resp.ContentLength;
                var ms = new MemoryStream();
                var buf = new byte[65536];
                int n;
                while ((n = s.Read(buf, 0, buf.Length)) > 0)
                {
                    ms.Write(buf, 0, n);
                    received += n;
                }
                data = ms.ToArray();
                if (code >= 400)
                    error = "HTTP/1.1 " + code + " " + resp.StatusDescription;
            }
        }
    }
}
