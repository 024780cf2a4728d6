/* Stand-in for the Unity engine (UnityEngine): Transform (hierarchy with Find by "a/b/c" paths, sibling order,
   world position/rotation, local and world scale) and RectTransform (anchors, pivot, size, anchored position, rect). */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Transform by keeping a parent link, a child list and a static list of roots
    /// in step, and works out world position, rotation and scale from local values up the parent
    /// chain.
    /// </summary>
    public class Transform : Component
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 position
        {
            get => m_Parent != null ? m_Parent.TransformPoint(m_LocalPosition) : m_LocalPosition;
            set => m_LocalPosition = m_Parent != null ? m_Parent.InverseTransformPoint(value) : value;
        }
        public Quaternion rotation
        {
            get => m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
            set => m_LocalRotation = m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value;
        }
        public Vector3 lossyScale => m_Parent != null ? Vector3.Scale(m_Parent.lossyScale, m_LocalScale) : m_LocalScale;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x != 0f ? l.x / s.x : 0f, s.y != 0f ? l.y / s.y : 0f, s.z != 0f ? l.z / s.z : 0f);
        }

        // The prefab holder is hidden: a prefab's root reports no parent.
        public Transform parent => GameObject.IsHolder(m_Parent) ? null : m_Parent;
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.m_Children) if (c.name == part && !c.m_Destroyed) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (m_Destroyed || p == m_Parent && (p != null || roots.Contains(this))) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent would make a cycle: " + name); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = m_GameObject.activeInHierarchy;
            Place(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = m_Parent != null ? m_Parent.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(ps.x != 0f ? ws.x / ps.x : 0f, ps.y != 0f ? ws.y / ps.y : 0f, ps.z != 0f ? ws.z / ps.z : 0f);
            }
            bool now = m_GameObject.activeInHierarchy;
            if (!was && now) Engine.Activate(m_GameObject);
            else if (was && !now) Engine.Deactivate(m_GameObject);
        }
        // Moves in the hierarchy without activation callbacks or keeping world values.
        internal void Place(Transform p)
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this); else roots.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this); else roots.Add(this);
        }
        internal void Unlink()
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this); else roots.Remove(this);
            m_Parent = null;
        }
        // AddComponent<RectTransform>() on a plain object swaps its Transform in place.
        internal Transform ReplaceWith(Type type)
        {
            var t = (Transform)Cloner.Create(type);
            t.m_LocalPosition = m_LocalPosition; t.m_LocalRotation = m_LocalRotation; t.m_LocalScale = m_LocalScale;
            t.m_GameObject = m_GameObject;
            t.m_Parent = m_Parent;
            var s = m_Parent != null ? m_Parent.m_Children : roots;
            s[s.IndexOf(this)] = t;
            t.m_Children = m_Children;
            foreach (Transform c in m_Children) c.m_Parent = t;
            m_GameObject.components[0] = t;
            m_GameObject.m_Transform = t;
            m_Children = new List<Transform>();
            m_Parent = null;
            m_Destroyed = true;
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// These four setters have no getter in this stub, so the values can be written but not
        /// read, unlike Unity's RectTransform, whose anchors, pivot and size can also be read.
        /// </summary>
        public Vector2 anchorMin { set => m_AnchorMin = value; }
        public Vector2 anchorMax { set => m_AnchorMax = value; }
        public Vector2 pivot { set => m_Pivot = value; }
        public Vector2 sizeDelta { set => m_SizeDelta = value; }
        /// <summary>
        /// The set value is ignored in this stub, unlike Unity, where setting anchoredPosition
        /// moves the rect relative to its anchors.
        /// </summary>
        public Vector2 anchoredPosition { set { } }
        // Anchored part (anchor spread × parent size) plus sizeDelta, placed around the pivot.
        public Rect rect
        {
            get
            {
                Vector2 ps = m_Parent is RectTransform p ? p.rect.size : Vector2.zero;
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * ps.x, h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * ps.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }
    }
}
