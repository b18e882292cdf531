// Stand-in for the Unity engine (UnityEngine.EventSystems): written from the callers in src/, not Unity's code.
// The event system: selection, raycasting of the UI Graphics, and the mouse processing a standalone
// input module does (press, release, click, drag, drop, scroll, enter/exit), run in its Update.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract partial class BaseInputModule : UIBehaviour { }
	public partial class StandaloneInputModule : BaseInputModule { }
	public abstract partial class BaseRaycaster : UIBehaviour { }

	public partial class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		public int pixelDragThreshold = 10;
		GameObject m_Selected;
		bool m_Selecting;
		PointerEventData m_Pointer;

		public GameObject currentSelectedGameObject { get { return m_Selected; } }
		public bool alreadySelecting { get { return m_Selecting; } }

		/// <summary>
		/// Enabling any EventSystem makes it current and disabling the current one leaves none,
		/// whereas Unity keeps a list of enabled EventSystems, uses the first as current and falls
		/// back to another on disable.
		/// </summary>
		protected override void OnEnable() { base.OnEnable(); current = this; }
		protected override void OnDisable() { if (current == this) current = null; base.OnDisable(); }

		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_Selecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
			if (selected == m_Selected) return;
			m_Selecting = true;
			try
			{
				ExecuteEvents.Execute<IDeselectHandler>(m_Selected, pointer, (h, d) => h.OnDeselect(d));
				m_Selected = selected;
				ExecuteEvents.Execute<ISelectHandler>(m_Selected, pointer, (h, d) => h.OnSelect(d));
			}
			finally { m_Selecting = false; }
		}

		/// <summary>All UI Graphics under the point, front-most first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			// Only UI Graphics are hit here, while Unity gathers results from every active
			// raycaster and sorts them.
			Graphic.RaycastGraphics(eventData.position, raycastResults);
		}

		static RaycastResult FirstHit(List<RaycastResult> hits)
		{
			return hits.Count > 0 ? hits[0] : default(RaycastResult);
		}

		protected virtual void Update()
		{
			if (current != this) return;
			// The selected object gets its per-frame update first (an InputField takes typed text here).
			if (m_Selected != null)
				ExecuteEvents.Execute<IUpdateSelectedHandler>(m_Selected, new BaseEventData(this), (h, d) => h.OnUpdateSelected(d));
			// The EventSystem processes the mouse itself, while Unity's EventSystem hands input to
			// the current input module's Process, so no StandaloneInputModule is needed here.
			ProcessMouse();
		}

		void ProcessMouse()
		{
			Vector2 pos = Input.mousePosition;
			if (m_Pointer == null) m_Pointer = new PointerEventData(this) { position = pos };
			PointerEventData p = m_Pointer;
			p.Reset();
			// Only the left button is tracked and touches are not handled, whereas Unity's
			// standalone module also processes the right and middle buttons and touch input.
			p.button = PointerEventData.InputButton.Left;
			p.delta = pos - p.position;
			p.position = pos;
			p.scrollDelta = Input.mouseScrollDelta;
			var hits = new List<RaycastResult>();
			RaycastAll(p, hits);
			RaycastResult hit = FirstHit(hits);
			p.pointerCurrentRaycast = hit;
			GameObject over = hit.gameObject;

			if (Input.GetMouseButtonDown(0)) Press(p, hit, over);
			if (Input.GetMouseButtonUp(0)) Release(p, over);
			HandleEnterExit(p, over);
			if (Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0)) Drag(p);
			if (p.IsScrolling())
				ExecuteEvents.ExecuteHierarchy<IScrollHandler>(over, p, (h, d) => h.OnScroll((PointerEventData)d));
		}

		void Press(PointerEventData p, RaycastResult hit, GameObject over)
		{
			p.eligibleForClick = true;
			p.delta = Vector2.zero;
			p.dragging = false;
			p.useDragThreshold = true;
			p.pressPosition = p.position;
			p.pointerPressRaycast = hit;
			// Pressing outside the selected object's select handler clears the selection.
			if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != m_Selected) SetSelectedGameObject(null, p);
			HandleEnterExit(p, over);
			GameObject pressed = ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(over, p, (h, d) => h.OnPointerDown((PointerEventData)d));
			if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
			float now = Time.unscaledTime;
			if (pressed != null && pressed == p.lastPress && now - p.clickTime < 0.3f) p.clickCount++;
			else p.clickCount = 1;
			p.clickTime = now;
			p.pointerPress = pressed;
			p.rawPointerPress = over;
			p.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
			if (p.pointerDrag != null)
				ExecuteEvents.Execute<IInitializePotentialDragHandler>(p.pointerDrag, p, (h, d) => h.OnInitializePotentialDrag((PointerEventData)d));
		}

		void Release(PointerEventData p, GameObject over)
		{
			ExecuteEvents.Execute<IPointerUpHandler>(p.pointerPress, p, (h, d) => h.OnPointerUp((PointerEventData)d));
			GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
			if (p.pointerPress != null && p.pointerPress == clickHandler && p.eligibleForClick)
				ExecuteEvents.Execute<IPointerClickHandler>(p.pointerPress, p, (h, d) => h.OnPointerClick((PointerEventData)d));
			if (p.pointerDrag != null && p.dragging)
				ExecuteEvents.ExecuteHierarchy<IDropHandler>(over, p, (h, d) => h.OnDrop((PointerEventData)d));
			p.eligibleForClick = false;
			if (p.pointerPress != null) p.lastPress = p.pointerPress;
			p.pointerPress = null;
			p.rawPointerPress = null;
			if (p.pointerDrag != null && p.dragging)
				ExecuteEvents.Execute<IEndDragHandler>(p.pointerDrag, p, (h, d) => h.OnEndDrag((PointerEventData)d));
			p.dragging = false;
			p.pointerDrag = null;
		}

		void Drag(PointerEventData p)
		{
			if (p.pointerDrag == null || !p.IsPointerMoving()) return;
			if (!p.dragging && (!p.useDragThreshold ||
				(p.position - p.pressPosition).sqrMagnitude >= (float)pixelDragThreshold * pixelDragThreshold))
			{
				ExecuteEvents.Execute<IBeginDragHandler>(p.pointerDrag, p, (h, d) => h.OnBeginDrag((PointerEventData)d));
				p.dragging = true;
			}
			if (!p.dragging) return;
			// Once a drag runs on another object than the pressed one, the press ends without a click.
			if (p.pointerPress != p.pointerDrag)
			{
				ExecuteEvents.Execute<IPointerUpHandler>(p.pointerPress, p, (h, d) => h.OnPointerUp((PointerEventData)d));
				p.eligibleForClick = false;
				p.pointerPress = null;
				p.rawPointerPress = null;
			}
			ExecuteEvents.Execute<IDragHandler>(p.pointerDrag, p, (h, d) => h.OnDrag((PointerEventData)d));
		}

		void HandleEnterExit(PointerEventData p, GameObject target)
		{
			if (p.pointerEnter == target) return;
			var newChain = new List<GameObject>();
			for (Transform t = target != null ? target.transform : null; t != null; t = t.parent) newChain.Add(t.gameObject);
			for (int i = p.hovered.Count - 1; i >= 0; i--)
			{
				GameObject g = p.hovered[i];
				if (newChain.Contains(g)) continue;
				p.hovered.RemoveAt(i);
				ExecuteEvents.Execute<IPointerExitHandler>(g, p, (h, d) => h.OnPointerExit((PointerEventData)d));
			}
			p.pointerEnter = target;
			for (int i = newChain.Count - 1; i >= 0; i--)
			{
				GameObject g = newChain[i];
				if (p.hovered.Contains(g)) continue;
				p.hovered.Add(g);
				ExecuteEvents.Execute<IPointerEnterHandler>(g, p, (h, d) => h.OnPointerEnter((PointerEventData)d));
			}
		}
	}

	/// <summary>Calls the callbacks of its entries for the events it receives.</summary>
	public partial class EventTrigger : MonoBehaviour,
		IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
		IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler,
		IScrollHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler
	{
		[System.Serializable]
		public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { }

		[System.Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; }
			set { m_Delegates = value; }
		}

		/// <summary>
		/// Unity's EventTrigger also handles Move, Submit and Cancel; this one implements none of
		/// them, so no entry for those events runs.
		/// </summary>
		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry e in triggers.ToArray())
				if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
		public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
		public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { Execute(EventTriggerType.InitializePotentialDrag, eventData); }
		public virtual void OnBeginDrag(PointerEventData eventData) { Execute(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
		public virtual void OnEndDrag(PointerEventData eventData) { Execute(EventTriggerType.EndDrag, eventData); }
		public virtual void OnDrop(PointerEventData eventData) { Execute(EventTriggerType.Drop, eventData); }
		public virtual void OnScroll(PointerEventData eventData) { Execute(EventTriggerType.Scroll, eventData); }
		public virtual void OnUpdateSelected(BaseEventData eventData) { Execute(EventTriggerType.UpdateSelected, eventData); }
		public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
		public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
	}
}
