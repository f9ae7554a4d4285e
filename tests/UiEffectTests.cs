/*
 * Exercises UI components on a scene rebuilt per test by TestEnv.Reset, either directly or through
 * TestEnv.Boot: glyph mesh effects on Text, text components driven by stepped frames and tweens,
 * sensitive-word handling on input fields, ZButton press and click protection, and pointer
 * helpers. Ui builds square RectTransform objects. Hits ray-casts through the current EventSystem.
 * Send calls handler interfaces directly instead of routing a real pointer. Time only advances
 * through Engine.Step, so Update, InvokeRepeating, tweens and Graphic rebuilds run only when a
 * test steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiEffectTests
{
    /// <summary>
    /// Parents without keeping world position (SetParent false), then places the object at anchored
    /// (x, y) as a size-by-size square, 100 by 100 at the origin by default.
    /// </summary>
    static GameObject Ui(string name, Transform parent = null, float x = 0, float y = 0, float size = 100)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        if (parent != null) rt.SetParent(parent, false);
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(size, size);
        return go;
    }

    /// <summary>
    /// Needs an EventSystem created after the last reset. Names come back in RaycastAll order, and
    /// callers treat index 0 as the topmost hit.
    /// </summary>
    static string[] Hits(float x, float y)
    {
        var r = new List<RaycastResult>();
        EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = new Vector2(x, y) }, r);
        return r.Select(h => h.gameObject.name).ToArray();
    }

    // Sends a pointer event to every handler on the object, as the EventSystem does.
    static void Send<T>(Component c, Action<T, PointerEventData> call, float x = 0, float y = 0)
    {
        // Each handler gets its own PointerEventData, so one handler cannot see another's changes
        // to the event.
        foreach (var h in c.GetComponents<T>()) call(h, new PointerEventData(EventSystem.current) { position = new Vector2(x, y) });
    }

    // Mesh effects run in the Graphic rebuild; UIPolygon draws nothing and is hit inside its collider only.
    [Fact]
    public void MeshEffectsMoveAndColourGlyphs()
    {
        TestEnv.Reset();
        Text T(string s, int size, TextAnchor a = TextAnchor.UpperLeft) { var t = Ui("t").AddComponent<Text>(); t.text = s; t.fontSize = size; t.alignment = a; return t; }
        // Six vertices per glyph quad, so quad*6 is that quad's first corner.
        Vector3 P(Graphic g, int quad) => g.builtVertices[quad * 6].position;
        // Checks only as many quads as dx has entries, to 3 decimal places.
        void Shifted(Graphic plain, Graphic moved, float[] dx, float[] dy)
        {
            for (int q = 0; q < dx.Length; q++)
            {
                Assert.Equal(P(plain, q).x + dx[q], P(moved, q).x, 3);
                Assert.Equal(P(plain, q).y + dy[q], P(moved, q).y, 3);
            }
        }
        var none = new float[6];
        Text plain = T("abc\nde", 30, TextAnchor.MiddleCenter), spaced = T("abc\nde", 30, TextAnchor.MiddleCenter);
        spaced.gameObject.AddComponent<LetterSpacing>().spacing = 10;
        Engine.Step();
        // Spacing 10 at size 30 gives a 3-unit step per glyph, centred per line: "abc" moves -3,
        // 0, +3, "de" moves -1.5, +1.5, and quad 3, the line break, stays put.
        Shifted(plain, spaced, new[] { -3f, 0, 3, 0, -1.5f, 1.5f }, none);
        plain.alignment = spaced.alignment = TextAnchor.LowerRight;
        Engine.Step();
        // With right alignment each line's last glyph stays fixed: "abc" moves -6, -3, 0 and "de"
        // moves -3, 0.
        Shifted(plain, spaced, new[] { -6f, -3, 0, 0, -3, 0 }, none);

        Text plain2 = T("ab\ncd", 14), ts = T("ab\ncd", 14);
        var sp = ts.gameObject.AddComponent<TextSpacing>();
        sp.spacing_x = 2;
        sp.spacing_y = 5;
        Engine.Step();
        // X spacing accumulates along a line (0, 2, 4) and restarts on the next one, while y
        // spacing pushes the second line down by 5.
        Shifted(plain2, ts, new[] { 0f, 2, 4, 0, 2 }, new[] { 0f, 0, 0, -5, -5 });

        var gt = T("a\nb", 14);
        var grad = gt.gameObject.AddComponent<UICustomTextGradient>();
        grad.topColor = Color.red;
        grad.bottomColor = Color.blue;
        Engine.Step();
        Color32 At(float y) => gt.builtVertices.First(v => v.position.y == y).color;
        // The two lines' vertices sit at y 22 (bottom) and 50 (top); y 36 is midway, so it gets an
        // even blend of the two colours.
        Assert.Equal((Color32)Color.blue, At(22));
        Assert.Equal((Color32)Color.red, At(50));
        Assert.Equal(Color32.Lerp(Color.blue, Color.red, 0.5f), At(36));
        // The rebuild is requested explicitly, so the next step recolours with center 1, which
        // turns every vertex the top colour.
        grad.center = 1;
        gt.SetVerticesDirty();
        Engine.Step();
        Assert.All(gt.builtVertices, v => Assert.Equal((Color32)Color.red, v.color));
        gt.text = "";
        Engine.Step();
        Assert.Empty(gt.builtVertices);

        // An orthographic camera with half the screen height, centred on the screen, makes one
        // world unit one screen pixel.
        var cam = new GameObject("cam").AddComponent<Camera>();
        cam.orthographicSize = Screen.height / 2f;
        cam.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        var canvas = Ui("Canvas");
        canvas.AddComponent<Canvas>().worldCamera = cam;
        canvas.AddComponent<GraphicRaycaster>();
        new GameObject("es").AddComponent<EventSystem>();
        // The polygon is centred at (100, 100) and spans 50..150. Its collider triangle keeps the
        // lower-left half: (70, 70) is local (-30, -30), inside, while (130, 130) is local (30,
        // 30), outside the triangle though inside the rect.
        var poly = Ui("poly", canvas.transform, 100, 100);
        poly.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-50, -50), new Vector2(50, -50), new Vector2(-50, 50) };
        var image = poly.AddComponent<UIPolygon>();
        Engine.Step();
        Assert.Empty(image.builtVertices);
        Assert.Equal(new[] { "poly" }, Hits(70, 70));
        Assert.Empty(Hits(130, 130));
        // Without a world camera the same screen point still hits, so hit testing also works with
        // no camera set.
        canvas.GetComponent<Canvas>().worldCamera = null;
        Assert.Equal(new[] { "poly" }, Hits(70, 70));

        var line = new Line(12, 3);
        // Start 12 with 3 gives 3*6 = 18 vertices, ending at 12 + 18 - 1 = 29.
        Assert.Equal(new[] { 12, 29, 18 }, new[] { line.StartVertexIndex, line.EndVertexIndex, line.VertexCount });
    }

    // Text components driven by Update, InvokeRepeating and tweens.
    [Fact]
    public void TextComponentsFollowTheirSource()
    {
        TestEnv.Reset();
        var loading = Ui("loading");
        var lt = Ui("t", loading.transform).AddComponent<Text>();
        loading.AddComponent<EF_TextLoading_Server>();
        // The base text is written into the child Text as soon as the component is added, before
        // any frame.
        Assert.Equal("寻找服务器中", lt.text);
        for (int i = 1; i <= 14; i++)
        {
            Engine.Step(0.5f);
            // Step i is at i*0.5 s, so dots = i/2 % 6 + 1. Steps 1 and 2 give 1 and 2 dots, and
            // step 12 wraps back to 1 dot.
            Assert.Equal("寻找服务器中" + new string('.', i / 2 % 6 + 1), lt.text);
        }
        loading.GetComponent<EF_TextLoading_Server>().DestroyIt();
        Engine.Step();
        // The object is destroyed on the following step, and Unity's overloaded == then reports it
        // as null.
        Assert.True(loading == null);

        var go = Ui("tmp");
        go.SetActive(false);
        var tmp = go.AddComponent<TextMeshProUGUI>();
        tmp.text = "ab";
        go.AddComponent<TMP_TextAutoSize>().Horizontal = true;
        go.SetActive(true);
        Engine.Step();
        // The size is untouched while the text is short, and only width changes once it grows.
        Assert.Equal(new Vector2(100, 100), tmp.rectTransform.sizeDelta);
        tmp.text = "abcd";
        Engine.Step();
        Assert.Equal(new Vector2(72, 100), tmp.rectTransform.sizeDelta);

        var tm = Ui("num").AddComponent<TextMeshProUGUI>();
        var eff = tm.gameObject.AddComponent<TextEffNumber>();
        var asset = new TMP_SpriteAsset();
        eff.TextMesh = tm;
        eff.NumAsser = asset;
        eff.InputNum = "12.";
        eff.NumberPreList = new[] { new TextEffNumber.NumberPre { defaultNumIndex = "10", changeNumIndex = "." } };
        Engine.Step();
        // Digits map to their own sprite indexes ("1" to 1, "2" to 2), and "." is replaced through
        // NumberPreList by index 10.
        Assert.Equal("<sprite=1><sprite=2><sprite=10>", tm.text);
        eff.NumAsser = new TMP_SpriteAsset();
        Engine.Step();
        // Assigning a different asset after the first frame leaves the TMP sprite asset as first
        // set.
        Assert.Same(asset, tm.spriteAsset);

        var name = Ui("name").AddComponent<Text>();
        name.text = "abcdefg";
        var lim = name.gameObject.AddComponent<Textlenthlimit>();
        lim.namelenth = 4;
        lim.TextCom = name;
        Engine.Step();
        Engine.Step();
        // Truncation to namelenth characters plus "..." is checked after two frames.
        Assert.Equal("abcd...", name.text);

        var rotGo = Ui("rot");
        // Kept inactive so the private digit lists can be set by reflection before the component
        // is enabled.
        rotGo.SetActive(false);
        var shown = new List<Text>();
        var spare = new List<Text>();
        for (int i = 0; i < 3; i++)
        {
            // Shown digits sit in a row at x 0, 40, 80 with y 0, and spare digits sit directly
            // below at y -40.
            shown.Add(Ui("n", rotGo.transform, i * 40, 0, 40).AddComponent<Text>());
            shown[i].text = "0";
            spare.Add(Ui("s", rotGo.transform, i * 40, -40, 40).AddComponent<Text>());
        }
        var rot = rotGo.AddComponent<NumberTextRot>();
        foreach (var (field, list) in new[] { ("_numbers", shown), ("_unactiveNumbers", spare) })
            typeof(NumberTextRot).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rot, list.ToList());
        rotGo.SetActive(true);
        rot.duration = 0.5f;
        float Y(Text t) => t.transform.localPosition.y;
        rot.SetNumber(42);
        Engine.Step(0.25f);
        // A quarter second into the 0.5 s tween, the last shown digit is part-way off its rest
        // position.
        Assert.InRange(Y(shown[2]), 1, 39);
        TestEnv.Until(() => Y(spare[2]) == 0 && Y(shown[2]) == -40, "digits swap");
        // 42 fills three slots as "0", "4", "2". A changed slot rolls its spare up to 0 and drops
        // the old digit to -40.
        Assert.Equal(new[] { "0", "4", "2" }, spare.Select(t => t.text));
        // Slot 1 changed and swapped, while slot 0 kept "0" and did not move.
        Assert.Equal(new[] { 0f, -40, 0, -40 }, new[] { Y(spare[1]), Y(shown[1]), Y(shown[0]), Y(spare[0]) });
        rot.SetNumber(43);
        // Only the last digit changes from 42 to 43, so only slot 2 swaps back, and the spare in
        // slot 1 stays shown.
        TestEnv.Until(() => Y(shown[2]) == 0 && Y(spare[2]) == -40, "digit swaps back");
        Assert.Equal("3", shown[2].text);
        Assert.Equal(0, Y(spare[1]));
    }

    // SenticasWords masks or rejects at the end of editing, and does nothing before the words are loaded.
    [Fact]
    public void SensitiveWordsAreMaskedOrRejected()
    {
        // Boot lays out the boot scene, which the ResMgr.Instance and dialog lookups below rely
        // on.
        TestEnv.Boot("http://127.0.0.1:1");
        TMP_InputField Field(bool window)
        {
            var f = Ui("input").AddComponent<TMP_InputField>();
            f.gameObject.AddComponent<SenticasWords>().isShowWindow = window;
            return f;
        }
        TMP_InputField mask = Field(false), reject = Field(true);
        Engine.Step();
        mask.onEndEdit.Invoke("笨蛋");
        // The field's text was never set, so an empty result shows the handler wrote nothing.
        Assert.Equal("", mask.text);
        // The list includes an empty entry, which must not mask any position.
        ResMgr.Instance.SentiWords = new[] { "笨蛋", "", "傻瓜" };
        mask.onEndEdit.Invoke("你是笨蛋😀😀吗傻瓜");
        // Each matched word becomes one * per character, and the two emoji together collapse to a
        // single "?". strInput keeps the words but has the same "?".
        Assert.Equal("你是**?吗**", mask.text);
        Assert.Equal("你是笨蛋?吗傻瓜", mask.GetComponent<SenticasWords>().strInput);
        // Searches every scene object for a dialog showing the rejection text.
        bool Dialog() => Engine.SceneObjects().SelectMany(o => o.GetComponents<DialogUICtrl>()).Any(d => d.tipText.text == "该昵称不符合规范，请重新输入");
        reject.onEndEdit.Invoke("好名字");
        Assert.Equal("好名字", reject.text);
        Assert.False(Dialog());
        reject.onEndEdit.Invoke("大笨蛋");
        // In window mode a match clears the whole field instead of masking it. The dialog is then
        // awaited with Until rather than checked at once.
        Assert.Equal("", reject.text);
        TestEnv.Until(Dialog, "rejection dialog");
    }

    // ZButton shrinks and clicks on press, grows back on release, and locks input for protectTime after a click.
    [Fact]
    public void ZButtonScalesSoundsAndProtects()
    {
        TestEnv.Reset();
        var mgr = new GameObject("Mgr");
        mgr.AddComponent<ResMgr>();
        mgr.AddComponent<SoundMgr>();
        ResMgr.Instance.InitResMgr();
        // oneShots records each clip the manager's AudioSource plays, so its count measures click
        // sounds.
        var heard = mgr.GetComponent<AudioSource>().oneShots;
        var zb = Ui("zb").AddComponent<ZButton>();
        zb.protect_Click = true;
        int clicks = 0;
        zb.onClick.AddListener(() => clicks++);
        Send<IPointerDownHandler>(zb, (h, e) => h.OnPointerDown(e));
        Assert.Equal("19-click", heard.Single().name);
        Engine.Step(0.2f);
        // A press scales the button to 0.8 within 0.2 s.
        Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), zb.transform.localScale);
        Send<IPointerUpHandler>(zb, (h, e) => h.OnPointerUp(e));
        Engine.Step(0.05f);
        Send<IPointerDownHandler>(zb, (h, e) => h.OnPointerDown(e));
        Engine.Step(0.2f);
        Assert.Equal(Vector3.one, zb.transform.localScale);
        // The second press, 0.05 s after release, still plays a sound, so two are heard.
        Assert.Equal(2, heard.Count);

        Send<IPointerClickHandler>(zb, (h, e) => h.OnPointerClick(e));
        Send<IPointerClickHandler>(zb, (h, e) => h.OnPointerClick(e));
        Send<IPointerDownHandler>(zb, (h, e) => h.OnPointerDown(e));
        // With protect_Click, the second immediate click fires no onClick, and the press right
        // after it plays no sound.
        Assert.Equal((1, 2), (clicks, heard.Count));
        Engine.Step(0.25f);
        // actDiscard is set by 0.25 s after the clicks, and one more frame later a click goes
        // through again.
        Assert.True(zb.actDiscard);
        Engine.Step();
        Send<IPointerClickHandler>(zb, (h, e) => h.OnPointerClick(e));
        Assert.Equal(2, clicks);
    }

    // Drags reach the outer list, penetration holes, UI hit checks and Lua pointer callbacks.
    [Fact]
    public void PointerHelpersRouteEvents()
    {
        TestEnv.Reset();
        var outer = Ui("outer").AddComponent<ScrollRect>();
        outer.content = (RectTransform)Ui("oc").transform;
        Transform t = outer.transform;
        for (int i = 0; i < 3; i++) t = Ui("p", t).transform;
        // The inner list is three levels below the outer ScrollRect, so the drag must reach it
        // through intermediate parents.
        var inner = Ui("inner", t).AddComponent<DoubleScrollRect>();
        inner.content = (RectTransform)Ui("ic").transform;
        Engine.Step();
        Send<IBeginDragHandler>(inner, (h, e) => h.OnBeginDrag(e));
        Send<IDragHandler>(inner, (h, e) => h.OnDrag(e), 10, 20);
        Send<IEndDragHandler>(inner, (h, e) => h.OnEndDrag(e), 10, 20);
        // Dragging the inner list from (0, 0) to (10, 20) moves both contents by the same (10,
        // 20).
        Assert.Equal(new Vector2(10, 20), outer.content.anchoredPosition);
        Assert.Equal(new Vector2(10, 20), inner.content.anchoredPosition);

        var ui = ClickIsOverUI.Instance;
        Input.mousePosition = new Vector3(-100, -100);
        // The mouse is off-screen and no canvas exists yet, so nothing is hit.
        Assert.False(ui.IsPointerOverUIObject());
        var canvas = Ui("Canvas", null, 0, 0, 400);
        canvas.AddComponent<Canvas>();
        var raycaster = canvas.AddComponent<GraphicRaycaster>();
        new GameObject("es").AddComponent<EventSystem>();
        Ui("back", canvas.transform, 0, 0, 400).AddComponent<Image>();
        var pen = Ui("mask", canvas.transform, 0, 0, 400).AddComponent<EventPenetrate>();
        pen.gameObject.AddComponent<Image>();
        // The hole is centred at (100, 100), 50 wide. The mask is added after the back image and
        // is hit first, except inside the hole, where hits pass through to "back".
        pen.SetTargetImage(Ui("hole", canvas.transform, 100, 100, 50));
        Assert.Equal("back", Hits(100, 100)[0]);
        Assert.Equal("mask", Hits(-100, -100)[0]);
        pen.SetTargetImage(null);
        Assert.Equal("mask", Hits(100, 100)[0]);

        // The parameterless overload reads Input.mousePosition, still (-100, -100), which lies
        // over the 400-wide canvas.
        Assert.True(ui.IsPointerOverUIObject());
        Assert.True(ui.IsPointerOverUIObject(0));
        Assert.True(ui.IsPointerOverUIObject(canvas.GetComponent<Canvas>(), new Vector2(150, 150)));
        // (300, 300) lies outside the canvas, which spans -200..200 around the origin.
        Assert.False(ui.IsPointerOverUIObject(new Vector2(300, 300)));
        raycaster.enabled = false;
        // With the GraphicRaycaster disabled nothing is found, so these checks go through it.
        Assert.False(ui.IsPointerOverUIObject());

        var trig = Ui("trig").AddComponent<LuaEventTrigger>();
        string log = "";
        trig.AddDownAddListener(() => log += "a");
        trig.AddDownAddListener(null);
        Send<IPointerDownHandler>(trig, (h, e) => h.OnPointerDown(e));
        Send<IPointerUpHandler>(trig, (h, e) => h.OnPointerUp(e));
        trig.AddDownAddListener(() => log += "b");
        trig.AddUpAddListener(() => log += "u");
        trig.AddUpAddListener(null);
        Send<IPointerDownHandler>(trig, (h, e) => h.OnPointerDown(e));
        Send<IPointerUpHandler>(trig, (h, e) => h.OnPointerUp(e));
        // The first press logs "a". Adding "b" replaces the down listener rather than adding to
        // it, so the second press logs only "b" and the release logs "u". The null listeners
        // change nothing.
        Assert.Equal("abu", log);
    }
}
