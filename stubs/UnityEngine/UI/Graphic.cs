// Stand-in for the Unity engine (UnityEngine.UI): written from the callers in src/, not Unity's code.
// Graphic and its mesh (VertexHelper), Image, masks, CanvasScaler, GraphicRaycaster, and the hit test
// of the Graphics that EventSystem.RaycastAll uses. No renderer: a rebuilt Graphic keeps its mesh in
// the stand-in lists DrawnVertices / DrawnIndices (local coordinates of its RectTransform).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public int currentVertCount { get { return m_Verts.Count; } }
		public int currentIndexCount { get { return m_Indices.Count; } }
		public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
		public void AddVert(UIVertex v) { m_Verts.Add(v); }
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			UIVertex v = UIVertex.simpleVert;
			v.position = position; v.color = color; v.uv0 = new Vector4(uv0.x, uv0.y);
			m_Verts.Add(v);
		}
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
		/// <summary>Four corners in order; two triangles 0-1-2 and 2-3-0.</summary>
		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int start = m_Verts.Count;
			for (int i = 0; i < 4; i++) m_Verts.Add(verts[i]);
			AddTriangle(start, start + 1, start + 2);
			AddTriangle(start + 2, start + 3, start);
		}
		public void Dispose() { Clear(); }
		internal List<UIVertex> Verts { get { return m_Verts; } }
		internal List<int> Indices { get { return m_Indices; } }
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract partial class Graphic : UIBehaviour
	{
		static readonly HashSet<Graphic> s_Enabled = new HashSet<Graphic>(ReferenceEqualityComparer.Instance);
		static readonly HashSet<Graphic> s_Dirty = new HashSet<Graphic>(ReferenceEqualityComparer.Instance);

		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		Rect m_BuiltRect;
		bool m_Built;

		/// <summary>Stand-in: the vertices of the last rebuild (local coordinates).</summary>
		public List<UIVertex> DrawnVertices = new List<UIVertex>();
		/// <summary>Stand-in: the triangle indices of the last rebuild.</summary>
		public List<int> DrawnIndices = new List<int>();

		static Graphic() { EngineLoop.EndOfFrame += RebuildDirty; EngineLoop.OnReset += () => { s_Enabled.Clear(); s_Dirty.Clear(); }; }

		public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
		public virtual void SetMaterialDirty() { }
		public virtual void SetVerticesDirty()
		{
			if (IsActive()) s_Dirty.Add(this);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_Enabled.Add(this);
			SetAllDirty();
		}

		protected override void OnDisable()
		{
			s_Enabled.Remove(this);
			s_Dirty.Remove(this);
			DrawnVertices.Clear();
			DrawnIndices.Clear();
			m_Built = false;
			base.OnDisable();
		}

		public Rect GetPixelAdjustedRect() { return rectTransform != null ? rectTransform.rect : Rect.zero; }

		/// <summary>Default mesh: one quad of the rect in the graphic's color.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			Color32 c = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		void Rebuild()
		{
			var vh = new VertexHelper();
			Rect r = GetPixelAdjustedRect();
			m_BuiltRect = r;
			m_Built = true;
			if (r.width >= 0 && r.height >= 0) OnPopulateMesh(vh);
			DrawnVertices = new List<UIVertex>(vh.Verts);
			DrawnIndices = new List<int>(vh.Indices);
		}

		/// <summary>At the end of each frame: rebuild the dirty Graphics and those whose rect changed.</summary>
		static void RebuildDirty()
		{
			foreach (Graphic g in s_Enabled.ToArray())
				if (g != null && g.m_Built && g.IsActive() && !s_Dirty.Contains(g) && g.GetPixelAdjustedRect() != g.m_BuiltRect)
					s_Dirty.Add(g);
			Graphic[] dirty = s_Dirty.ToArray();
			s_Dirty.Clear();
			foreach (Graphic g in dirty)
				if (g != null && g.IsActive()) EngineLoop.Guard(g.Rebuild);
		}

		/// <summary>Raycast filters up the parent chain: CanvasGroup.blocksRaycasts, Mask and RectMask2D rects;
		/// the walk ends at a Canvas that overrides sorting.</summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled) return false;
			bool groupsCount = true;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (Component c in t.GetComponents<Component>())
				{
					if (c is CanvasGroup cg)
					{
						if (!groupsCount) continue;
						if (!cg.blocksRaycasts) return false;
						if (cg.ignoreParentGroups) groupsCount = false;
					}
					else if ((c is Mask || c is RectMask2D) && ((Behaviour)c).isActiveAndEnabled)
					{
						if (!RectTransformUtility.RectangleContainsScreenPoint((RectTransform)t, sp)) return false;
					}
					else if (c is Canvas cv && cv.overrideSorting) stop = true;
				}
				if (stop) break;
			}
			return true;
		}

		/// <summary>The canvas that sorts this graphic: the nearest one that overrides sorting, else the root one.</summary>
		static Canvas SortingCanvas(Transform t, out Canvas nearest)
		{
			nearest = null;
			Canvas last = null;
			for (; t != null; t = t.parent)
			{
				Canvas c = t.GetComponent<Canvas>();
				if (c == null) continue;
				if (nearest == null) nearest = c;
				if (c.overrideSorting) return c;
				last = c;
			}
			return last;
		}

		static List<int> HierarchyPath(Transform t)
		{
			var path = new List<int>();
			for (; t != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
			return path;
		}

		static int ComparePaths(List<int> a, List<int> b)
		{
			for (int i = 0; i < a.Count && i < b.Count; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
			return a.Count.CompareTo(b.Count);
		}

		/// <summary>Hit test of every active raycast-target Graphic under a Canvas, front-most first.</summary>
		internal static void RaycastGraphics(Vector2 sp, List<RaycastResult> results)
		{
			var hits = new List<(Graphic g, int order, List<int> path)>();
			// As the screen-space raycaster: a point off the display hits nothing.
			if (sp.x < 0 || sp.y < 0 || sp.x > Screen.width || sp.y > Screen.height) return;
			foreach (Graphic g in s_Enabled.ToArray())
			{
				if (g == null || !g.IsActive() || !g.raycastTarget || g.rectTransform == null) continue;
				if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, sp)) continue;
				Canvas sorting = SortingCanvas(g.transform, out Canvas nearest);
				if (sorting == null || !nearest.isActiveAndEnabled) continue;
				if (!g.Raycast(sp, null)) continue;
				hits.Add((g, sorting.sortingOrder, HierarchyPath(g.transform)));
			}
			hits.Sort((x, y) => x.order != y.order ? y.order.CompareTo(x.order) : ComparePaths(y.path, x.path));
			for (int i = 0; i < hits.Count; i++)
			{
				results.Add(new RaycastResult
				{
					gameObject = hits[i].g.gameObject,
				});
			}
		}
	}

	public abstract partial class MaskableGraphic : Graphic { }

	public partial class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite { get { return m_Sprite; } set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
	}

	/// <summary>Clips raycasts to its rect (see Graphic.Raycast); no rendering to clip.</summary>
	[RequireComponent(typeof(RectTransform))]
	public partial class Mask : UIBehaviour { }

	[RequireComponent(typeof(RectTransform))]
	public partial class RectMask2D : UIBehaviour { }

	[RequireComponent(typeof(Canvas))]
	public partial class GraphicRaycaster : BaseRaycaster { }

	/// <summary>Constant pixel size only: its scaleFactor is the Canvas's scaleFactor.</summary>
	[RequireComponent(typeof(Canvas))]
	public partial class CanvasScaler : UIBehaviour
	{
		[SerializeField] float m_ScaleFactor = 1f;
		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = Mathf.Max(0.01f, value); Apply(); }
		}
		void Apply() { Canvas c = GetComponent<Canvas>(); if (c != null) c.scaleFactor = m_ScaleFactor; }
		protected override void OnEnable() { base.OnEnable(); Apply(); }
	}
}
