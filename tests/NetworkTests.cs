using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AssemblyCSharp;
using Cyratra;
using LitJson;
using LuaFramework;
using LuaInterface;
using ProtoBuf;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

[ProtoContract]
public class NetMsg
{
    [ProtoMember(1)] public int Id;
    [ProtoMember(2)] public string Name;
}

public class NetworkTests : IDisposable
{
    const string MainLua = @"ev = {}
function OnEvent(name, ...) local t = {name} for i = 1, select('#', ...) do t[#t+1] = tostring((select(i, ...))) end ev[#ev+1] = table.concat(t, ' ') end
function onSocket(cmd, data, sk) ev[#ev+1] = 'pkt ' .. cmd .. ' ' .. data:gsub('.', function(c) return string.format('%02x', c:byte()) end) .. ' ' .. sk end
return { ['1'] = 1 }";
    readonly List<string> log = new List<string>();

    public NetworkTests() => Debug.LogMessage += OnLog;
    void OnLog(string m, LogType t) { lock (log) log.Add(t + ": " + m); }
    public void Dispose() { Debug.LogMessage -= OnLog; LuaFileUtils.LuaDir = null; }

    static void BootLua()
    {
        string dir = Path.Combine(Path.GetTempPath(), "gc-lua-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "Main.lua"), MainLua);
        LuaFileUtils.LuaDir = dir;
        LuaManager.luaEnv = null;
        TestEnv.Boot("http://127.0.0.1:1", "CloseUpdate=true");
        TestEnv.Until(() => LuaManager.luaEnv?.GetFunction("onSocket") != null && Events().Contains("START_LOGIN"), "START_LOGIN without the update");
    }
    static string[] Events() => ((string)LuaManager.luaEnv.DoString("return table.concat(ev, '|')")[0]).Split('|');
    static int Count(string e) => Events().Count(x => x == e);

    static TcpListener Listen() { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); return l; }
    static int Port(TcpListener l) => ((IPEndPoint)l.LocalEndpoint).Port;
    static Socket Accept(TcpListener l) { var t = l.AcceptSocketAsync(); Assert.True(t.Wait(5000)); return t.Result; }
    static byte[] BE(int v) => BitConverter.GetBytes(IPAddress.HostToNetworkOrder(v));
    static byte[] Packet(int cmd, int len, byte[] body) => new byte[] { 0, 0 }.Concat(BE(len)).Concat(BE(cmd)).Concat(body).ToArray();
    static byte[] Read(Socket s, int n)
    {
        var b = new byte[n];
        s.ReceiveTimeout = 5000;
        for (int i = 0, k; i < n; i += k) if ((k = s.Receive(b, i, n - i, SocketFlags.None)) == 0) throw new IOException("closed");
        return b;
    }

    [Fact]
    public void SocketConnectsPassesPacketsAndReportsDisconnect()
    {
        BootLua();
        var l = Listen();
        var ps = ParaSocket.instance;
        ps.StartConnect("game", "127.0.0.1", Port(l));
        var srv = Accept(l);
        TestEnv.Until(() => Count("ONCONNECTEVENT") == 1, "connect event");
        srv.Send(Packet(1001, 2, new byte[] { 0x68, 0x69 }));
        TestEnv.Until(() => Events().Contains("pkt 1001 6869 game"), "packet in onSocket");
        var client = ps.getClient("game");
        ps.StartConnect("game", "127.0.0.1", 1);
        Assert.Same(client, ps.getClient("game"));
        byte[] body = UtilProtobuf<NetMsg>.encode(new NetMsg { Id = 7, Name = "x" });
        var pkg = new SocketPackage(2002);
        pkg.addProtobuf(body);
        client.SendAsyncMsg(pkg.buffer);
        Assert.Equal(Packet(2002, body.Length, body), Read(srv, 10 + body.Length));
        srv.Close();
        TestEnv.Until(() => ps.getStatue("game") == null, "status dropped");
        TestEnv.Frames(5);
        Assert.Equal(1, Count("ONDISCONNETEVENT game true"));
        Assert.Equal(1, Count("ONCONNECTEVENT"));
        // A disconnect handler that reconnects at once: the new client keeps the name's status.
        ParaSocket.OnDisConnet again = (n, i) => ps.StartConnect(n, "127.0.0.1", Port(l));
        ps.OnDisConnetEvent += again;
        ps.StartConnect("game", "127.0.0.1", Port(l));
        Accept(l).Close();
        TestEnv.Until(() => Count("ONDISCONNETEVENT game true") == 2, "second disconnect");
        ps.OnDisConnetEvent -= again;
        Accept(l).Send(Packet(1002, 1, new byte[] { 0x21 }));
        TestEnv.Until(() => Events().Contains("pkt 1002 21 game"), "packet after reconnecting");
        ps.StopAllSocketAdditionThis("other");
    }

    [Fact]
    public void SocketStopOneAllButOneAndAll()
    {
        BootLua();
        var l = Listen();
        var ps = ParaSocket.instance;
        Action<string> open = n => { ps.StartConnect(n, "127.0.0.1", Port(l)); Accept(l); ps.registerHandler(n, 1, "Cyratra", "HandlerBase"); };
        foreach (var n in new[] { "a", "b", "c" }) open(n);
        TestEnv.Until(() => Count("ONCONNECTEVENT") == 3, "three connects");
        ps.StopAllSocketAdditionThis("a");
        Assert.NotNull(ps.getClient("a"));
        Assert.NotNull(ps.getHandler("a", 1));
        Assert.True(ps.getClient("b") == null && ps.getClient("c") == null && ps.getHandler("b", 1) == null && ps.getHandler("c", 1) == null);
        ps.StopConnect("a");
        Assert.True(ps.getClient("a") == null && ps.getHandler("a", 1) == null);
        TestEnv.Until(() => new[] { "a", "b", "c" }.All(n => Count("ONDISCONNETEVENT " + n + " true") == 1), "three disconnects");
        open("d");
        open("e");
        TestEnv.Until(() => Count("ONCONNECTEVENT") == 5, "two more connects");
        ps.StopAllSocket(false);
        Assert.True(ps.getClient("d") == null && ps.getClient("e") == null);
        TestEnv.Until(() => Count("ONDISCONNETEVENT d false") == 1 && Count("ONDISCONNETEVENT e false") == 1, "stop-all disconnects");
    }

    // Negative body length closes the socket; a refused connect is reported as a disconnect; a malformed buffer stops all and shows the quit dialog.
    [Fact]
    public void SocketErrorPaths()
    {
        BootLua();
        var ps = ParaSocket.instance;
        var l = Listen();
        ps.StartConnect("neg", "127.0.0.1", Port(l));
        var srv = Accept(l);
        TestEnv.Until(() => Count("ONCONNECTEVENT") == 1, "connect");
        srv.Send(Packet(5, -1, new byte[0]));
        TestEnv.Until(() => Count("ONDISCONNETEVENT neg true") == 1, "disconnect after bad length");
        srv.ReceiveTimeout = 5000;
        Assert.Equal(0, srv.Receive(new byte[1]));
        var free = Listen();
        int port = Port(free);
        free.Stop();
        ps.StartConnect("none", "127.0.0.1", port);
        TestEnv.Until(() => Count("ONDISCONNETEVENT none true") == 1, "refusal reported");
        lock (log) Assert.True(log.Any(m => m.StartsWith("Warning") && m.Contains("refused")) && ps.getClient("none") == null);
        ps.StartConnect("game", "127.0.0.1", Port(l));
        Accept(l);
        TestEnv.Until(() => Count("ONCONNECTEVENT") == 2, "connect again");
        ps.getStatue("game").Decode(new byte[] { 1, 2, 3 });
        Assert.Null(ps.getClient("game"));
        TestEnv.Until(() => Count("ONDISCONNETEVENT game false") == 1, "disconnect after bad buffer");
        var dlg = (DialogUICtrl)null;
        TestEnv.Until(() => (dlg = WindowManager.Instance.GetWindowOBj("DialogUI") as DialogUICtrl) != null && dlg.tipText.text == "获取服务器消息错误", "warning dialog");
        dlg.RightButton.onClick.Invoke();
        Assert.True(Engine.QuitRequested);
    }

    class Reader : SocketReader
    {
        public Reader() : base("r") { }
        public byte[] Buf => buffer_read;
        public bool Idle => is_loop_end;
        public int Body => len_body;
    }

    [Fact]
    public void FramingHelpersSplitPackets()
    {
        TestEnv.Reset();
        var l = Listen();
        var c = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        c.Connect(IPAddress.Loopback, Port(l));
        var srv = Accept(l);
        var r = new Reader();
        var ps = new GameObject("Net").AddComponent<ParaSocket>();
        ps.addStatu("r");
        byte[] pkt = Packet(9, 5, new byte[] { 1, 2, 3, 4, 5 });
        int at = 0;
        foreach (int n in new[] { 3, 3, 4, 2, 3 })
        {
            srv.Send(pkt, at, n, SocketFlags.None);
            at += n;
            r.readSocket(c);
            TestEnv.Until(() => r.Idle, "piece read");
            if (at < pkt.Length) Assert.Equal(at, r.Buf.Length);
        }
        Assert.True(r.Buf == null && r.Body == 0);
        Assert.Equal(pkt, ps.getStatue("r").ListBuffer.Single());
        bool failed = false;
        r.OnReadErrEvent += () => failed = true;
        r.readSocket(c);
        c.Close();
        TestEnv.Until(() => failed, "read error event");
        var p = new SocketPKGReader();
        byte[] head = { 0, 0, 0, 0, 0, 0, 0, 0, 0, 3 };
        p.onRead(head.Concat(new byte[] { 7, 8, 9, 1, 1 }).ToArray());
        Assert.True(p.is_read_pkg && !p.is_loop_end);
        Assert.Equal(head.Concat(new byte[] { 7, 8, 9 }), p.bufferPkg);
        p.onRead(head.Concat(new byte[] { 7 }).ToArray());
        Assert.True(!p.is_read_pkg && p.is_loop_end);
        p.onRead(new byte[] { 0, 0, 0 });
        Assert.False(p.is_read_pkg);
        l.Stop();
    }

    [Fact]
    public void HandlerRegistryKeepsFirstAndMakesInstances()
    {
        TestEnv.Reset();
        var ps = new GameObject("Net").AddComponent<ParaSocket>();
        ps.registerHandler("s", 5, "Cyratra", "HandlerBase");
        ps.registerHandler("s", 5, "Nope", "Missing");
        ps.registerHandler("t", 6, "Nope", "Missing");
        HandlerBase h = ps.getHandler("s", 5), byName = ps.getHandler("HandlerBase");
        Assert.Equal(typeof(HandlerBase), h.GetType());
        Assert.True(h.socket_name == "s" && h.cmdID == 5 && byName.socket_name == "s" && byName.cmdID == 5);
        Assert.NotSame(h, byName);
        Assert.Null(ps.getHandler("t", 6));
        Assert.Null(ps.getHandler("Missing"));
        Assert.Null(ps.getHandler("s", 6));
        ps.unregisterHandler("s");
        Assert.True(ps.getHandler("s", 5) == null && ps.getHandlerInfo("t", 6) != null);
        ps.unRegisterAllHandler();
        Assert.Null(ps.getHandlerInfo("t", 6));
    }

    [Fact]
    public void ProtobufRoundTrip()
    {
        TestEnv.Reset();
        NetMsg m = UtilProtobuf<NetMsg>.decode(UtilProtobuf<NetMsg>.encode(new NetMsg { Id = 42, Name = "玩家" }));
        Assert.True(m.Id == 42 && m.Name == "玩家");
    }

    [Fact]
    public void ProtobufGarbageShowsReloadDialog()
    {
        TestEnv.Boot("http://127.0.0.1:1", "CloseUpdate=true");
        TestEnv.Frames(3);
        Assert.Null(UtilProtobuf<object>.encode(new object()));
        bool reload = false;
        EventDispatcher.AddEventListener("START_UPDATE_INIT", () => reload = true);
        Assert.Null(UtilProtobuf<NetMsg>.decode(new byte[] { 0x12, 0x09, 0x01 }));
        var dlg = (DialogUICtrl)null;
        TestEnv.Until(() => (dlg = WindowManager.Instance.GetWindowOBj("DialogUI") as DialogUICtrl) != null && dlg.tipText.text == "获取游戏消息失败，请重新进入游戏", "warning dialog");
        dlg.RightButton.onClick.Invoke();
        Assert.True(reload);
    }

    // Plain HTTP server: records requests; /slow answers after 3 s, /half sends its body in two halves,
    // /short claims twice the body it sends, /nolen gives no length.
    class Http
    {
        public readonly List<(string line, Dictionary<string, string> head, string body)> Got = new List<(string, Dictionary<string, string>, string)>();
        readonly TcpListener l = Listen();
        public string Url => "http://127.0.0.1:" + Port(l);

        public Http() => new Thread(() => { try { for (;;) { var s = l.AcceptSocket(); ThreadPool.QueueUserWorkItem(_ => Serve(s)); } } catch (Exception) { } }) { IsBackground = true }.Start();
        public void Stop() => l.Stop();

        void Serve(Socket s)
        {
            try
            {
                var req = new List<byte>();
                var b = new byte[1];
                while (!Encoding.ASCII.GetString(req.ToArray()).EndsWith("\r\n\r\n") && s.Receive(b) == 1) req.Add(b[0]);
                var lines = Encoding.ASCII.GetString(req.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var head = lines.Skip(1).ToDictionary(x => x.Split(':')[0].ToLower(), x => x.Substring(x.IndexOf(':') + 1).Trim());
                byte[] body = Read(s, head.TryGetValue("content-length", out var n) ? int.Parse(n) : 0);
                lock (Got) Got.Add((lines[0], head, Encoding.UTF8.GetString(body)));
                string path = lines[0].Split(' ')[1];
                if (path == "/slow") Thread.Sleep(3000);
                byte[] reply = path == "/half" ? new byte[200000] : Encoding.UTF8.GetBytes("echo " + path);
                string length = path == "/nolen" ? "" : "Content-Length: " + reply.Length * (path == "/short" ? 2 : 1) + "\r\n";
                s.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\n" + length + "Connection: close\r\n\r\n"));
                s.Send(reply, reply.Length / 2, SocketFlags.None);
                if (path == "/half") Thread.Sleep(500);
                s.Send(reply, reply.Length / 2, reply.Length - reply.Length / 2, SocketFlags.None);
                s.Shutdown(SocketShutdown.Both);
            }
            catch (Exception) { }
            s.Close();
        }
    }

    [Fact]
    public void HttpGetAndPostsReachTheServer()
    {
        TestEnv.Reset();
        var srv = new Http();
        var lua = new LuaState();
        var data = (LuaTable)lua.DoString("return { name = '张三', id = 3, rate = 2.5, user = { lv = 7 }, ts = 1700000000123 }")[0];
        var headers = (LuaTable)lua.DoString("return { ['Content-Type'] = 'application/json', ['X-Token'] = 't1' }")[0];
        var got = new Dictionary<string, object>();
        HttpUtil.Get(srv.Url + "/a", r => got["get"] = r);
        HttpUtil.Get(srv.Url + "/b", r => got["getT"] = r, 30);
        HttpUtil.Post(srv.Url + "/form", r => got["form"] = r, lua.DoString("return { name = '张三', id = 3 }")[0]);
        HttpUtil.Post(srv.Url + "/www", r => got["www"] = r, data, headers);
        HttpUtil.Post(srv.Url + "/uwr", r => got["uwr"] = r, data, headers, 30);
        TestEnv.Until(() => got.Count == 5, "five callbacks");
        Assert.Equal("echo /a", ((UnityWebRequest)got["get"]).downloadHandler.text);
        Assert.Equal("echo /b", ((UnityWebRequest)got["getT"]).downloadHandler.text);
        Assert.Equal("echo /www", ((WWW)got["www"]).text);
        Assert.Null(((UnityWebRequest)got["uwr"]).error);
        var form = srv.Got.First(g => g.line.StartsWith("POST /form")).body.Split('&').Select(Uri.UnescapeDataString).OrderBy(x => x);
        Assert.Equal(new[] { "id=3", "name=张三" }, form);
        foreach (var g in new[] { "/www", "/uwr" }.Select(p => srv.Got.Single(x => x.line.StartsWith("POST " + p))))
        {
            Assert.True(g.head["content-type"] == "application/json" && g.head["x-token"] == "t1", g.line);
            JsonData j = JsonMapper.ToObject(g.body);
            Assert.True(j["id"].IsInt && (int)j["id"] == 3 && (double)j["rate"] == 2.5 && (string)j["name"] == "张三" && (int)j["user"]["lv"] == 7 && (long)j["ts"] == 1700000000123, g.body);
        }
        lua.Dispose();
        srv.Stop();
    }

    [Fact]
    public void HttpDownloadsWriteFilesAndResume()
    {
        string data = TestEnv.Reset();
        var srv = new Http();
        var progress = new List<float>();
        object done = null;
        string dest = Path.Combine(data, "dl", "sub", "half.bin");
        HttpUtil.DownFile(srv.Url + "/half", dest, r => done = r, progress.Add, 0.05f);
        TestEnv.Until(() => done != null, "DownFile callback");
        Assert.Equal(200000, File.ReadAllBytes(dest).Length);
        Assert.Contains(progress, p => p > 0 && p < 1);
        string folder = Path.Combine(data, "srv");
        Directory.CreateDirectory(folder);
        byte[] full = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();
        File.WriteAllBytes(Path.Combine(folder, "game.apk"), full);
        var up = new GameServer.UpdateServer(folder, 0);
        up.Start();
        string apk = Path.Combine(data, "apk", "game.apk");
        Directory.CreateDirectory(Path.GetDirectoryName(apk));
        File.WriteAllBytes(apk + ".tmp", full.Take(100000).ToArray());
        progress.Clear();
        int code = 1;
        HttpUtil.DownFileResumeFromBreakPoint(up.Url + "/game.apk", apk, c => code = c, progress.Add, 0.05f);
        // A second download running beside it, still reading when the first one ends.
        File.WriteAllBytes(Path.Combine(folder, "big.bin"), new byte[32 << 20]);
        int bigCode = 1;
        string big = Path.Combine(data, "big.bin");
        HttpUtil.DownFileResumeFromBreakPoint(up.Url + "/big.bin", big, c => bigCode = c, null, 0.05f);
        TestEnv.Until(() => code != 1 && bigCode != 1, "resume callbacks");
        Assert.Equal((0, 0, 32 << 20), (code, bigCode, new FileInfo(big).Length));
        Assert.Equal(full, File.ReadAllBytes(apk));
        Assert.False(File.Exists(apk + ".tmp"));
        Assert.True(progress[0] >= 1 / 3f && progress.Last() == 1);
        up.Stop();
        srv.Stop();
    }

    [Fact]
    public void HttpFailures()
    {
        string data = TestEnv.Reset();
        var srv = new Http();
        var lua = new LuaState();
        int cut = 1, unsized = 1;
        string nolen = Path.Combine(data, "nolen.txt");
        File.WriteAllText(nolen + ".tmp", "part");
        HttpUtil.DownFileResumeFromBreakPoint(srv.Url + "/short", Path.Combine(data, "short.txt"), c => cut = c, null);
        HttpUtil.DownFileResumeFromBreakPoint(srv.Url + "/nolen", nolen, c => unsized = c, null);
        TestEnv.Until(() => cut != 1 && unsized != 1, "cut and unsized downloads");
        Assert.Equal((-1, 0, "echo /nolen"), (cut, unsized, File.ReadAllText(nolen)));
        var got = new Dictionary<string, object>();
        HttpUtil.Get(srv.Url + "/slow", r => got["get"] = r, 1);
        HttpUtil.Post(srv.Url + "/slow", r => got["post"] = r, lua.DoString("return { a = 1 }")[0], 1);
        TestEnv.Until(() => got.Count == 2, "timeouts");
        Assert.Equal("Request timeout", ((UnityWebRequest)got["get"]).error);
        Assert.Equal("Request timeout", ((UnityWebRequest)got["post"]).error);
        var free = Listen();
        int port = Port(free);
        free.Stop();
        int code = 1;
        HttpUtil.DownFileResumeFromBreakPoint("http://127.0.0.1:" + port + "/x.apk", Path.Combine(data, "x.apk"), c => code = c, null);
        TestEnv.Until(() => code != 1, "unreachable callback");
        Assert.Equal(-2, code);
        lua.Dispose();
        srv.Stop();
    }
}
