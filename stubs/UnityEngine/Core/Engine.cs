// Stand-in for the Unity engine: the player loop (lifecycle messages, coroutines, Invoke, destruction, scene loading),
// Time, Debug and the host's side of the engine (EngineHost), which the player program drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine: scene table, frames, and the device state (input, camera picture, network).</summary>
    public static class EngineHost
    {
        /// <summary>Builds a scene by name (the player's scene table); false when the name is unknown.</summary>
        public static Func<string, bool> SceneBuilder;
        public static bool NetworkOn = true;
        public static bool PermissionOn = true;
        public static bool PointerOverUI;
        /// <summary>Label of the IMGUI button or toolbar entry the user clicks in the next frame.</summary>
        public static string GuiClick;
        public static readonly List<string> GuiLabels = new List<string>();
        /// <summary>The picture in front of the device's cameras (null: black frames).</summary>
        public static Texture2D CameraPicture;
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>(), KeysHeld = new HashSet<KeyCode>(), KeysUp = new HashSet<KeyCode>();
        public static Vector3 MousePosition;
        public static bool MouseDown, MouseHeld, MouseUp;
        public static float MouseX, MouseY, ScrollWheel;
        public static readonly List<Touch> Touches = new List<Touch>();
        public static Quaternion GyroAttitude = Quaternion.identity;
        /// <summary>The device's cameras by Android camera id (0 back, 1 front) and whether each one's torch is on.</summary>
        public static readonly SortedDictionary<string, bool> Torches = new SortedDictionary<string, bool> { { "0", false }, { "1", false } };
        /// <summary>Real seconds a frame waits at most for a download a coroutine is waiting on.</summary>
        public static double DownloadWaitSeconds = 30;

        public static bool QuitRequested { get { return Engine.quitRequested; } }
        public static string ActiveScene { get { return Engine.activeScene; } }
        public static bool SceneLoadPending { get { return Engine.pendingScene != null || Engine.pendingAsync != null; } }
        public static void Frame() { Engine.Frame(); }
        public static void LoadScene(string name) { Engine.pendingScene = name; }
        public static GameObject[] RootObjects() { return Engine.SceneObjects().Where(g => g.transform.parent == null).ToArray(); }

        /// <summary>Quits as Unity does: OnApplicationQuit on every script, then every object is destroyed.</summary>
        public static void Shutdown()
        {
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray()) if (!mb.destroyed) Engine.Call(mb, "OnApplicationQuit");
            foreach (GameObject g in RootObjects()) Engine.DestroyNow(g);
        }
    }

    internal static class Engine
    {
        /// <summary>
        /// Every frame advances time by exactly one-thirtieth of a second, whatever real time has
        /// passed. In Unity the step follows the real frame time.
        /// </summary>
        internal const double Step = 1.0 / 30.0;
        internal static int frameCount;
        internal static double time;
        internal static bool quitRequested;
        internal static string activeScene = "";
        internal static string pendingScene;
        internal static AsyncOperation pendingAsync;
        internal static string pendingAsyncName;
        internal static readonly List<AsyncOperation> prompts = new List<AsyncOperation>();

        static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Component> ticking = new List<Component>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        internal static readonly Stopwatch clock = Stopwatch.StartNew();

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < objects.Count; i++) if (!objects[i].destroyed) yield return objects[i];
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            lock (methods)
            {
                if (methods.TryGetValue(key, out MethodInfo found)) return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
                    if (found != null) break;
                }
                methods[key] = found;
                return found;
            }
        }

        internal static object Call(Component c, string message)
        {
            MethodInfo m = FindMethod(c.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (c.go.isAsset) return;
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c.GetType().GetMethod("EngineUpdate", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType != typeof(Component)) ticking.Add(c);
            if (c.go.activeInHierarchy) Awaken(c);
        }

        static void Awaken(Component c)
        {
            c.awoken = true;
            if (c is MonoBehaviour mb)
            {
                pendingStart.Add(mb);
                Call(c, "Awake");
            }
            if (!c.destroyed && (!(c is Behaviour b) || b.enabled)) Enable(c);
        }

        internal static void Enable(Component c)
        {
            if (c is MonoBehaviour) Call(c, "OnEnable");
            c.EngineEnabled();
        }

        internal static void Disable(Component c)
        {
            if (c is MonoBehaviour) Call(c, "OnDisable");
        }

        internal static List<KeyValuePair<GameObject, bool>> ActiveSnapshot(GameObject go)
        {
            if (go.isAsset) return null;
            return go.transform.SelfAndDescendants().Select(g => new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy)).ToList();
        }

        internal static void ApplyActivation(List<KeyValuePair<GameObject, bool>> before)
        {
            if (before == null) return;
            foreach (var entry in before)
            {
                GameObject g = entry.Key;
                bool now = g.activeInHierarchy;
                if (now == entry.Value || g.destroyed) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (now)
                    {
                        if (!c.awoken) Awaken(c);
                        else if (!(c is Behaviour b) || b.enabled) Enable(c);
                    }
                    else if (c.awoken && (!(c is Behaviour b) || b.enabled))
                    {
                        Disable(c);
                        if (c is MonoBehaviour mb) StopCoroutine(mb, null, null);
                    }
                }
            }
        }

        internal static void MarkDestroy(Object obj, double delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g)
            {
                List<GameObject> all = g.transform.SelfAndDescendants().ToList();
                if (!g.isAsset)
                {
                    foreach (GameObject o in all)
                        if (o.activeInHierarchy)
                            foreach (Component c in o.components.ToArray())
                                if (c.awoken && (!(c is Behaviour b) || b.enabled)) Disable(c);
                    foreach (GameObject o in all)
                        foreach (Component c in o.components.ToArray())
                            if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
                }
                if (g.transform.parentTransform != null) g.transform.parentTransform.children.Remove(g.transform);
                foreach (GameObject o in all)
                {
                    o.destroyed = true;
                    foreach (Component c in o.components) Forget(c);
                }
                objects.RemoveAll(o => o.destroyed);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) return;
                if (comp.awoken && !comp.go.isAsset)
                {
                    if (comp.go.activeInHierarchy && (!(comp is Behaviour b) || b.enabled)) Disable(comp);
                    if (comp is MonoBehaviour) Call(comp, "OnDestroy");
                }
                comp.go.components.Remove(comp);
                Forget(comp);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                pendingStart.Remove(mb);
                started.Remove(mb);
                StopCoroutine(mb, null, null);
                invokes.RemoveAll(i => i.owner == mb);
            }
            ticking.Remove(c);
        }

        // ---- coroutines ----
        sealed class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public IEnumerator root;
            public Coroutine handle = new Coroutine();
            public object waiting;
            public double until;
            public int steppedFrame;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner, root = routine };
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine handle, IEnumerator routine)
        {
            foreach (Routine r in routines.ToArray())
                if (r.owner == owner && (handle == null && routine == null || r.handle == handle || r.root == routine))
                {
                    routines.Remove(r);
                    r.handle.finished = true;
                }
        }

        static void Advance(Routine r)
        {
            r.steppedFrame = frameCount;
            r.waiting = null;
            r.until = 0;
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; r.stack.Clear(); }
                if (!more) { if (r.stack.Count > 0) r.stack.Pop(); continue; }
                object current = top.Current;
                if (current is WaitForSeconds ws) r.until = time + ws.seconds - 1e-6;
                else if (current is IEnumerator nested) { r.stack.Push(nested); continue; }
                else if (current is WWW || current is AsyncOperation || current is Coroutine) r.waiting = current;
                // Any other yielded value resumes in the next frame's coroutine pass, including
                // null, WaitForEndOfFrame and WaitForFixedUpdate. Unity resumes WaitForEndOfFrame
                // later in the same frame.
                return;
            }
            routines.Remove(r);
            r.handle.finished = true;
        }

        static bool Ready(Routine r)
        {
            if (r.steppedFrame >= frameCount) return false;
            if (r.waiting is WWW www) return www.WaitUntilDone(EngineHost.DownloadWaitSeconds);
            if (r.waiting is AsyncOperation op) return op.isDone;
            if (r.waiting is Coroutine co) return co.finished;
            return time >= r.until;
        }

        // ---- Invoke ----
        sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
            public float rate;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, at = time + delay - 1e-6, rate = rate });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        // ---- the frame ----
        internal static void Frame()
        {
            LoadPendingScene();
            foreach (AsyncOperation prompt in prompts) { prompt.progress = 1f; prompt.done = true; }
            prompts.Clear();
            frameCount++;
            time = frameCount * Step;

            for (int pass = 0; pass < 10; pass++)
            {
                MonoBehaviour[] ready = pendingStart.Where(m => !m.destroyed && m.isActiveAndEnabled).ToArray();
                if (ready.Length == 0) break;
                foreach (MonoBehaviour mb in ready)
                {
                    if (mb.destroyed || !mb.isActiveAndEnabled || !pendingStart.Remove(mb)) continue;
                    started.Add(mb);
                    object result = Call(mb, "Start");
                    if (result is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e);
                }
            }

            foreach (Component c in ticking.ToArray())
                if (!c.destroyed && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) c.EngineUpdate();

            // No FixedUpdate message is ever sent during the frame, unlike Unity, which calls
            // FixedUpdate on its fixed time step.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && started.Contains(mb) && mb.isActiveAndEnabled) Call(mb, "Update");

            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r)) continue;
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); r.handle.finished = true; continue; }
                if (Ready(r)) Advance(r);
            }

            foreach (Invocation inv in invokes.ToArray())
            {
                if (!invokes.Contains(inv) || time < inv.at) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (inv.rate > 0) inv.at += inv.rate; else invokes.Remove(inv);
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(inv.owner, inv.method);
            }

            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && started.Contains(mb) && mb.isActiveAndEnabled) Call(mb, "LateUpdate");

            Canvas.RebuildGraphics();
            foreach (Camera cam in Camera.allCameras)
                foreach (Component c in cam.go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.isActiveAndEnabled && !mb.destroyed) Call(mb, "OnPreRender");

            EngineHost.GuiLabels.Clear();
            // OnGUI runs once per frame here. Unity calls it at least twice per frame (once for
            // layout, once for repaint) and again for each input event.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.destroyed && started.Contains(mb) && mb.isActiveAndEnabled) Call(mb, "OnGUI");
            EngineHost.GuiClick = null;

            foreach (var entry in destroyQueue.ToArray())
                if (entry.Value <= time + 1e-9) { destroyQueue.Remove(entry); DestroyNow(entry.Key); }

            EngineHost.KeysDown.Clear();
            EngineHost.KeysUp.Clear();
            EngineHost.MouseDown = EngineHost.MouseUp = false;
            EngineHost.MouseX = EngineHost.MouseY = EngineHost.ScrollWheel = 0;
            EngineHost.Touches.Clear();
            EngineHost.PointerOverUI = false;
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            if (pendingAsync != null)
            {
                // Async loads take a fixed number of frames. Progress goes from 0 to 0.45 to 0.9
                // over the first two frames, and the scene switches in the third frame if
                // allowSceneActivation is true. In Unity, progress follows the real loading work.
                if (pendingAsync.progress < 0.9f) { pendingAsync.progress = Math.Min(0.9f, pendingAsync.progress + 0.45f); return; }
                if (!pendingAsync.allowSceneActivation) return;
                name = pendingAsyncName;
            }
            if (name == null) return;
            AsyncOperation op = pendingAsync;
            pendingScene = null;
            pendingAsync = null;
            foreach (GameObject g in EngineHost.RootObjects()) if (!g.dontDestroy) DestroyNow(g);
            activeScene = name;
            if (EngineHost.SceneBuilder == null || !EngineHost.SceneBuilder(name))
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            if (op != null) { op.progress = 1f; op.done = true; }
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return (float)Engine.Step; } }
        public static float unscaledDeltaTime { get { return (float)Engine.Step; } }
        public static float smoothDeltaTime { get { return (float)Engine.Step; } }
        /// <summary>
        /// The setter drops the value, so this always reads one-thirtieth of a second. Unity stores
        /// the value, which defaults to 0.02.
        /// </summary>
        public static float fixedDeltaTime { get { return (float)Engine.Step; } set { } }
        public static float time { get { return (float)Engine.time; } }
        public static float unscaledTime { get { return (float)Engine.time; } }
        /// <summary>
        /// Not reset when a scene loads, unlike Unity, where it counts from the last level load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return (float)Engine.time; } }
        public static float realtimeSinceStartup { get { return (float)Engine.clock.Elapsed.TotalSeconds; } }
        public static int frameCount { get { return Engine.frameCount; } }
        /// <summary>
        /// Stored but not read anywhere in this stub. Setting it does not slow or stop time,
        /// deltaTime or WaitForSeconds, as it would in Unity.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool done;
        public bool isDone { get { return done; } }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        internal static AsyncOperation Done() { return new AsyncOperation { done = true, progress = 1f }; }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static readonly object sync = new object();
        static void Write(string level, object message)
        {
            string text = (message == null ? "Null" : message.ToString()).Replace("\r\n", "\n").Replace("\n", " | ");
            lock (sync) Console.Out.WriteLine("[" + level + "] " + text);
        }
        public static void Log(object message) { Write("Log", message); }
        /// <summary>
        /// The context object is ignored. In the Unity editor it highlights that object when the
        /// message is selected.
        /// </summary>
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
        public static void LogFormat(string format, params object[] args) { Write("Log", string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }
        public static void Assert(bool condition) { if (!condition) Write("Assert", "Assertion failed"); }
        /// <summary>
        /// Draws nothing. Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        /// <summary>
        /// Always true, whereas Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        /// <summary>
        /// Always true, as this stub keeps a single scene loaded at a time.
        /// </summary>
        public bool isLoaded { get { return true; } }
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
        /// <summary>
        /// The mode is ignored, so Additive replaces the current scene like Single. In Unity,
        /// Additive keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.pendingAsync = op;
            Engine.pendingAsyncName = sceneName;
            return op;
        }
        /// <summary>
        /// The mode is ignored here too, so an additive async load replaces the current scene,
        /// unlike Unity.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.activeScene }; }
    }
}
