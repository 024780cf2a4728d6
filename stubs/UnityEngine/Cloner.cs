/* Stand-in for the Unity engine (UnityEngine): what Object.Instantiate does. A GameObject is copied with all
   children and components; each component's fields (below the engine base classes) are copied, references to
   objects inside the copied hierarchy point at their copies, arrays, List/Dictionary, [Serializable] classes,
   structs and UnityEvents (persistent listeners only) are copied, [NonSerialized] and delegate fields are not. */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> deepStructs = new Dictionary<Type, bool>();

        internal static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)Create(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.m_Name = original.name + "(Clone)";
                if (copy is ScriptableObject) { Engine.Send(copy, "Awake"); Engine.Send(copy, "OnEnable"); }
                return copy;
            }
            var pairs = new List<(Component, Component)>();
            GameObject root = CopyTree(src, map, pairs);
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map);
                if (from is Behaviour b) ((Behaviour)to).m_Enabled = b.m_Enabled;
            }
            root.m_Name = src.name + "(Clone)";
            Transform t = root.m_Transform;
            t.Place(parent);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot ?? Quaternion.identity; }
            else if (worldSpace) { t.position = src.m_Transform.position; t.rotation = src.m_Transform.rotation; }
            if (root.activeInHierarchy) Engine.Activate(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_Name, src.m_Transform.GetType(), true) { m_Active = src.m_Active };
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c.m_Destroyed) continue;
                Component d = c is Transform ? go.m_Transform : (Component)Create(c.GetType());
                if (!(c is Transform)) go.Attach(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in src.m_Transform.m_Children)
                if (!child.m_Destroyed) CopyTree(child.m_GameObject, map, pairs).m_Transform.Place(go.m_Transform);
            return go;
        }

        static bool EngineBase(Type t) => t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);

        // Instance fields of t and its bases (stopping at the engine base classes), minus [NonSerialized] and delegates.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] f)) return f;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !EngineBase(t); t = t.BaseType)
                foreach (FieldInfo fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!fi.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(fi.FieldType)) list.Add(fi);
            return fieldCache[type] = list.ToArray();
        }
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            // Every instance field is copied, including private ones without [SerializeField],
            // whereas Unity's Instantiate copies only serialized fields and leaves the others as
            // the new object's constructor sets them.
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static bool Plain(Type t) => t.IsClass && !t.IsAbstract && (typeof(Events.UnityEventBase).IsAssignableFrom(t)
            || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t)));
        static bool DeepStruct(Type t)
        {
            if (t.IsPrimitive || t.IsEnum) return false;
            if (deepStructs.TryGetValue(t, out bool d)) return d;
            deepStructs[t] = false;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.FieldType.IsValueType ? f.FieldType != typeof(string) : DeepStruct(f.FieldType)) d = true;
            return deepStructs[t] = d;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Type || v is Delegate || v is MemberInfo) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (t.IsValueType)
            {
                if (DeepStruct(t))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        f.SetValue(v, CopyValue(f.GetValue(v), map)); // v is already a boxed copy
                return v;
            }
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array a && a.Rank == 1)
            {
                Array c = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = c;
                for (int i = 0; i < a.Length; i++) c.SetValue(CopyValue(a.GetValue(i), map), i);
                return c;
            }
            // Dictionary fields are copied here, though Unity does not serialize dictionaries, so
            // Instantiate leaves them as the constructor sets them.
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(List<>) || t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                object c = Activator.CreateInstance(t);
                map[v] = c;
                if (v is IDictionary d) foreach (DictionaryEntry e in d) ((IDictionary)c).Add(CopyValue(e.Key, map), CopyValue(e.Value, map));
                else foreach (object e in (IList)v) ((IList)c).Add(CopyValue(e, map));
                return c;
            }
            if (Plain(t))
            {
                object c = Create(t);
                // Registering the copy makes two fields that share one [Serializable] object share
                // its copy; Unity serializes such objects by value, so without
                // [SerializeReference] each field gets its own copy.
                map[v] = c;
                for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
                    foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(c, CopyValue(f.GetValue(v), map));
                return c;
            }
            // Any other object is shared with the original, where Unity would not copy a field of
            // such a type.
            return v;
        }
    }
}
