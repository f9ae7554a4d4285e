// Stand-in for Unity's player loop: lifecycle calls, coroutines, Invoke, Destroy and Time,
// stepped by the host (player/) or a test through Engine.Step. Written from this project's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        internal static readonly List<Func<bool>> pollers = new List<Func<bool>>();
        internal static bool LoadingAsset;

        /// <summary>Runs each frame before Update (tweens).</summary>
        public static event Action PreUpdate;
        /// <summary>Runs each frame after LateUpdate, before WaitForEndOfFrame coroutines resume (UI rebuild).</summary>
        public static event Action EndOfFrame;
        /// <summary>Runs on Reset, for stand-ins that keep static state.</summary>
        public static event Action OnReset;
        /// <summary>The Assets folder: Resources, StreamingAssets and Lua live under it.</summary>
        public static string AssetsPath = "Assets";
        public static bool QuitRequested { get; internal set; }

        /// <summary>One frame of dt seconds.</summary>
        public static void Step(float dt = 1f / 30)
        {
            Time.Advance(dt);
            SceneManagement.SceneManager.ProcessPending();
            for (int i = pollers.Count - 1; i >= 0; i--) if (pollers[i]()) pollers.RemoveAt(i);
            var live = Behaviours().ToList();
            foreach (var b in live) if (b.isActiveAndEnabled && !b.started) { b.started = true; StartMethod(b); }
            // FixedUpdate runs exactly once per Step, whatever dt is. Unity runs it on a fixed
            // timestep, so a frame can get zero or several calls.
            foreach (var b in live) if (b.isActiveAndEnabled) Call(b, "FixedUpdate");
            PreUpdate?.Invoke();
            foreach (var b in live) if (b.isActiveAndEnabled && b.started) Call(b, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (var b in live) if (b.isActiveAndEnabled && b.started) Call(b, "LateUpdate");
            EndOfFrame?.Invoke();
            RunCoroutines(true);
            Input.EndFrame();
            foreach (var d in destroyQueue.ToArray())
                if (d.Value <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.Key); }
        }

        /// <summary>Destroys every object and clears all engine state (tests).</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pollers.Clear();
            PreUpdate = null; EndOfFrame = null;
            QuitRequested = false;
            OnReset?.Invoke();
            Time.Reset();
        }

        public static IEnumerable<GameObject> SceneObjects() => objects.Where(o => !o.destroyed).ToArray();
        static IEnumerable<MonoBehaviour> Behaviours() => SceneObjects().SelectMany(o => o.GetComponents<MonoBehaviour>());

        internal static void Register(GameObject go) => objects.Add(go);

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (!methods.TryGetValue(t, out var d)) methods[t] = d = new Dictionary<string, MethodInfo>();
            if (d.TryGetValue(name, out var m)) return m;
            for (Type x = t; x != null && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length <= 1);
            return d[name] = m;
        }

        internal static object Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null || m.GetParameters().Length != args.Length) return null;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static void StartMethod(MonoBehaviour b)
        {
            if (Call(b, "Start") is IEnumerator e) StartCoroutine(b, e);
        }

        /// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the host's pause/resume.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in Behaviours().ToArray()) if (b.isActiveAndEnabled) Call(b, "OnApplicationPause", paused);
        }

        // ---- activation ----
        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform) foreach (var x in Tree(c.gameObject)) yield return x;
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b && !c.gameObject.isAsset && c.gameObject.activeInHierarchy) Wake(b);
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy) { b.enabledCalled = true; Call(b, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour b)
        {
            StopCoroutines(b, c => true);
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            Call(b, "OnDisable");
        }

        static void Activate(GameObject root)
        {
            if (root.isAsset) return;
            foreach (var go in Tree(root).ToArray())
                if (go.activeInHierarchy) foreach (var b in go.GetComponents<MonoBehaviour>()) Wake(b);
        }

        internal static void Adopt(GameObject root)
        {
            foreach (var go in Tree(root)) { go.isAsset = false; Register(go); }
            Activate(root);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive, bool wasActive)
        {
            if (go.isAsset) return;
            if (nowActive && !wasActive) Activate(go);
            if (!nowActive && wasActive)
                foreach (var x in Tree(go).Where(o => o.activeInHierarchy).ToArray())
                    foreach (var b in x.GetComponents<MonoBehaviour>()) Sleep(b);
        }

        internal static void ParentChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset) return;
            if (go.activeInHierarchy && !wasActive) Activate(go);
            else if (!go.activeInHierarchy && wasActive)
                foreach (var x in Tree(go)) foreach (var b in x.GetComponents<MonoBehaviour>()) Sleep(b);
        }

        internal static void EnabledChanged(Behaviour c)
        {
            if (!(c is MonoBehaviour b) || c.gameObject == null || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b);
            else if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!Object.IsNull(obj)) destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                var tree = Tree(go).ToList();
                foreach (var x in tree.Where(o => o.activeInHierarchy).ToArray())
                    foreach (var b in x.GetComponents<MonoBehaviour>()) Sleep(b);
                foreach (var x in tree)
                    foreach (var b in x.GetComponents<MonoBehaviour>()) if (b.awoken) Call(b, "OnDestroy");
                go.transform.parentT?.children.Remove(go.transform);
                go.transform.parentT = null;
                foreach (var x in tree)
                {
                    foreach (var c in x.components) { c.destroyed = true; Forget(c); }
                    x.destroyed = true;
                    objects.Remove(x);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour b && c.gameObject.activeInHierarchy) Sleep(b);
                if (c is MonoBehaviour b2 && b2.awoken) Call(b2, "OnDestroy");
                c.gameObject.components.Remove(c);
                c.destroyed = true;
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            coroutines.RemoveAll(x => x.owner == c);
            invokes.RemoveAll(x => x.owner == c);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, Routine = routine };
            co.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && which(c)).ToArray()) { c.done = true; coroutines.Remove(c); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.waitEndOfFrame != endOfFrame || !co.Ready()) continue;
                Advance(co);
            }
        }

        static void Advance(Coroutine co)
        {
            co.Clear();
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.stack.Clear(); break; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.Wait(y);
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        // ---- Invoke ----
        class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }

        internal static void AddInvoke(MonoBehaviour b, string method, float time, float rate) =>
            invokes.Add(new Invocation { owner = b, method = method, at = Time.time + time, rate = rate });
        internal static void CancelInvoke(MonoBehaviour b, string method) => invokes.RemoveAll(i => i.owner == b && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour b, string method) => invokes.Any(i => i.owner == b && i.method == method);

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i) || !i.owner.gameObject.activeInHierarchy) continue;
                if (i.rate < 0) invokes.Remove(i); else i.at += Math.Max(i.rate, 0.0001f);
                Call(i.owner, i.method);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator Routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, waitEndOfFrame;
        object waitFor;
        float resumeAt, resumeAtRealtime;

        internal void Clear() { waitFor = null; waitEndOfFrame = false; resumeAt = 0; resumeAtRealtime = 0; }
        internal void Wait(object y)
        {
            waitFor = y;
            if (y is WaitForSeconds s) resumeAt = Time.time + s.seconds;
            if (y is WaitForSecondsRealtime r) resumeAtRealtime = Time.unscaledTime + r.seconds;
            waitEndOfFrame = y is WaitForEndOfFrame;
        }
        internal bool Ready()
        {
            switch (waitFor)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case WaitForSecondsRealtime _: return Time.unscaledTime >= resumeAtRealtime;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.done;
                default: return true;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        internal float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
        /// <summary>
        /// keepWaiting is fixed at false in this stub. In Unity it stays true until the given real
        /// time has passed.
        /// </summary>
        public override bool keepWaiting => false;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public virtual bool isDone => done;
        /// <summary>
        /// Progress jumps straight from 0 to 1 here. Unity reports values in between while the
        /// operation runs.
        /// </summary>
        public virtual float progress => isDone ? 1 : 0;
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        /// <summary>Marks the operation finished and raises completed.</summary>
        protected internal void Finish()
        {
            done = true;
            completed?.Invoke(this);
        }
        /// <summary>An operation that finishes on the next frame after running work.</summary>
        internal static T NextFrame<T>(T op, Action work) where T : AsyncOperation
        {
            Engine.pollers.Add(() => { work?.Invoke(); op.Finish(); return true; });
            return op;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// This is stepped time, the sum of every dt passed to Step. In Unity it is wall-clock time
        /// since startup.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // deltaTime is never clamped here, so one large dt advances time by all of it. Unity
            // caps deltaTime at Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
            frameCount++;
        }
        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }
}
