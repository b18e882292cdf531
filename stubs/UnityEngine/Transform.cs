// Stand-in for the Unity engine (Transform, RectTransform, RectTransformUtility): written from the callers in src/ and Unity's documented behaviour, not Unity's code.
// World space == screen pixels (origin bottom-left); a root object with a Canvas fills the screen.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal virtual void Drive() { }
        internal virtual Vector3 GetLocalPos() => m_LocalPosition;
        internal virtual void SetLocalPos(Vector3 v) { m_LocalPosition = v; }
        internal Vector3 ToParent(Vector3 p) { Drive(); return GetLocalPos() + m_LocalRotation * Vector3.Scale(m_LocalScale, p); }
        internal Vector3 FromParent(Vector3 p)
        {
            Drive();
            Vector3 q = Quaternion.Inverse(m_LocalRotation) * (p - GetLocalPos());
            return new Vector3(Div(q.x, m_LocalScale.x), Div(q.y, m_LocalScale.y), Div(q.z, m_LocalScale.z));
        }
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Vector3 localPosition { get { Drive(); return GetLocalPos(); } set { SetLocalPos(value); } }
        public Vector3 localScale { get { Drive(); return m_LocalScale; } set { m_LocalScale = value; } }
        public Quaternion localRotation { get { Drive(); return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return TransformPoint(Vector3.zero); }
            set { SetLocalPos(m_Parent == null ? value : m_Parent.InverseTransformPoint(value)); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// This multiplies the local scales component by component and ignores rotation, while
        /// Unity derives lossyScale from the world matrix, so a rotated parent with non-uniform
        /// scale gives a different result there.
        /// </summary>
        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p) { for (Transform t = this; t != null; t = t.m_Parent) p = t.ToParent(p); return p; }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var chain = new List<Transform>();
            for (Transform t = this; t != null; t = t.m_Parent) chain.Add(t);
            for (int i = chain.Count - 1; i >= 0; i--) p = chain[i].FromParent(p);
            return p;
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (ReferenceEquals(t, p)) return true; return false; }
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        /// <summary>Direct child by name, or a path "a/b/c" of children; inactive children count.</summary>
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in cur.m_Children) if (c.m_GameObject.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (Object.IsNull(p)) p = null;
            if (ReferenceEquals(p, m_Parent)) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: a parent cannot be its own descendant"); return; }
            Vector3 wp = position, ls = lossyScale; Quaternion wr = rotation;
            Detach();
            m_Parent = p;
            if (p != null) { p.m_Children.Add(this); m_GameObject.m_IsAssetRoot = false; }
            else EngineLoop.s_Roots.Add(m_GameObject);
            if (worldPositionStays)
            {
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(ls.x, ps.x), Div(ls.y, ps.y), Div(ls.z, ps.z));
                position = wp;
            }
            EngineLoop.Refresh(m_GameObject);
        }
        internal void Detach()
        {
            if (m_Parent != null) m_Parent.m_Children.Remove(this); else EngineLoop.s_Roots.Remove(m_GameObject);
            m_Parent = null;
        }
        List<Transform> Siblings() => m_Parent != null ? m_Parent.m_Children : null;
        public int GetSiblingIndex()
        {
            List<Transform> s = Siblings();
            return s != null ? s.IndexOf(this) : Math.Max(0, EngineLoop.s_Roots.IndexOf(m_GameObject));
        }
        public void SetSiblingIndex(int index)
        {
            List<Transform> s = Siblings();
            if (s != null) { s.Remove(this); s.Insert(Math.Clamp(index, 0, s.Count), this); }
            else if (EngineLoop.s_Roots.Remove(m_GameObject)) EngineLoop.s_Roots.Insert(Math.Clamp(index, 0, EngineLoop.s_Roots.Count), m_GameObject);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Swaps this Transform for a RectTransform in place (AddComponent&lt;RectTransform&gt;).</summary>
        internal void ReplaceWith(RectTransform rt)
        {
            GameObject go = m_GameObject;
            rt.m_GameObject = go; go.m_Transform = rt; go.m_Components[0] = rt;
            rt.m_Parent = m_Parent;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = rt;
            foreach (Transform c in m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
            rt.m_LocalRotation = m_LocalRotation; rt.m_LocalScale = m_LocalScale;
            rt.SetLocalPos(m_LocalPosition);
            m_Destroyed = true;
        }
    }

    public sealed partial class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100, 100), m_Pivot = new Vector2(0.5f, 0.5f);
        internal float m_Z;

        /// <summary>A root object with a Canvas fills the screen: size Screen/scaleFactor, scale scaleFactor.</summary>
        internal override void Drive()
        {
            if (m_Parent != null || m_GameObject == null) return;
            Canvas c = m_GameObject.GetComponent<Canvas>();
            if (c is null) return;
            float sf = c.scaleFactor > 0 ? c.scaleFactor : 1f;
            m_AnchorMin = m_AnchorMax = Vector2.zero; m_Pivot = new Vector2(0.5f, 0.5f);
            m_SizeDelta = new Vector2(Screen.width / sf, Screen.height / sf);
            m_AnchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f); m_Z = 0;
            m_LocalScale = new Vector3(sf, sf, 1); m_LocalRotation = Quaternion.identity;
        }
        Rect ParentRect() => m_Parent is RectTransform p ? p.rect : Rect.zero;
        Vector2 AnchorRef(Rect pr) => new Vector2(
            pr.x + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
            pr.y + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
        internal override Vector3 GetLocalPos() { Vector2 r = AnchorRef(ParentRect()); return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_Z); }
        internal override void SetLocalPos(Vector3 v) { Vector2 r = AnchorRef(ParentRect()); m_AnchoredPosition = new Vector2(v.x - r.x, v.y - r.y); m_Z = v.z; }

        public Vector2 anchorMin { get { Drive(); return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { Drive(); return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 pivot { get { Drive(); return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 anchoredPosition { get { Drive(); return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector3 anchoredPosition3D { get { Drive(); return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_Z); } set { m_AnchoredPosition = value; m_Z = value.z; } }
        public Vector2 sizeDelta { get { Drive(); return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Rect rect
        {
            get
            {
                Drive();
                Rect pr = ParentRect();
                Vector2 size = new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x), pr.height * (m_AnchorMax.y - m_AnchorMin.y)) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get { Drive(); return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set { Vector2 d = value - offsetMin; m_SizeDelta -= d; m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot); }
        }
        public Vector2 offsetMax
        {
            get { Drive(); return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set { Vector2 d = value - offsetMax; m_SizeDelta += d; m_AnchoredPosition += Vector2.Scale(d, m_Pivot); }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis; Rect pr = ParentRect();
            m_SizeDelta[i] = size - (i == 0 ? pr.width : pr.height) * (m_AnchorMax[i] - m_AnchorMin[i]);
        }
        /// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }
        /// <summary>Corners in world (screen-pixel) space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }
    }

    public static partial class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local);
            return rect.rect.Contains(local);
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The cam argument is ignored here. The point goes straight through
            // InverseTransformPoint at the rect's world z, and the method always returns true.
            // Unity uses the camera for canvases that are not screen-space overlay, and returns
            // false when the point's ray misses the rectangle's plane.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}
