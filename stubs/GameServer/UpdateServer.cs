// Stand-in for the game's update server: serves a folder over plain HTTP on 127.0.0.1 (Range requests
// for resumable downloads) and answers /apkInfo from apkInfo.json in that folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class UpdateServer
    {
        readonly TcpListener listener;
        public readonly string Folder;

        public UpdateServer(string folder, int port)
        {
            Folder = Path.GetFullPath(folder + "/");
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        public string Url => "http://127.0.0.1:" + Port;

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        ThreadPool.QueueUserWorkItem(_ =>
                        {
                            try
                            {
                                Serve(client);
                            }
                            catch (Exception)
                            {
                                // A client that hangs up mid-request only ends its own connection.
                            }
                        });
                    }
                }
                catch (Exception)
                {
                    // Stop() ends the accept loop.
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Stop();

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream s = client.GetStream())
            {
                var reader = new StreamReader(s, Encoding.ASCII);
                string[] request = reader.ReadLine().Split(' ');
                string range = null, line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    if (line.StartsWith("Range:", StringComparison.OrdinalIgnoreCase))
                        range = line.Substring(6).Trim();
                }
                string name = Uri.UnescapeDataString(request[1].Split('?')[0]).TrimStart('/');
                if (name == "apkInfo")
                    name = "apkInfo.json";
                string file = Path.GetFullPath(Path.Combine(Folder, name));
                if (!file.StartsWith(Folder) || !File.Exists(file))
                {
                    Send(s, "404 Not Found", "", new byte[0], 0, 0);
                    return;
                }
                byte[] data = File.ReadAllBytes(file);
                if (range == null || !range.StartsWith("bytes="))
                {
                    Send(s, "200 OK", "", data, 0, data.Length);
                    return;
                }
                string[] fromTo = range.Substring(6).Split('-');
                long from = long.Parse(fromTo[0]);
                long to = fromTo[1] == "" ? data.Length - 1 : Math.Min(long.Parse(fromTo[1]), data.Length - 1);
                if (from >= data.Length)
                    Send(s, "416 Range Not Satisfiable", "Content-Range: bytes */" + data.Length + "\r\n", data, 0, 0);
                else
                    Send(s, "206 Partial Content", "Content-Range: bytes " + from + "-" + to + "/" + data.Length + "\r\n", data, (int)from, (int)(to - from + 1));
            }
        }

        static void Send(Stream s, string status, string headers, byte[] body, int offset, int count)
        {
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + count + "\r\nConnection: close\r\n" + headers + "\r\n");
            s.Write(head, 0, head.Length);
            s.Write(body, offset, count);
        }
    }
}
