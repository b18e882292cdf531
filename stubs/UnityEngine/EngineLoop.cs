// Stand-in for the Unity engine (the player loop, Time, coroutines, yield instructions): written from the callers in src/ and Unity's documented behaviour, not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Stand-in only: the frame loop the host drives (see the contract).</summary>
    public static partial class EngineLoop
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static MonoBehaviour[] s_Sorted;
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();
        static readonly List<Routine> s_Routines = new List<Routine>();
        static readonly List<(MonoBehaviour mb, string name, double due)> s_Invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object obj, double due)> s_DestroyQueue = new List<(Object, double)>();
        static readonly Queue<Action> s_Posted = new Queue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly LoopContext s_Context = new LoopContext();
        static bool s_Loading;
        internal static int s_Suspend;
        static int s_Seq;
        const double Tolerance = 1e-5;

        /// <summary>Raised once per Frame after LateUpdate (UI rebuilds here), before destruction.</summary>
        public static event Action EndOfFrame;
        /// <summary>Raised at the end of Reset(), for stand-ins that keep static state.</summary>
        public static event Action OnReset;
        public static bool QuitRequested { get; set; }
        /// <summary>Exceptions thrown by engine-called code (messages, coroutines, Invoke, posted work); each is also logged.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static void BeginScene() { Install(); s_Loading = true; }
        public static void LoadScene()
        {
            Install();
            s_Loading = false;
            Refresh(s_Roots.ToArray(), null);
        }
        public static void SetExecutionOrder(Type t, int order) { s_Order[t] = order; s_Sorted = null; }
        public static void Post(Action a) { lock (s_Posted) s_Posted.Enqueue(a); }

        public static void Frame(float deltaTime)
        {
            Install();
            Time.Advance(deltaTime);
            // Start before the first Update.
            MonoBehaviour[] starts = Sort(s_PendingStart.Distinct());
            s_PendingStart.Clear();
            foreach (MonoBehaviour mb in starts)
                if (mb.m_EnabledState && !mb.m_Started && !mb.m_Destroyed) { mb.m_Started = true; Send(mb, "Start"); }
            foreach (MonoBehaviour mb in Sorted()) if (Live(mb)) Send(mb, "Update");
            // Work posted to the SynchronizationContext (await continuations).
            Action[] posted;
            lock (s_Posted) { posted = s_Posted.ToArray(); s_Posted.Clear(); }
            foreach (Action a in posted) Guard(a);
            // Coroutines started before this frame.
            foreach (Routine r in s_Routines.ToArray()) if (!r.Done && r.StartFrame < Time.frameCount) r.Step();
            s_Routines.RemoveAll(r => r.Done);
            // Invoke(name, delay).
            foreach (var inv in s_Invokes.ToArray())
            {
                if (inv.due > Time.timeAsDouble + Tolerance) continue;
                s_Invokes.Remove(inv);
                if (!Object.IsNull(inv.mb) && inv.mb.gameObject.activeInHierarchy) Send(inv.mb, inv.name, true);
            }
            foreach (MonoBehaviour mb in Sorted()) if (Live(mb)) Send(mb, "LateUpdate");
            Guard(() => EndOfFrame?.Invoke());
            foreach (var d in s_DestroyQueue.ToArray())
                if (d.due <= Time.timeAsDouble + Tolerance) { s_DestroyQueue.Remove(d); if (!Object.IsNull(d.obj)) DestroyNow(d.obj); }
            Input.Roll();
        }

        public static void Reset()
        {
            Install();
            foreach (GameObject go in s_Roots.ToArray()) MarkDestroyed(go);
            foreach (GameObject go in Resources.s_Prefabs.Values) MarkDestroyed(go);
            Resources.s_Prefabs.Clear(); Resources.s_Assets.Clear();
            s_Roots.Clear(); s_Behaviours.Clear(); s_Sorted = null; s_PendingStart.Clear();
            s_Routines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear();
            lock (s_Posted) s_Posted.Clear();
            s_Loading = false; s_Suspend = 0; QuitRequested = false;
            Exceptions.Clear();
            Time.ResetTime(); Input.Clear(); PlayerPrefs.s_Data = null;
            OnReset?.Invoke();
        }

        static void Install() { if (SynchronizationContext.Current != s_Context) SynchronizationContext.SetSynchronizationContext(s_Context); }
        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => EngineLoop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }

        // ---- registry and ordering
        internal static void Register(MonoBehaviour mb) { mb.m_Seq = ++s_Seq; s_Behaviours.Add(mb); s_Sorted = null; }
        static int OrderOf(MonoBehaviour mb) => s_Order.TryGetValue(mb.GetType(), out int o) ? o : 0;
        static MonoBehaviour[] Sort(IEnumerable<MonoBehaviour> l) => l.OrderBy(OrderOf).ToArray();
        static MonoBehaviour[] Sorted() => s_Sorted ?? (s_Sorted = s_Behaviours.OrderBy(OrderOf).ThenBy(m => m.m_Seq).ToArray());
        static bool Live(MonoBehaviour mb) => mb.m_EnabledState && mb.m_Started && !mb.m_Destroyed;

        // ---- activation: Awake / OnEnable / OnDisable as Unity runs them
        static bool ShouldAwake(MonoBehaviour mb) => !s_Loading && s_Suspend == 0 && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy && !mb.m_GameObject.IsAsset;
        internal static void Refresh(GameObject go, Component only = null) => Refresh(new[] { go }, only);
        static void Refresh(GameObject[] roots, Component only)
        {
            if (s_Loading || s_Suspend > 0) return;
            var list = new List<MonoBehaviour>();
            if (only != null) { if (only is MonoBehaviour m) list.Add(m); }
            else foreach (GameObject r in roots) Collect(r, list);
            foreach (MonoBehaviour mb in list)
                if (mb.m_EnabledState && !(ShouldAwake(mb) && mb.m_Enabled))
                {
                    mb.m_EnabledState = false;
                    if (!mb.m_GameObject.activeInHierarchy) StopAllCoroutines(mb);
                    Send(mb, "OnDisable");
                }
            foreach (MonoBehaviour mb in Sort(list.Where(m => !m.m_Awoken || (m.m_Enabled && !m.m_EnabledState))))
            {
                if (!ShouldAwake(mb)) continue;
                if (!mb.m_Awoken) { mb.m_Awoken = true; Send(mb, "Awake"); }
                if (!mb.m_EnabledState && mb.m_Enabled && ShouldAwake(mb))
                {
                    mb.m_EnabledState = true;
                    if (!mb.m_Started) s_PendingStart.Add(mb);
                    Send(mb, "OnEnable");
                }
            }
        }
        static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            foreach (Component c in go.m_Components) if (c is MonoBehaviour mb) list.Add(mb);
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) Collect(t.m_GameObject, list);
        }

        // ---- destruction
        internal static void ScheduleDestroy(Object obj, float t) => s_DestroyQueue.Add((obj, Time.timeAsDouble + Math.Max(0f, t)));
        internal static void DestroyNow(Object obj)
        {
            if (obj is Transform) { Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead."); return; }
            var list = new List<MonoBehaviour>();
            if (obj is GameObject go) Collect(go, list); else if (obj is MonoBehaviour one) list.Add(one);
            foreach (MonoBehaviour mb in list) if (mb.m_EnabledState) { mb.m_EnabledState = false; Send(mb, "OnDisable"); }
            foreach (MonoBehaviour mb in list) { StopAllCoroutines(mb); CancelInvoke(mb, null); if (mb.m_Awoken) Send(mb, "OnDestroy"); }
            if (obj is GameObject g) { g.m_Transform.Detach(); MarkDestroyed(g); }
            else if (obj is Component c)
            {
                c.m_GameObject?.m_Components.Remove(c);
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) { s_Behaviours.Remove(mb); s_Sorted = null; }
            }
            else obj.m_Destroyed = true;
        }
        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) { s_Behaviours.Remove(mb); s_Sorted = null; }
            }
            foreach (Transform t in go.m_Transform.m_Children) MarkDestroyed(t.m_GameObject);
        }

        // ---- messages by name (most-derived declaration, any visibility)
        static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo mi)) return mi;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && mi == null; t = t.BaseType)
                mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return s_Methods[(type, name)] = mi;
        }
        internal static void Send(MonoBehaviour mb, string name, bool warnMissing = false)
        {
            MethodInfo mi = FindMethod(mb.GetType(), name);
            if (mi == null) { if (warnMissing) Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
            try
            {
                object r = mi.Invoke(mb, null);
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException ?? ex); }
        }
        internal static void Guard(Action a) { try { a(); } catch (Exception ex) { Report(ex); } }
        internal static void Report(Exception ex) { Exceptions.Add(ex); Debug.LogException(ex); }

        // ---- Invoke
        internal static void AddInvoke(MonoBehaviour mb, string name, float t) => s_Invokes.Add((mb, name, Time.timeAsDouble + Math.Max(0f, t)));
        internal static void CancelInvoke(MonoBehaviour mb, string name) => s_Invokes.RemoveAll(i => ReferenceEquals(i.mb, mb) && (name == null || i.name == name));

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e)
        {
            if (e == null) return null;
            if (Object.IsNull(mb) || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb?.name + "' is inactive!");
                return null;
            }
            var r = new Routine { Owner = mb, Handle = new Coroutine(), StartFrame = Time.frameCount };
            r.Handle.m_Routine = r;
            r.Stack.Push(e);
            s_Routines.Add(r);
            r.Step();
            return r.Handle;
        }
        internal static void StopAllCoroutines(MonoBehaviour mb) { foreach (Routine r in s_Routines) if (ReferenceEquals(r.Owner, mb)) r.Done = true; }

        internal sealed class Routine
        {
            public MonoBehaviour Owner;
            public Coroutine Handle;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public object Wait;
            public double WaitStart;
            public int StartFrame;
            public bool Done;

            bool Waiting()
            {
                switch (Wait)
                {
                    case null: return false;
                    case WaitForSeconds w: return Time.timeAsDouble + Tolerance < WaitStart + w.m_Seconds;
                    case Coroutine c: return c.m_Routine != null && !c.m_Routine.Done;
                    default: return false;
                }
            }
            public void Step()
            {
                if (Object.IsNull(Owner)) { Done = true; return; }
                try
                {
                    if (Waiting()) return;
                    Wait = null;
                    while (!Done && Stack.Count > 0)
                    {
                        IEnumerator top = Stack.Peek();
                        if (!top.MoveNext()) { Stack.Pop(); continue; }
                        object y = top.Current;
                        if (y is IEnumerator nested) { Stack.Push(nested); continue; }
                        Wait = y;
                        WaitStart = Time.timeAsDouble;
                        return;
                    }
                    Done = true;
                }
                catch (Exception ex) { Done = true; Report(ex); }
            }
        }
    }

    public static partial class Time
    {
        static double s_Time, s_Real;
        public static float time => (float)s_Time;
        public static double timeAsDouble => s_Time;
        public static float deltaTime { get; private set; }
        public static float unscaledTime => (float)s_Real;
        /// <summary>
        /// Unlike Unity, where realtimeSinceStartup and realtimeSinceStartupAsDouble read the real
        /// clock and keep running while no frame is stepped, this stub returns the sum of the
        /// deltaTime arguments passed to Frame, so both values move only when the host steps a
        /// frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Real;
        public static double realtimeSinceStartupAsDouble => s_Real;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        internal static void Advance(float dt)
        {
            frameCount++;
            s_Real += dt;
            deltaTime = dt * timeScale; s_Time += dt * timeScale;
        }
        internal static void ResetTime() { s_Time = s_Real = 0; deltaTime = 0; frameCount = 0; timeScale = 1f; }
    }

    public partial class YieldInstruction { }
    public sealed partial class Coroutine : YieldInstruction { internal EngineLoop.Routine m_Routine; internal Coroutine() { } }
    public sealed partial class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
}
