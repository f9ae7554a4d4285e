// The start: does the host's (Unity's) part. It points the engine stand-in at Assets/ and a data
// folder, serves the update folder on 127.0.0.1, lays out the boot scene and runs the frame loop.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Defaults: the Assets folder under the working directory, a 30 second run, and no
            // data or serve folder, both of which fall back below.
            string assets = "Assets", data = null, serve = null;
            float seconds = 30;
            var appSettings = new System.Collections.Generic.List<string>();
            // Each flag takes the next argument as its value; any other argument is kept as an
            // AppMgr setting in Field=value form and applied later by Apply.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--assets": assets = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--serve": serve = args[++i]; break;
                    case "--seconds": seconds = float.Parse(args[++i]); break;
                    default: appSettings.Add(args[i]); break;
                }
            }
            Engine.AssetsPath = Path.GetFullPath(assets);
            // Without --data, Application.persistentDataPath keeps the engine's own value.
            if (data != null) Application.persistentDataPath = Path.GetFullPath(data);
            // Without --serve, the update folder is Server under the assets folder, e.g.
            // Assets/Server.
            var server = new GameServer.UpdateServer(Path.GetFullPath(serve ?? Path.Combine(assets, "Server")), 0);
            server.Start();
            Console.WriteLine("update server: " + server.Url + " serving " + server.Folder);

            GameObject root = LayOutBootScene(server.Url, appSettings.ToArray());
            // Fps is read after the settings are applied, so Fps=60 gives a step of 1/60 s;
            // Math.Max turns a zero or negative Fps into a 1 second step instead of a division by
            // zero.
            float dt = 1f / Math.Max(root.GetComponent<AppMgr>().Fps, 1);
            var clock = Stopwatch.StartNew();
            while (!Engine.QuitRequested && Time.unscaledTime < seconds)
            {
                Engine.Step(dt);
                // Paces simulated time to the wall clock: if Time.unscaledTime reads 1.000 s and
                // the stopwatch 0.980 s, the thread sleeps 20 ms; when the loop is behind, wait is
                // zero or less and the next step runs at once.
                int wait = (int)(Time.unscaledTime * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0) System.Threading.Thread.Sleep(wait);
            }
            server.Stop();
            Console.WriteLine(Engine.QuitRequested ? "quit" : "run length reached");
            return 0;
        }

        /// <summary>
        /// The boot scene as a Unity scene would hold it. settings are AppMgr inspector values,
        /// "Field=value" (e.g. PutTheLog=true, ChannelCode=100, Fps=30, Resolution=1920,1080).
        /// </summary>
        public static GameObject LayOutBootScene(string serverUrl, params string[] settings)
        {
            // Root stays inactive while its components are added and set, so, as in Unity, their
            // Awake is deferred until SetActive(true) below and sees the final Fps, Resolution and
            // settings.
            var root = new GameObject("Root");
            root.SetActive(false);
            var reporter = new GameObject("Reporter", typeof(Reporter), typeof(ReporterMessageReceiver));
            reporter.transform.SetParent(root.transform);
            var sceneRoot = new GameObject("SceneRoot", typeof(RectTransform), typeof(CanvasScaler));
            sceneRoot.transform.SetParent(root.transform);
            foreach (var holder in new[] { "SceneHolder", "WindowsHolder", "TopWindowsHolder" })
                new GameObject(holder, typeof(RectTransform)).transform.SetParent(sceneRoot.transform);
            new GameObject("SceneLoader", typeof(RectTransform), typeof(SceneAsyncLoader)).transform.SetParent(sceneRoot.transform);

            root.AddComponent<initialize>();
            var app = root.AddComponent<AppMgr>();
            // These defaults come before the settings so that a setting such as Fps=60 overrides
            // them.
            app.Fps = 30;
            app.Resolution = new Vector2(1920, 1080);
            app.LuaDebugMode = true;
            foreach (var s in settings) Apply(app, s);
            root.AddComponent<SDKMgr>();
            root.AddComponent<SDKReportMgr>();
            root.AddComponent<DownloadMgr>();
            root.AddComponent<ServerAddress>().url = serverUrl;
            // The logo is a root object of its own, not a child of Root.
            LayOutLogo();
            root.SetActive(true);
            return root;
        }

        /// <summary>
        /// The opening logo: OpenLoad and its Animator, disabled until LoadEnd, whose clip (blank art)
        /// ends with the event DisSelf.
        /// </summary>
        static void LayOutLogo()
        {
            var logo = new GameObject("OpenLoad", typeof(RectTransform));
            var tween = logo.AddComponent<Animator>();
            tween.enabled = false;
            // The DisSelf event sits at time 3, the very end of the 3 second clip.
            var clip = new AnimationClip { name = "OpenLogo", length = 3 };
            clip.AddEvent(new AnimationEvent { time = clip.length, functionName = "DisSelf" });
            tween.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip } };
            logo.AddComponent<OpenLoad>().Opentween = tween;
        }

        static void Apply(AppMgr app, string setting)
        {
            int eq = setting.IndexOf('=');
            // With no '=' eq is -1, so the field name is the empty string, no field matches and
            // the setting is rejected; only public fields of AppMgr are found.
            FieldInfo f = typeof(AppMgr).GetField(setting.Substring(0, Math.Max(eq, 0)));
            if (f == null) throw new ArgumentException("unknown setting: " + setting);
            string v = setting.Substring(eq + 1);
            // Vector2 takes two comma-separated numbers, enums are parsed by member name, anything
            // else goes through Convert.ChangeType: "Resolution=1920,1080" gives Vector2(1920,
            // 1080), "PutTheLog=true" gives true.
            object value = f.FieldType == typeof(Vector2) ? new Vector2(float.Parse(v.Split(',')[0]), float.Parse(v.Split(',')[1]))
                : f.FieldType.IsEnum ? Enum.Parse(f.FieldType, v)
                : Convert.ChangeType(v, f.FieldType);
            f.SetValue(app, value);
        }
    }

    /// <summary>Points AppMgr.ApkInfoUrl at the update server once AppMgr.Start has chosen its address.</summary>
    public class ServerAddress : MonoBehaviour
    {
        public string url;
        void Start() => AppMgr.ApkInfoUrl = url;
    }
}
