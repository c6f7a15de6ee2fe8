// Stand-in for Unity's player loop: lifecycle messages, coroutines, Time, Invoke, end-of-frame Destroy; frames are stepped by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        /// <summary>Raised once a frame after every Update, before LateUpdate (tweens run here).</summary>
        public static event Action OnUpdate;
        /// <summary>Raised at the very end of a frame (input flags are reset here).</summary>
        public static event Action OnFrameEnd;
        /// <summary>The host builds the objects of a scene by name.</summary>
        public static Action<string> SceneBuilder;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Coroutine> s_EndOfFrame = new List<Coroutine>();
        internal static string s_PendingScene;

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static IEnumerable<GameObject> LiveObjects() { return s_Objects.Where(g => !g.m_Destroyed).ToList(); }

        /// <summary>Clears every object and static of the engine (a fresh player).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToArray()) go.m_Destroyed = true;
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_EndOfFrame.Clear();
            s_PendingScene = null;
            Time.Reset();
            Resources.ClearCache();
            SceneManagement.SceneManager.s_Active = "";
        }

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly string[] MessageNames = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy" };

        static MethodInfo Message(MonoBehaviour b, string name)
        {
            Type type = b.GetType();
            if (!s_Messages.TryGetValue(type, out var map))
            {
                map = new Dictionary<string, MethodInfo>();
                foreach (string n in MessageNames)
                {
                    MethodInfo m = Component.FindMessageMethod(type, n, null);
                    if (m != null && m.GetParameters().Length == 0) map[n] = m;
                }
                s_Messages[type] = map;
            }
            return map.TryGetValue(name, out var mi) ? mi : null;
        }

        static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = Message(b, name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, null);
                if (r is IEnumerator e && b.gameObject.activeInHierarchy) b.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogError((ex.InnerException ?? ex).ToString());
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour b)
            {
                s_Behaviours.Add(b);
                if (b.gameObject.activeInHierarchy) Wake(b);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            if (b.m_Destroyed) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Call(b, "Awake");
            }
            if (b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                Call(b, "OnEnable");
                b.m_StartQueued = true;
            }
        }

        internal static void EnabledChanged(Behaviour beh)
        {
            if (!(beh is MonoBehaviour b) || b.gameObject == null || !b.gameObject.activeInHierarchy || b.gameObject.m_IsAsset) return;
            if (b.m_Enabled) Wake(b);
            else Call(b, "OnDisable");
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (go.m_IsAsset) return;
            var list = new List<MonoBehaviour>();
            CollectBehaviours(go.transform, list, active);
            foreach (MonoBehaviour b in list)
            {
                if (active) Wake(b);
                else
                {
                    if (b.m_Enabled && b.m_Awoken) Call(b, "OnDisable");
                    foreach (Coroutine c in b.m_Coroutines.ToArray()) c.Stop();
                }
            }
        }

        static void CollectBehaviours(Transform t, List<MonoBehaviour> list, bool activating, bool root = true)
        {
            // the object switched, and those below whose own flag lets them follow the change
            if (!root && !t.gameObject.m_ActiveSelf) return;
            list.AddRange(t.gameObject.m_Components.OfType<MonoBehaviour>().Where(b => !b.m_Destroyed));
            foreach (Transform c in t.m_Children.ToArray()) CollectBehaviours(c, list, activating, false);
        }

        internal static void ScheduleDestroy(Object o, float delay) { s_PendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + delay)); }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.m_Components.Remove(c);
            }
            else o.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            // as Unity: every behaviour of the tree is disabled, then destroyed, and only then is any part of it gone
            var comps = new List<KeyValuePair<Component, bool>>();
            CollectTree(go, comps);
            foreach (var c in comps) Disable(c.Key, c.Value);
            foreach (var c in comps) Release(c.Key);
            foreach (var c in comps) c.Key.m_Destroyed = c.Key.gameObject.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        static void CollectTree(GameObject go, List<KeyValuePair<Component, bool>> comps)
        {
            foreach (Transform child in go.transform.m_Children.ToArray()) CollectTree(child.gameObject, comps);
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray()) comps.Add(new KeyValuePair<Component, bool>(c, active));
        }

        static void DestroyComponent(Component c, bool active)
        {
            Disable(c, active);
            Release(c);
            c.m_Destroyed = true;
        }

        static void Disable(Component c, bool active)
        {
            if (c.m_Destroyed || !(c is MonoBehaviour b)) return;
            foreach (Coroutine co in b.m_Coroutines.ToArray()) co.Stop();
            if (active && b.m_Enabled && b.m_Awoken) Call(b, "OnDisable");
        }

        static void Release(Component c)
        {
            if (c.m_Destroyed || !(c is MonoBehaviour b)) return;
            if (b.m_Awoken) Call(b, "OnDestroy");
            b.m_Invokes.Clear();
        }

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Step()
        {
            // A scene's objects come only from SceneBuilder, which is given the scene name;
            // nothing is read from scene data as in Unity.
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                s_PendingScene = null;
                foreach (GameObject go in LiveObjects())
                    if (go.transform.parent == null && !go.m_DontDestroy) DestroyNow(go);
                s_Objects.RemoveAll(g => g.m_Destroyed);
                SceneManagement.SceneManager.s_Active = scene;
                Console.WriteLine("[scene] " + scene + " loaded");
                SceneBuilder?.Invoke(scene);
            }
            Time.Advance();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);

            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_StartQueued && !b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed) Call(b, "Update");

            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Destroyed) continue;
                foreach (var inv in b.m_Invokes.ToArray())
                {
                    if (inv.Value > Time.time || b.m_Destroyed) continue;
                    b.m_Invokes.Remove(inv);
                    MethodInfo m = Component.FindMessageMethod(b.GetType(), inv.Key, null);
                    if (m != null && b.gameObject.activeInHierarchy) m.Invoke(b, null);
                }
                // waits that end in the same frame resume in the order they began, as Unity's delayed-call queue does
                foreach (Coroutine c in b.m_Coroutines.OrderBy(w => w.m_WaitSeq).ToArray())
                    if (!c.m_Done && !c.m_AtEndOfFrame && c.Ready()) c.Step();
            }

            OnUpdate?.Invoke();

            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed) Call(b, "LateUpdate");

            foreach (Coroutine c in s_EndOfFrame.ToArray())
            {
                s_EndOfFrame.Remove(c);
                c.m_AtEndOfFrame = false;
                if (!c.m_Done) c.Step();
            }

            foreach (var d in s_PendingDestroy.ToArray())
            {
                if (d.Value > Time.time) continue;
                s_PendingDestroy.Remove(d);
                if (d.Key) DestroyNow(d.Key);
            }
            s_Objects.RemoveAll(g => g.m_Destroyed);
            OnFrameEnd?.Invoke();
        }

        /// <summary>Runs frames for the given game seconds (at time scale 1).</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }
    }

    public static class Time
    {
        static float s_Time, s_Unscaled;
        public static float timeScale = 1f;
        public static float time { get { return s_Time; } }
        public static float unscaledTime { get { return s_Unscaled; } }
        /// <summary>
        /// Equal to unscaledTime, the sum of fixed frame steps, not the wall-clock seconds since
        /// launch that Unity reports.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_Unscaled; } }
        /// <summary>
        /// A fixed 1/60 s scaled by timeScale, for example 1/120 s at timeScale 0.5, whereas Unity
        /// reports the measured length of each frame.
        /// </summary>
        public static float deltaTime { get { return Engine.FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        public static int frameCount { get; private set; }
        internal static void Advance() { frameCount++; s_Time += deltaTime; s_Unscaled += Engine.FrameTime; }
        internal static void Reset() { s_Time = 0; s_Unscaled = 0; frameCount = 0; timeScale = 1; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone starts true, so a coroutine that yields an operation resumes on the next frame
        /// and progress reads 1 at once; Unity's operations complete over several frames and report
        /// progress in between.
        /// </summary>
        public bool isDone { get; internal set; } = true;
        public float progress { get { return isDone ? 1f : 0f; } }
    }
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        object m_Wait;
        float m_WaitUntil;
        int m_WaitFrame;
        internal bool m_Done, m_AtEndOfFrame;
        internal long m_WaitSeq;
        static long s_WaitSeq;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
            Engine.s_EndOfFrame.Remove(this);
        }

        internal bool Ready()
        {
            if (Time.frameCount <= m_WaitFrame) return false;
            switch (m_Wait)
            {
                case WaitForSeconds _: return Time.time >= m_WaitUntil - 1e-5f;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case Coroutine co: return co.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                    Stop();
                    return;
                }
                if (m_Done) return;
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                m_WaitFrame = Time.frameCount;
                m_Wait = y;
                m_WaitSeq = ++s_WaitSeq;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) continue;
                if (y is WaitForSeconds w) m_WaitUntil = Time.time + w.m_Seconds;
                if (y is WaitForEndOfFrame)
                {
                    m_AtEndOfFrame = true;
                    Engine.s_EndOfFrame.Add(this);
                }
                return;
            }
        }
    }
}
