// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): written from the callers in src/, not Unity's code.
// Normalized positions move the content inside the viewport (0 = left/bottom, 1 = right/top edge reached).
// Dragging and the scroll wheel move the content on the enabled axes, kept inside the viewport (as the
// clamped movement type; no elasticity, no inertia).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] float m_ScrollSensitivity = 1f;
		Vector2 m_PointerStart;
		Vector3 m_ContentStart;
		bool m_Dragging;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }

		RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

		static void Bounds(RectTransform rt, out Vector2 min, out Vector2 max)
		{
			var c = new Vector3[4];
			rt.GetWorldCorners(c);
			min = new Vector2(Mathf.Min(c[0].x, c[2].x), Mathf.Min(c[0].y, c[2].y));
			max = new Vector2(Mathf.Max(c[0].x, c[2].x), Mathf.Max(c[0].y, c[2].y));
		}

		/// <summary>How far the content is hidden beyond the viewport on an axis (screen pixels), and the offset of the view in it.</summary>
		bool Measure(int axis, out float hidden, out float offset)
		{
			hidden = offset = 0f;
			if (m_Content == null || ViewRect == null) return false;
			Bounds(m_Content, out Vector2 cMin, out Vector2 cMax);
			Bounds(ViewRect, out Vector2 vMin, out Vector2 vMax);
			hidden = (cMax[axis] - cMin[axis]) - (vMax[axis] - vMin[axis]);
			offset = vMin[axis] - cMin[axis];
			return true;
		}

		float GetNormalized(int axis)
		{
			if (!Measure(axis, out float hidden, out float offset)) return 0f;
			if (hidden <= 0.0001f) return offset > 0f ? 1f : 0f;
			return offset / hidden;
		}

		void SetNormalized(float value, int axis)
		{
			if (!Measure(axis, out float hidden, out float offset) || hidden <= 0.0001f) return;
			float delta = offset - Mathf.Clamp01(value) * hidden;
			Vector3 p = m_Content.position;
			p[axis] += delta;
			m_Content.position = p;
		}

		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

		/// <summary>Moves the content by a screen-pixel delta on the enabled axes, kept inside the viewport.</summary>
		void MoveContent(Vector3 from, Vector2 delta)
		{
			if (m_Content == null) return;
			Vector3 p = from;
			if (m_Horizontal) p.x += delta.x;
			if (m_Vertical) p.y += delta.y;
			m_Content.position = p;
			for (int axis = 0; axis < 2; axis++)
			{
				if (!Measure(axis, out float hidden, out float offset)) return;
				Vector3 q = m_Content.position;
				if (hidden <= 0.0001f) q[axis] = from[axis];
				else if (offset < 0f || offset > hidden) q[axis] += offset - Mathf.Clamp(offset, 0f, hidden);
				m_Content.position = q;
			}
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
			m_PointerStart = eventData.position;
			m_ContentStart = m_Content.position;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			MoveContent(m_ContentStart, eventData.position - m_PointerStart);
		}

		public virtual void OnEndDrag(PointerEventData eventData) { m_Dragging = false; }

		/// <summary>Wheel up shows what is above; one wheel step moves scrollSensitivity units of the content's parent.</summary>
		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive() || m_Content == null) return;
			Vector2 d = data.scrollDelta;
			d.y = -d.y;
			if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(d.x) > Mathf.Abs(d.y)) d.y = d.x; d.x = 0f; }
			if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(d.y) > Mathf.Abs(d.x)) d.x = d.y; d.y = 0f; }
			Vector3 scale = m_Content.parent != null ? m_Content.parent.lossyScale : Vector3.one;
			MoveContent(m_Content.position, new Vector2(d.x * scale.x, d.y * scale.y) * m_ScrollSensitivity);
		}

		protected override void OnDisable() { m_Dragging = false; base.OnDisable(); }
	}
}
