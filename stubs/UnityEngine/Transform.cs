// Stand-in for Unity's UnityEngine: Transform and RectTransform hierarchy with local and world space.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public bool hasChanged { get; set; } = true;

        protected internal Transform() { }

        // Replaces this transform by another (RectTransform) on the same GameObject, keeping the hierarchy.
        internal Transform ReplaceWith(Transform t)
        {
            var go = m_GameObject;
            t.m_GameObject = go;
            t.m_Parent = m_Parent;
            t.m_LocalPosition = m_LocalPosition; t.m_LocalRotation = m_LocalRotation; t.m_LocalScale = m_LocalScale;
            t.m_Children.AddRange(m_Children);
            foreach (var c in m_Children) c.m_Parent = t;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
            go.m_Components[go.m_Components.IndexOf(this)] = t;
            go.m_Transform = t;
            m_Children.Clear();
            m_Parent = null;
            m_Destroyed = true;
            return t;
        }

        // ---- hierarchy ----
        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            for (Transform t = p; t != null; t = t.m_Parent)
                if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a transform a child of itself."); return; }
            bool wasActive = m_GameObject.activeInHierarchy;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                if (p == null) m_LocalScale = scale;
                else
                {
                    Vector3 ps = p.lossyScale;
                    m_LocalScale = new Vector3(ps.x != 0f ? scale.x / ps.x : 0f, ps.y != 0f ? scale.y / ps.y : 0f, ps.z != 0f ? scale.z / ps.z : 0f);
                }
            }
            hasChanged = true;
            bool isActive = m_GameObject.activeInHierarchy;
            if (wasActive != isActive && !m_GameObject.m_IsAsset)
            {
                if (isActive) Lifecycle.Activate(m_GameObject); else Lifecycle.Deactivate(m_GameObject);
            }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public Transform Find(string n)
        {
            if (n == null) return null;
            string[] parts = n.Split('/', 2);
            if (parts[0].Length == 0) return parts.Length > 1 ? Find(parts[1]) : this;
            // as Unity's: each child of the name in turn, until one holds the rest of the path
            foreach (var c in m_Children)
            {
                if (c.m_GameObject.name != parts[0]) continue;
                Transform found = parts.Length > 1 ? c.Find(parts[1]) : c;
                if (found != null) return found;
            }
            return null;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (ReferenceEquals(t, p)) return true;
            return false;
        }
        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // ---- local ----
        public Vector3 localPosition { get => m_LocalPosition; set { m_LocalPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get => m_LocalRotation; set { m_LocalRotation = Quaternion.Normalize(value); hasChanged = true; } }
        public Vector3 localScale { get => m_LocalScale; set { m_LocalScale = value; hasChanged = true; } }

        // ---- world ----
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent != null ? m_Parent.localToWorldMatrix * m : m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => m_Parent != null ? m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition) : m_LocalPosition;
            set { m_LocalPosition = m_Parent != null ? m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value) : value; hasChanged = true; }
        }
        public Quaternion rotation
        {
            get => m_Parent != null ? m_Parent.rotation * m_LocalRotation : m_LocalRotation;
            set { m_LocalRotation = Quaternion.Normalize(m_Parent != null ? Quaternion.Inverse(m_Parent.rotation) * value : value); hasChanged = true; }
        }
        /// <summary>
        /// lossyScale multiplies local scales down the chain and ignores parent rotation; Unity's
        /// value also accounts for rotated, non-uniformly scaled parents, so the two can differ
        /// there, and so can the local scale that SetParent derives from it.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                if (m_Parent == null) return m_LocalScale;
                return Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
            }
        }

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        // ---- conversions ----
        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        // ---- motion ----
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => localPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }
        public Vector3 anchoredPosition3D
        {
            get => m_LocalPosition;
            set => localPosition = value;
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        private Vector2 ParentSize()
        {
            if (m_Parent is RectTransform prt) return prt.rect.size;
            return new Vector2(Screen.width, Screen.height);
        }

        // stretched anchors take their part of the parent's size; the root canvas of a screen space takes the screen's, in its
        // units (Unity drives its rect)
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize();
                Vector2 size = m_SizeDelta + Vector2.Scale(m_AnchorMax - m_AnchorMin, ps);
                if (m_Parent == null && m_GameObject.GetComponent<Canvas>() is Canvas canvas && canvas.renderMode != RenderMode.WorldSpace)
                    size = new Vector2(Screen.width, Screen.height) / canvas.scaleFactor;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize();
            int i = (int)axis;
            var sd = m_SizeDelta;
            sd[i] = size - ps[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = sd;
        }

        public void GetWorldCorners(Vector3[] fourCornersArray) => GetCorners(fourCornersArray, true);
        private void GetCorners(Vector3[] c, bool world)
        {
            if (c == null || c.Length < 4) return;
            Rect r = rect;
            c[0] = new Vector3(r.xMin, r.yMin, 0f);
            c[1] = new Vector3(r.xMin, r.yMax, 0f);
            c[2] = new Vector3(r.xMax, r.yMax, 0f);
            c[3] = new Vector3(r.xMax, r.yMin, 0f);
            if (world) for (int i = 0; i < 4; i++) c[i] = TransformPoint(c[i]);
        }
    }
}
