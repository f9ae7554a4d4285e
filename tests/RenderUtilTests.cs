using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using LitJson;
using UnityEngine;
using Xunit;

public class RenderUtilTests : IDisposable
{
    readonly List<string> log = new List<string>();
    readonly Action<string, LogType> onLog;

    public RenderUtilTests()
    {
        onLog = (m, t) => log.Add(m);
        Debug.LogMessage += onLog;
    }

    public void Dispose() => Debug.LogMessage -= onLog;

    static AudioSource SoundMgrs()
    {
        var go = new GameObject("mgr");
        go.AddComponent<ResMgr>();
        go.AddComponent<SoundMgr>();
        go.AddComponent<BGMMgr>();
        EventDispatcher.Dispatch("START_RES_INIT");
        return go.GetComponents<AudioSource>()[0];
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static Texture2D Tex(int w, int h, Color c)
    {
        var t = new Texture2D(w, h);
        t.SetPixels(Enumerable.Repeat(c, w * h).ToArray());
        return t;
    }

    static void SetStatic(Type t, string field, object v) => t.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, v);

    static XmlNode Xml(string s)
    {
        var d = new XmlDocument();
        d.LoadXml(s);
        return d.DocumentElement;
    }

    // Mesh merge into an atlas, movers, sorting orders, texture cycling, gizmo and the animation sound.
    [Fact]
    public void RenderEffectsRunThroughTheirLifecycle()
    {
        TestEnv.Reset();
        Gizmos.Drawn.Clear();
        var root = new GameObject("combo");
        root.transform.position = new Vector3(5, 0, 0);
        var colors = new[] { Color.red, Color.blue };
        var kids = new GameObject[2];
        var quad = new Mesh
        {
            vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0) },
            uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
            triangles = new[] { 0, 1, 2, 2, 1, 3 },
        };
        for (int i = 0; i < 2; i++)
        {
            kids[i] = Child(root, "k" + i);
            kids[i].transform.position = new Vector3(10 * i, 0, 0);
            kids[i].AddComponent<MeshFilter>().sharedMesh = quad;
            kids[i].AddComponent<MeshRenderer>().sharedMaterial = new Material(new Shader()) { mainTexture = Tex(64 >> i, 64 >> i, colors[i]) };
        }
        root.AddComponent<CombineMeshAndMaterials>();
        Engine.Step();
        Mesh m = root.GetComponent<MeshFilter>().mesh;
        var atlas = (Texture2D)root.GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
        Assert.Equal(8, m.vertices.Length);
        Assert.True(m.vertices[5] == new Vector3(6, 0, 0));
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 3, 4, 5, 6, 6, 5, 7 }, m.triangles);
        Assert.Equal(new Vector2(1, 1), quad.uv[3]);
        for (int i = 0; i < 2; i++)
        {
            Assert.False(kids[i].activeSelf);
            Vector2 mid = (m.uv[4 * i] + m.uv[4 * i + 3]) * 0.5f;
            Assert.Equal(colors[i], atlas.GetPixels((int)(mid.x * atlas.width), (int)(mid.y * atlas.height), 1, 1)[0]);
        }

        var mover = new GameObject("mover").AddComponent<EF_AutoMove>();
        mover.speed = 2;
        mover.dir = Vector3.right;
        Engine.Step(0.25f);
        Engine.Step(0.25f);
        Assert.True(mover.transform.position == new Vector3(1, 0, 0));

        var coin = new GameObject("coin");
        var ani = Child(coin, "ani").AddComponent<Animator>();
        var to = coin.AddComponent<EF_MoveTo>();
        to.goal = new GameObject("goal");
        to.goal.transform.position = new Vector3(6, 0, 0);
        to.move = true;
        TestEnv.Frames(5);
        Assert.True(coin.transform.position == Vector3.zero);
        ani.Play("coin_my");
        Transform ct = coin.transform;
        TestEnv.Until(() => coin == null, "coin destroyed", 30);
        Assert.True(ct.position == new Vector3(6, 0, 0));

        MeshRenderer mr;
        SkinnedMeshRenderer sr;
        GameObject Fx()
        {
            var fx = new GameObject("fx");
            fx.SetActive(false);
            mr = Child(fx, "m").AddComponent<MeshRenderer>();
            sr = Child(fx, "s").AddComponent<SkinnedMeshRenderer>();
            return fx;
        }
        var fx1 = Fx();
        fx1.AddComponent<EF_SetMeshRendererLayer>().LayerOrder = 7;
        fx1.SetActive(true);
        Assert.Equal(new[] { 7, 7 }, new[] { mr.sortingOrder, sr.sortingOrder });
        var fx2 = Fx();
        var rs = fx2.AddComponent<RenderSorting>();
        rs.meshRenderer = new[] { mr };
        rs.skinnmeshRenderer = new[] { sr };
        rs.selfLayerSetting = new[] { 1, 2 };
        rs.baseLayerOrder = 10;
        fx2.SetActive(true);
        Assert.Equal(new[] { 11, 12 }, new[] { mr.sortingOrder, sr.sortingOrder });

        var water = new GameObject("water");
        var shared = new Material(new Shader());
        var wr = water.AddComponent<MeshRenderer>();
        wr.sharedMaterial = shared;
        var texs = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
        water.AddComponent<EF_WaterWava>().m_textures = texs;
        foreach (int i in new[] { 0, 1, 2, 0 })
        {
            Engine.Step(0.1f);
            Assert.Same(texs[i], wr.material.mainTexture);
        }
        Assert.Null(shared.mainTexture);

        var giz = new GameObject("giz").AddComponent<HeGizmosCircle>();
        giz.transform.position = new Vector3(1, 2, 3);
        giz.size = new Vector3(4, 4, 4);
        Action draw = () => typeof(HeGizmosCircle).GetMethod("OnDrawGizmos", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(giz, null);
        draw();
        Assert.Empty(Gizmos.Drawn);
        giz.Open = true;
        draw();
        Assert.Equal(("Cube", new Vector3(1, 2, 3), new Vector3(4, 4, 4), Color.green), Gizmos.Drawn.Single());

        var src = SoundMgrs();
        var aps = new GameObject("anim").AddComponent<AnimationPlaySound>();
        aps.SoundName = "19-click";
        aps.PlayerSound();
        Assert.Equal("19-click", src.clip.name);
        Assert.True(src.isPlaying);
    }

    // NumUtil formats, time, text and QR code; XmlToJson; Logger via Debuger; RealTime, SysGlobal, VFStruct, SetPropertyUtilityExt.
    [Fact]
    public void UtilitiesWork()
    {
        string data = TestEnv.Reset();
        Assert.True(NumUtil.Vector3Parse("(1.5, 2, -3)") == new Vector3(1.5f, 2, -3));
        Assert.InRange(double.Parse(NumUtil.GT().Substring(5)), (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds - 1000, (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
        Assert.Equal("1.50k", NumUtil.GetFormatFileSize(1536));
        Assert.Equal("5.00M", NumUtil.GetFormatFileSize(5L << 20));
        Assert.Equal("12万", NumUtil.NumberSimplify(123456));
        Assert.Equal("10.05k", NumUtil.NumberShorty(10050));
        Assert.InRange(NumUtil.GetTimeStamp(), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 1);
        Assert.InRange(NumUtil.GetTimeStamp(false), DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 1000, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + 1);
        long ms = 1700000000000;
        Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime.ToString("MM月dd日HH时mm分"), NumUtil.GetDateTime(ms));
        Assert.True(NumUtil.IsNumber("-1.5"));
        Assert.Equal("a☺b", NumUtil.FilterEmoji("a😀☺b"));
        Assert.True(NumUtil.ContainsEmoji("hi😀") && !NumUtil.ContainsEmoji("a☺b"));
        Assert.Equal(new byte[] { 0x61, 0xC3, 0xA9 }, NumUtil.EncodingUTF8("aé"));
        Assert.Equal(Encoding.Default.GetByteCount("中/a") - 26, NumUtil.GetLableLength("中/a"));
        Assert.Equal(3, NumUtil.GetUTF8Length("a😀"));

        string text = "邀请码:http://127.0.0.1/a?b=1";
        Texture2D qr = NumUtil.GetQrCodeTexture(text);
        Assert.Equal((256, 256), (qr.width, qr.height));
        byte[] gray = qr.GetPixels32().Select(p => p.r).ToArray();
        var decoded = new ZXing.BarcodeReaderGeneric().Decode(new ZXing.RGBLuminanceSource(gray, 256, 256, ZXing.RGBLuminanceSource.BitmapFormat.Gray8));
        Assert.Equal(text, decoded.Text);

        var png = new byte[26];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }.CopyTo(png, 0);
        png[19] = 40;
        png[23] = 30;
        Sprite sp = NumUtil.GetSpriteByBytes(png);
        Assert.Equal((40, 30), (sp.texture.width, sp.texture.height));
        Assert.Equal(new Rect(0, 0, 40, 30), sp.rect);

        string xf = Path.Combine(data, "t.xml");
        File.WriteAllText(xf, "<xml ver=\"2\"><n>1</n><n>2</n><n>3</n><m/></xml>");
        Assert.Equal("{\"Table\":{\"ver\":\"2\",\"n\":[\"1\",\"2\",\"3\"],\"m\":\"\"}}", XmlToJson.XmlToJsonStr(xf));
        var nested = XmlToJson.GetXmlDict(Xml("<r><a id=\"1\"><b>[x</b><c>y</c></a><a id=\"2\"/></r>"));
        var a = (Dictionary<string, object>)nested["a"];
        Assert.Equal("1", a["id"]);
        Assert.Equal("y", ((Dictionary<string, object>)a["c"])["#text"]);
        Assert.Contains(log, l => l.Contains("出现重复a"));

        SetStatic(typeof(Debuger), "enableLog", false);
        SetStatic(typeof(Debuger), "logStarted", false);
        SetStatic(typeof(global::Logger), "canWrite", false);
        string logDir = Path.Combine(data, "Log"), file = Path.Combine(logDir, "logger.data");
        global::Logger.WriteLog("early");
        Assert.False(File.Exists(file));
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(logDir).FullName, "old.txt"), "x");
        Debuger.EnableLog = true;
        Assert.False(File.Exists(Path.Combine(logDir, "old.txt")));
        Debuger.Log("a");
        Debuger.LogError("b");
        Debuger.EnableLog = false;
        Debuger.Log("c");
        Assert.Equal("a\nb\n", File.ReadAllText(file));

        Time.timeScale = 0;
        Engine.Step(0.25f);
        Assert.Equal((0.25f, 0.25f, 0f), (RealTime.time, RealTime.deltaTime, Time.time));
        Assert.Same(SysGlobal.GetInstance(), SysGlobal.GetInstance());
        XmlNode vn = Xml("<f file=\"a.lua\" md5=\"x\" size=\"5\"/>");
        Assert.True(new VFStruct(vn, 3).IsNewerThan(new VFStruct(vn, 2)));
        Assert.False(new VFStruct(vn, 2).IsNewerThan(new VFStruct(vn, 2)));

        Type sp2 = typeof(NumUtil).Assembly.GetType("SetPropertyUtilityExt");
        Func<string, Type, object, object, (bool, object)> set = (name, t, cur, v) =>
        {
            MethodInfo mi = sp2.GetMethod(name);
            if (mi.IsGenericMethodDefinition) mi = mi.MakeGenericMethod(t);
            var args = new[] { cur, v };
            return ((bool)mi.Invoke(null, args), args[0]);
        };
        Assert.Equal((false, (object)Color.red), set("SetColor", null, Color.red, Color.red));
        Assert.Equal((true, (object)Color.blue), set("SetColor", null, Color.red, Color.blue));
        Assert.Equal((true, (object)3), set("SetStruct", typeof(int), 2, 3));
        Assert.Equal((false, (object)2), set("SetStruct", typeof(int), 2, 2));
        Assert.Equal((false, (object)null), set("SetClass", typeof(string), null, null));
        Assert.Equal((true, (object)"a"), set("SetClass", typeof(string), null, "a"));
        Assert.Equal((false, (object)"a"), set("SetClass", typeof(string), "a", "a"));
    }

    // A named clip plays through ResMgr; ReleaseAsset stops and drops it.
    [Fact]
    public void SoundPlaysAndReleases()
    {
        TestEnv.Reset();
        var src = SoundMgrs();
        bool started = false;
        SoundMgr.Instance.PlayAudioClipAsync("19-click", true, () => started = true);
        Assert.True(started && src.isPlaying && src.loop);
        Assert.Equal("19-click", src.clip.name);
        ResMgr.Instance.ReleaseAsset();
        Assert.False(src.isPlaying);
        Assert.Null(src.clip);
    }

    // One-shot plays over the source; a missing clip plays nothing and is reported.
    [Fact]
    public void SoundBranches()
    {
        TestEnv.Reset();
        var src = SoundMgrs();
        SoundMgr.Instance.PlayAudioClipAsync("19-click", oneShot: true);
        Assert.Equal("19-click", src.oneShots.Single().name);
        Assert.Null(src.clip);
        bool called = false;
        SoundMgr.Instance.PlayAudioClipAsync("no-such-clip", false, () => called = true);
        Assert.False(called || src.isPlaying);
        Assert.Contains(log, l => l.Contains("no-such-clip"));
    }

    // Other branches: size units and overflow, small and large numbers, bad numbers, empty input, XML forms, a failing log write.
    [Fact]
    public void NumberAndXmlBranches()
    {
        string data = TestEnv.Reset();
        Assert.Equal("1k", NumUtil.GetFormatFileSize(100));
        Assert.Equal("3.00G", NumUtil.GetFormatFileSize(3L << 30));
        Assert.Equal("2048.00G", NumUtil.GetFormatFileSize(2048L << 30));
        Assert.Equal(("9999", "2.5亿"), (NumUtil.NumberSimplify(9999), NumUtil.NumberSimplify(250000000)));
        Assert.Equal(("9999", "2.05m"), (NumUtil.NumberShorty(9999), NumUtil.NumberShorty(2050000)));
        Assert.Equal(new[] { true, false, false, false, false }, new[] { "12", "a1", "1.2.3", "1--2", "1-2" }.Select(NumUtil.IsNumber));
        Assert.Equal("", NumUtil.FilterEmoji(null));
        Assert.Null(NumUtil.EncodingUTF8(""));

        Assert.Equal("1", XmlToJson.GetXmlDict(Xml("<r k=\"1\"/>"))["k"]);
        Assert.Empty(XmlToJson.GetXmlDict(Xml("<r/>")));
        Assert.Null(XmlToJson.GetXmlDict(Xml("<r><a>{</a></r>")));
        Assert.Contains(log, l => l.Contains("出现问题1{"));

        global::Logger.InitStartLog();
        Directory.CreateDirectory(Path.Combine(data, "Log", "logger.data"));
        global::Logger.WriteLog("x");
        Assert.Contains(log, l => l.Contains("不写文件"));
    }
}
