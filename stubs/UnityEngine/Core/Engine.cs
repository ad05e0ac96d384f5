// Stand-in engine driver (no Unity counterpart): the frame clock, the lifecycle, destruction and reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        public const int FramesPerSecond = 60;
        internal const int DontDestroyHandle = -1;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        static readonly List<(Object obj, double at)> pendingDestroys = new List<(Object, double)>();
        static int deferDepth;
        static bool inEndOfFrame;

        [ThreadStatic] internal static GameObject ConstructingFor;

        public static int FrameCount { get; private set; }
        public static bool InFrame { get; private set; }
        public static bool QuitRequested { get; set; }
        public static int ErrorCount { get; private set; }
        public static Exception LastException { get; private set; }
        internal static double TimeNow { get; private set; }
        internal static double UnscaledTimeNow { get; private set; }
        internal static bool Deferring { get { return deferDepth > 0; } }
        internal static bool InEndOfFrame { get { return inEndOfFrame; } }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void Seconds(float seconds)
        {
            Frames((int)Math.Ceiling(seconds * FramesPerSecond - 1e-4));
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int max = (int)Math.Ceiling(maxSeconds * FramesPerSecond - 1e-4);
            for (int i = 0; ; i++)
            {
                if (condition())
                {
                    return true;
                }
                if (i >= max || QuitRequested)
                {
                    return false;
                }
                Frame();
            }
        }

        public static void Frame()
        {
            if (InFrame)
            {
                throw new InvalidOperationException("Engine.Frame called from inside a frame.");
            }
            InFrame = true;
            try
            {
                FrameCount++;
                // Every frame lasts exactly 1/60 s of unscaled time here, whereas Unity measures
                // the real time between frames.
                float dt = 1f / FramesPerSecond;
                Time.unscaledDeltaTime = dt;
                Time.deltaTime = dt * Time.timeScale;
                TimeNow += Time.deltaTime;
                UnscaledTimeNow += dt;
                Input.BeginFrame();
                Scheduler.TickOperations();
                // FixedUpdate runs exactly once per Frame here, even when Time.timeScale is zero,
                // and Time.deltaTime inside it is the frame step. Unity runs FixedUpdate as often
                // as its fixed timestep fits, which can be zero or several times, and inside
                // FixedUpdate it reports Time.fixedDeltaTime.
                Broadcast(0);
                // Components only join the list during a frame (they leave it at its end): the count bounds the snapshot.
                for (int i = 0, n = live.Count; i < n; i++)
                {
                    Component c = live[i];
                    // Start runs after this frame's FixedUpdate broadcast, so a new component
                    // first gets FixedUpdate on the next Frame. Unity calls Start before the first
                    // FixedUpdate.
                    if (!c.started && c.awoken && IsLive(c))
                    {
                        c.started = true;
                        if (Messages.Call(c, "Start") is System.Collections.IEnumerator routine && c is MonoBehaviour mb)
                        {
                            mb.StartCoroutine(routine);
                        }
                    }
                }
                Broadcast(1);
                Scheduler.Resume(false);
                Broadcast(2);
                inEndOfFrame = true;
                Scheduler.Resume(true);
                inEndOfFrame = false;
                ProcessDestroys();
                LoadPendingScene();
                Classify();
                live.RemoveAll(c => c.destroyed);
                Array.ForEach(receivers, list => list.RemoveAll(c => c.destroyed));
                classified = live.Count;
                gameObjects.RemoveAll(g => g.destroyed);
            }
            finally
            {
                InFrame = false;
                inEndOfFrame = false;
            }
        }

        static Component[] Snapshot()
        {
            return live.ToArray();
        }

        static bool IsLive(Component c)
        {
            return !c.destroyed && c.awoken && c.Enabled && c.gameObject.activeInHierarchy;
        }

        static readonly string[] FrameMessages = { "FixedUpdate", "Update", "LateUpdate" };
        // Per frame message, the components whose type answers it, in the order they joined (as `live`).
        static readonly List<Component>[] receivers = { new List<Component>(), new List<Component>(), new List<Component>() };
        static int classified;

        static void Classify()
        {
            for (; classified < live.Count; classified++)
            {
                Component c = live[classified];
                c.frameMessages = Array.ConvertAll(FrameMessages, name => Messages.Find(c.GetType(), name));
                for (int m = 0; m < receivers.Length; m++)
                {
                    if (c.frameMessages[m] != null)
                    {
                        receivers[m].Add(c);
                    }
                }
            }
        }

        static void Broadcast(int message)
        {
            Classify();
            List<Component> list = receivers[message];
            for (int i = 0, n = list.Count; i < n; i++)
            {
                Component c = list[i];
                if (c.started && IsLive(c))
                {
                    Messages.Call(c, c.frameMessages[message]);
                }
            }
        }

        public static IEnumerable<Component> LiveComponents()
        {
            for (int i = 0, n = live.Count; i < n && i < live.Count; i++)
            {
                if (!live[i].destroyed)
                {
                    yield return live[i];
                }
            }
        }

        public static IEnumerable<GameObject> GameObjects()
        {
            for (int i = 0, n = gameObjects.Count; i < n && i < gameObjects.Count; i++)
            {
                if (!gameObjects[i].destroyed)
                {
                    yield return gameObjects[i];
                }
            }
        }

        /// <summary>
        /// This matches the exact name only, whereas Unity's GameObject.Find reads a name
        /// containing '/' as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return GameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static void Build(Action builder)
        {
            deferDepth++;
            try
            {
                builder();
            }
            finally
            {
                EndDefer();
            }
        }

        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            if (--deferDepth > 0)
            {
                return;
            }
            foreach (Component c in Snapshot())
            {
                if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    Wake(c);
                }
            }
        }

        internal static Component Construct(Type type, GameObject go)
        {
            GameObject previous = ConstructingFor;
            ConstructingFor = go;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.gameObject = go;
                return c;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                ConstructingFor = previous;
            }
        }

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static void Track(Component c)
        {
            live.Add(c);
        }

        internal static void TrackAsset(ScriptableObject so)
        {
            assets.Add(so);
        }

        internal static void Wake(Component c)
        {
            if (c.awoken || c.destroyed)
            {
                return;
            }
            c.awoken = true;
            Messages.Call(c, "Awake");
            if (!c.destroyed && c.Enabled && c.gameObject.activeInHierarchy)
            {
                Messages.Call(c, "OnEnable");
            }
        }

        static IEnumerable<GameObject> ActiveSubtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && !child.destroyed)
                {
                    foreach (GameObject g in ActiveSubtree(child.gameObject))
                    {
                        yield return g;
                    }
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (GameObject g in ActiveSubtree(go).ToArray())
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c.destroyed)
                    {
                        continue;
                    }
                    if (nowActive)
                    {
                        if (!c.awoken)
                        {
                            if (!Deferring)
                            {
                                Wake(c);
                            }
                        }
                        else if (c.Enabled)
                        {
                            Messages.Call(c, "OnEnable");
                        }
                    }
                    else
                    {
                        if (c.awoken && c.Enabled)
                        {
                            Messages.Call(c, "OnDisable");
                        }
                        if (c is MonoBehaviour mb)
                        {
                            Scheduler.StopAll(mb);
                        }
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add((obj, TimeNow + Math.Max(0f, delay)));
        }

        static void ProcessDestroys()
        {
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                var (obj, at) = pendingDestroys[i];
                if (obj.destroyed || at <= TimeNow + 1e-6)
                {
                    pendingDestroys.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c.awoken && c.Enabled && c.gameObject.activeInHierarchy)
                    {
                        Messages.Call(c, "OnDisable");
                    }
                    EndComponent(c);
                    c.gameObject.components.Remove(c);
                    break;
                case ScriptableObject so:
                    Messages.Call(so, "OnDisable");
                    Messages.Call(so, "OnDestroy");
                    so.destroyed = true;
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void EndComponent(Component c)
        {
            if (c.awoken)
            {
                Messages.Call(c, "OnDestroy");
            }
            if (c is MonoBehaviour mb)
            {
                Scheduler.StopAll(mb);
            }
            c.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                ActivationChanged(go, false);
            }
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (!c.destroyed)
                    {
                        EndComponent(c);
                    }
                }
            }
            go.transform.Detach();
            foreach (GameObject g in all)
            {
                g.destroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, into);
            }
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            ErrorCount++;
            LastException = e;
            Debug.Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace);
        }

        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (ScriptableObject so in assets.ToArray())
            {
                DestroyNow(so);
            }
            Resources.Clear();
            gameObjects.Clear();
            live.Clear();
            Array.ForEach(receivers, list => list.Clear());
            classified = 0;
            assets.Clear();
            pendingDestroys.Clear();
            Scheduler.Clear();
            deferDepth = 0;
            FrameCount = 0;
            TimeNow = 0;
            UnscaledTimeNow = 0;
            QuitRequested = false;
            ErrorCount = 0;
            LastException = null;
            ResetScenes();
            Input.Clear();
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Application.Clear();
            foreach (Type t in typeof(Engine).Assembly.GetTypes())
            {
                try
                {
                    t.GetMethod("ResetStandIn", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null)?.Invoke(null, null);
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            ErrorCount = 0;
            LastException = null;
        }
    }

    static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (!cache.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                cache[(type, name)] = m;
            }
            return m;
        }

        internal static object Call(Object target, string name)
        {
            return Call(target, Find(target.GetType(), name));
        }

        internal static object Call(Object target, MethodInfo m)
        {
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, null);
            }
            catch (Exception e)
            {
                Engine.LogException(e);
                return null;
            }
        }

        internal static bool Send(Component target, string name, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name != name || ps.Length > 1 || (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        continue;
                    }
                    try
                    {
                        m.Invoke(target, ps.Length == 0 ? null : new[] { value });
                    }
                    catch (Exception e)
                    {
                        Engine.LogException(e);
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
