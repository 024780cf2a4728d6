/* Stand-in for the Unity engine (UnityEngine): the player loop (Time with the stand-in's Time.Advance stepping
   frames: Start, FixedUpdate, Update, coroutines, LateUpdate, destroys), lifecycle messages found by reflection,
   activation and destruction, coroutines (yield null, WaitForSeconds, nested IEnumerator or Coroutine), Debug. */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, unscaledNow;
        public static float time => (float)now;
        public static float unscaledTime => (float)unscaledNow;
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 with no setter, where Unity lets code change fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        /// <summary>
        /// Always 1: time cannot be slowed or paused here, unlike Unity's settable timeScale.
        /// </summary>
        public static float timeScale { get; } = 1f;
        public static int frameCount { get; internal set; }
        // Stand-in only: runs frames of fixedDeltaTime (the last one shorter) until seconds have passed;
        // Advance(0) runs one frame with zero delta.
        public static void Advance(float seconds) => Engine.Advance(seconds);
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_Seconds; public WaitForSeconds(float seconds) { m_Seconds = seconds; } }
    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error instead of the Unity console or player log.
        /// </summary>
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
        public static void LogException(Exception e) => Console.Error.WriteLine(e);
    }

    // The player loop and lifecycle of the stand-in engine.
    internal static class Engine
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        static bool inFrame;

        // Messages (Awake, Start, Update...) go to MonoBehaviours and ScriptableObjects, private methods included.
        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (!typeof(MonoBehaviour).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type)) m = null;
            return messages[(type, name)] = m;
        }
        internal static void Send(Object target, string name)
        {
            MethodInfo m = Message(target.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, null);
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e); // IEnumerator Start()
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void ActivateOne(Component c)
        {
            GameObject go = c.m_GameObject;
            if (!c.m_Awoken) { c.m_Awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.m_Enabled && !b.m_EnableCalled && !b.m_Destroyed && go.activeInHierarchy)
            {
                b.m_EnableCalled = true;
                Send(b, "OnEnable");
            }
        }
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_Destroyed) ActivateOne(c);
            }
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
                if (t.m_GameObject.m_Active && go.activeInHierarchy) Activate(t.m_GameObject);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Disable(c);
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) Deactivate(t.m_GameObject);
        }
        static void Disable(Component c)
        {
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (c is Behaviour b && b.m_EnableCalled) { b.m_EnableCalled = false; Send(b, "OnDisable"); }
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) ActivateOne(b);
            else if (b.m_EnableCalled) { b.m_EnableCalled = false; Send(b, "OnDisable"); }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!obj) return;
            // A zero-delay destroy outside a frame happens at once, so the object is gone before
            // the next statement, whereas Unity always waits until the end of the current frame.
            if (t <= 0f && !inFrame) DestroyNow(obj);
            else pendingDestroys.Add((obj, Time.now + Math.Max(0f, t)));
        }
        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            switch (obj)
            {
                case Transform t:
                    Debug.LogError("Destroying the transform component of a GameObject is not allowed: " + t.name);
                    return;
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    DestroyTree(go);
                    go.m_Transform.Unlink();
                    return;
                case Component c:
                    Disable(c);
                    if (c.m_Awoken) Send(c, "OnDestroy");
                    c.m_GameObject.components.Remove(c);
                    c.m_Destroyed = true;
                    return;
                default:
                    if (obj is ScriptableObject) { Send(obj, "OnDisable"); Send(obj, "OnDestroy"); }
                    obj.m_Destroyed = true;
                    return;
            }
        }
        static void DestroyTree(GameObject go)
        {
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) DestroyTree(t.m_GameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) StopCoroutines(mb);
                if (c.m_Awoken && !c.m_Destroyed) Send(c, "OnDestroy");
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (owner ? owner.name : "null") + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines) if (c.owner == (object)owner) c.done = true;
        }
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.wait = y;
                c.frame = Time.frameCount;
                if (y is WaitForSeconds w) c.until = Time.now + w.m_Seconds;
                return;
            }
        }
        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.frameCount > c.frame && Time.now + 1e-5 >= c.until;
                case Coroutine other: return other.done;
                // Any other yielded value resumes on the next frame; Unity treats some
                // differently, such as WaitForEndOfFrame, which resumes at the end of the same
                // frame, or an AsyncOperation, which waits for it to complete.
                default: return Time.frameCount > c.frame;
            }
        }

        // Depth-first over live objects.
        internal static void Walk(Transform t, Action<GameObject> visit)
        {
            GameObject go = t.m_GameObject;
            if (go.m_Destroyed || !go.m_Active) return;
            visit(go);
            foreach (Transform c in t.m_Children.ToArray()) Walk(c, visit);
        }

        internal static void Advance(float seconds)
        {
            if (inFrame) throw new InvalidOperationException("Time.Advance called from inside a frame");
            double remaining = Math.Max(0.0, seconds);
            do
            {
                double dt = Math.Min(Time.fixedDeltaTime, remaining);
                remaining -= dt;
                Frame((float)dt);
            } while (remaining > 1e-5);
        }
        static void Frame(float dt)
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.deltaTime = dt * Time.timeScale;
                Time.unscaledNow += dt;
                Time.now += Time.deltaTime;
                var live = new List<MonoBehaviour>();
                foreach (Transform root in Transform.roots.ToArray())
                    Walk(root, go => { foreach (Component c in go.components) if (c is MonoBehaviour mb) live.Add(mb); });
                foreach (MonoBehaviour mb in live)
                    if (mb.isActiveAndEnabled && !mb.m_Started) { mb.m_Started = true; Send(mb, "Start"); }
                // Exactly one FixedUpdate runs per frame with a non-zero step, and during it
                // Time.deltaTime is that frame's step; Unity runs as many fixed steps as elapsed
                // time calls for and reports fixedDeltaTime inside FixedUpdate. With Advance(0.05)
                // the frames are 0.02, 0.02 and 0.01, so the last FixedUpdate sees 0.01.
                if (dt > 0f) Tick(live, "FixedUpdate");
                Tick(live, "Update");
                foreach (Coroutine c in coroutines.ToArray())
                {
                    if (c.done) continue;
                    if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
                    else if (Ready(c)) Step(c);
                }
                coroutines.RemoveAll(c => c.done);
                Tick(live, "LateUpdate");
            }
            finally { inFrame = false; }
            foreach (var p in pendingDestroys.ToArray())
                if (p.due <= Time.now + 1e-5) { pendingDestroys.Remove(p); DestroyNow(p.obj); }
        }
        static void Tick(List<MonoBehaviour> live, string message)
        {
            foreach (MonoBehaviour mb in live) if (mb.m_Started && mb.isActiveAndEnabled) Send(mb, message);
        }
    }
}
