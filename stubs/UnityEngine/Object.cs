/* Stand-in for the Unity engine (UnityEngine): Object (names, ids, destroyed state, Instantiate, Destroy,
   FindObjectsOfType), GameObject (components, activation, prefabs under a hidden inactive holder), Component,
   Behaviour, MonoBehaviour (coroutines), ScriptableObject and RequireComponent. */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int m_Id;
        internal string m_Name;
        internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name ?? "";
        internal virtual void SetName(string v) => m_Name = v;
        /// <summary>
        /// Ids here are given out on first request, counting up, so their values follow call order;
        /// Unity gives each object its id when it is created.
        /// </summary>
        public int GetInstanceID() => m_Id != 0 ? m_Id : (m_Id = ++nextId);
        public override int GetHashCode() => GetInstanceID();
        public override bool Equals(object o) => o is Object x ? this == x : o == null && m_Destroyed;
        public override string ToString() => (this ? name : "null") + " (" + GetType().FullName + ")";

        public static implicit operator bool(Object o) => (object)o != null && !o.m_Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj, 0f);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, true, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

        // Live objects only (active in hierarchy, not destroyed); never prefabs.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (Transform root in Transform.roots.ToArray()) Engine.Walk(root, go =>
            {
                if (go is T g) found.Add(g);
                foreach (Component c in go.components) if (!c.m_Destroyed && c is T t) found.Add(t);
            });
            return found.ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object { var all = FindObjectsOfType<T>(); return all.Length > 0 ? all[0] : null; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        internal Transform m_Transform;
        static GameObject holder;

        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            Type tt = typeof(Transform);
            foreach (Type t in components ?? Type.EmptyTypes) if (typeof(Transform).IsAssignableFrom(t)) tt = t;
            Init(name, tt);
            foreach (Type t in components ?? Type.EmptyTypes) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, Type transformType, bool raw) => Init(name, transformType);
        void Init(string name, Type transformType)
        {
            m_Name = name;
            m_Transform = (Transform)Cloner.Create(transformType);
            Attach(m_Transform);
            Transform.roots.Add(m_Transform);
        }
        internal void Attach(Component c) { c.m_GameObject = this; components.Add(c); }

        // Prefabs: kept under one hidden inactive holder, so they never run and are never found as live.
        internal static Transform prefabHolder
        {
            get
            {
                if (holder == null)
                {
                    holder = new GameObject("[Prefabs]", typeof(Transform), true) { m_Active = false };
                    Transform.roots.Remove(holder.m_Transform);
                }
                return holder.m_Transform;
            }
        }
        /// <summary>
        /// A prefab's root gets the holder as its transform.parent here, whereas a Unity prefab
        /// asset's root has no parent.
        /// </summary>
        internal static void MarkAsPrefab(GameObject go) => go.transform.SetParent(prefabHolder, false);
        // Copies original straight under the holder (no Awake on the copy) and names it.
        internal static GameObject ClonePrefab(GameObject original, string name)
        {
            var go = (GameObject)Cloner.Clone(original, prefabHolder, false, null, null);
            go.name = name;
            return go;
        }
        internal static bool IsHolder(Transform t) => holder != null && ReferenceEquals(t, holder.m_Transform);
        // True when this and all parents are active; prefabs count as active up to their holder when prefabsActive.
        internal bool IsActive(bool prefabsActive)
        {
            if (m_Destroyed) return false;
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (IsHolder(t)) return prefabsActive;
                if (!t.m_GameObject.m_Active) return false;
            }
            return true;
        }

        public Transform transform => m_Transform;
        public bool activeInHierarchy => IsActive(false);
        public void SetActive(bool value)
        {
            if (m_Active == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_Active = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        // The first live object with exactly this name.
        public static GameObject Find(string name)
        {
            // Names are compared whole, so a name holding a slash never matches a path; Unity
            // reads slashes in the name as a hierarchy path.
            GameObject hit = null;
            foreach (Transform root in Transform.roots.ToArray()) Engine.Walk(root, go => { if (hit == null && go.m_Name == name) hit = go; });
            return hit;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (m_Destroyed || type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent failed: " + type + " on " + m_Name);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
                return type == m_Transform.GetType() || type == typeof(Transform) ? null : m_Transform.ReplaceWith(type);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = (Component)Cloner.Create(type);
            Attach(c);
            if (activeInHierarchy) Engine.ActivateOne(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => Collect<T>(false, true).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { var l = Collect<T>(true, includeInactive); return l.Count > 0 ? l[0] : default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(true, includeInactive).ToArray();

        // Depth-first from this object; without includeInactive, inactive objects (and their children) are skipped.
        List<T> Collect<T>(bool children, bool includeInactive)
        {
            var found = new List<T>();
            void Down(GameObject go, bool top)
            {
                if (!includeInactive && children && !(top ? go.IsActive(true) : go.m_Active)) return;
                foreach (Component c in go.components) if (!c.m_Destroyed && c is T t) found.Add(t);
                if (children) foreach (Transform t in go.m_Transform.m_Children) Down(t.m_GameObject, false);
            }
            Down(this, true);
            return found;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_Awoken;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string v) { if (m_GameObject != null) m_GameObject.name = v; else base.SetName(v); }
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_Enabled = true;
        [NonSerialized] internal bool m_EnableCalled;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled != value) { m_Enabled = value; Engine.EnabledChanged(this); } }
        }
        public bool isActiveAndEnabled => m_EnableCalled && !m_Destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Cloner.Create(type);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }

    // AddComponent adds the required component first when the object lacks it.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only one required type per attribute here; Unity also has constructors taking two or
        /// three types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
