/* Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityEvent<T0> with
   persistent listeners (target object + method name, each with a call state; copied with remapped targets by
   Instantiate) and runtime listeners (AddListener; never copied), and the UnityAction delegates. */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public UnityEventCallState callState = UnityEventCallState.RuntimeOnly;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_Runtime = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public void SetPersistentListenerState(int index, UnityEventCallState state) => m_PersistentCalls[index].callState = state;
        public void RemoveAllListeners() => m_Runtime.Clear();
        // Stand-in only: what the editor does when a listener is wired on a prefab.
        internal void AddPersistentListener(Object target, string methodName) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        protected void AddDelegate(Delegate d) { if (d != null) m_Runtime.Add(d); }
        protected void RemoveDelegate(Delegate d) => m_Runtime.Remove(d);
        // Persistent listeners that aren't Off (method taking the event's arguments or none); runtime ones follow.
        internal void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall p in m_PersistentCalls.ToArray())
            {
                if (p.callState == UnityEventCallState.Off || !p.target || string.IsNullOrEmpty(p.methodName)) continue;
                MethodInfo m = FindMethod(p.target.GetType(), p.methodName, args);
                if (m == null) { Debug.LogError("Persistent listener " + p.methodName + " not found on " + p.target); continue; }
                try { m.Invoke(p.target, m.GetParameters().Length == 0 ? null : args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
        static MethodInfo FindMethod(Type t, string name, object[] args)
        {
            MethodInfo none = null;
            for (; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) none ??= m;
                    else if (ps.Length == args.Length && Array.TrueForAll(ps, p => args[p.Position] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[p.Position]))) return m;
                }
            return none;
        }
    }

    /// <summary>
    /// This stub's UnityEvent has no Invoke and no RemoveListener, unlike Unity's, which has both,
    /// so listeners added to it here can't be fired or taken off.
    /// </summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (Delegate d in m_Runtime.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }
}
