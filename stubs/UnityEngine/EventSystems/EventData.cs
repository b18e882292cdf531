// Stand-in for the Unity engine (UnityEngine.EventSystems): written from the callers in src/, not Unity's code.
// Event data, raycast results, the handler interfaces and the helpers that deliver an event to a GameObject.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components: the message methods are virtual so that subclasses can extend them.</summary>
	public abstract partial class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
		/// <summary>
		/// used has no public setter and the stub has no Use(), unlike Unity's BaseEventData, so
		/// used stays false and Reset has nothing to undo.
		/// </summary>
		public bool used { get; private set; }
		public void Reset() { used = false; }
		public GameObject selectedObject
		{
			get { return m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null; }
			set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		/// <summary>
		/// Only Left is defined here, while Unity's InputButton also has Right and Middle.
		/// </summary>
		public enum InputButton { Left = 0 }

		/// <summary>
		/// pointerId keeps its default of 0 here, where Unity's constructor sets it to -1.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { eligibleForClick = false; useDragThreshold = true; }

		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 scrollDelta { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject lastPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public List<GameObject> hovered = new List<GameObject>();
		public InputButton button { get; set; }
		public int clickCount { get; set; }
		public float clickTime { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		public bool useDragThreshold { get; set; }
		public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
		public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		/// <summary>
		/// A result is valid whenever gameObject is set, while Unity's RaycastResult also needs a
		/// non-null raycaster module.
		/// </summary>
		public bool isValid { get { return gameObject != null; } }
	}

	public enum EventTriggerType
	{
		/// <summary>
		/// Unity also defines Move (11), Submit and Cancel, which this stub leaves out.
		/// </summary>
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6,
		Scroll = 7, UpdateSelected = 8, Select = 9, Deselect = 10, InitializePotentialDrag = 12,
		BeginDrag = 13, EndDrag = 14,
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

	/// <summary>Delivers an event to the handler components of a GameObject (active and enabled ones only).</summary>
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		static bool IsLive(Component c)
		{
			Behaviour b = c as Behaviour;
			return b == null ? c != null : b.isActiveAndEnabled;
		}

		static bool HasHandler<T>(GameObject go) where T : IEventSystemHandler
		{
			if (go == null || !go.activeInHierarchy) return false;
			foreach (Component c in go.GetComponents<Component>())
				if (c is T && IsLive(c)) return true;
			return false;
		}

		/// <summary>Calls the handler on every live T component of target; true when there was one.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in target.GetComponents<Component>())
			{
				if (!(c is T) || !IsLive(c)) continue;
				any = true;
				// An exception thrown by a handler propagates out of Execute and skips the
				// remaining handlers, whereas Unity logs it and goes on to the next one.
				functor((T)(object)c, eventData);
			}
			return any;
		}

		/// <summary>Sends to the first object from root up the parent chain that handles T; returns it.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
				if (Execute(t.gameObject, eventData, functor)) return t.gameObject;
			return null;
		}

		/// <summary>The first object from root up the parent chain that handles T.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
				if (HasHandler<T>(t.gameObject)) return t.gameObject;
			return null;
		}
	}
}
