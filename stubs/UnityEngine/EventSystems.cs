// Stand-in for Unity's UnityEngine.EventSystems: the event system with the mouse's input module (enter, exit, down, up, click, drag and scroll
// events from Input to the object that the raycasters find under the pointer), ExecuteEvents, EventTrigger, RaycastAll and IsPointerOverGameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left }

		public Vector2 position;
		public Vector2 pressPosition;
		public Vector2 scrollDelta;
		public InputButton button;
		public int pointerId;
		public GameObject pointerPress;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

		// ---- host side ----
		// The UI object that the host's pointer is on (the player's click PATH): a raycast at the pointer finds it first.
		public static GameObject hostTarget;

		public GameObject currentSelectedGameObject { get; private set; }

		void OnEnable() { s_Enabled.Add(this); if (current == null) current = this; }
		void OnDisable() { s_Enabled.Remove(this); if (current == this) current = s_Enabled.Count > 0 ? s_Enabled[0] : null; }

		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { SetSelectedGameObject(selected); }

		// whether a raycaster hits an object under the mouse (or under the touch of that finger)
		public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
		public bool IsPointerOverGameObject(int pointerId)
		{
			PointerEventData data = new PointerEventData(this) { pointerId = pointerId, position = Input.mousePosition };
			for (int i = 0; i < Input.touchCount; i++)
				if (Input.GetTouch(i).fingerId == pointerId) data.position = Input.GetTouch(i).position;
			List<RaycastResult> hits = new List<RaycastResult>();
			RaycastAll(data, hits);
			return hits.Count > 0;
		}

		// the hits of every enabled raycaster, front first (higher sorting order, then higher depth, then nearer)
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			BaseRaycaster.s_Enabled.RemoveAll(r => r == null);
			foreach (BaseRaycaster raycaster in BaseRaycaster.s_Enabled.ToArray())
				if (raycaster.isActiveAndEnabled) raycaster.Raycast(eventData, raycastResults);
			RaycastResult[] sorted = raycastResults.OrderByDescending(r => r.sortingOrder).ThenByDescending(r => r.depth).ThenBy(r => r.distance).ToArray();
			raycastResults.Clear();
			if (hostTarget != null && hostTarget.activeInHierarchy && eventData.position == (Vector2)Input.mousePosition)
				raycastResults.Add(new RaycastResult { gameObject = hostTarget });
			raycastResults.AddRange(sorted);
		}

		// the mouse, as Unity's StandaloneInputModule reads it each frame: the object under it gets enter and exit, a press goes
		// down to it, up to what took the press and click if the release is over that; a move while pressed drags; the wheel scrolls
		const float DragThreshold = 10f; // Unity's pixelDragThreshold
		PointerEventData m_Pointer;
		GameObject m_Over, m_Drag;
		bool m_Dragging;

		void Update()
		{
			if (current != this) return;
			PointerEventData p = m_Pointer ??= new PointerEventData(this);
			p.position = Input.mousePosition;
			p.scrollDelta = Input.mouseScrollDelta;
			List<RaycastResult> hits = new List<RaycastResult>();
			RaycastAll(p, hits);
			GameObject over = hits.Count > 0 ? hits[0].gameObject : null;
			EnterAndExit(p, over);
			if (Input.GetMouseButtonDown(0))
			{
				p.pressPosition = p.position;
				p.pointerPress = ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
				m_Drag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
				m_Dragging = false;
			}
			if (Input.GetMouseButton(0) && m_Drag != null)
			{
				if (!m_Dragging && (p.position - p.pressPosition).magnitude >= DragThreshold)
				{
					m_Dragging = true;
					ExecuteEvents.Execute(m_Drag, p, ExecuteEvents.beginDragHandler);
					// a drag that another object takes ends the press without a click
					if (p.pointerPress != m_Drag && p.pointerPress != null)
					{
						ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
						p.pointerPress = null;
					}
				}
				if (m_Dragging) ExecuteEvents.Execute(m_Drag, p, ExecuteEvents.dragHandler);
			}
			if (Input.GetMouseButtonUp(0))
			{
				if (p.pointerPress != null)
				{
					ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerUpHandler);
					if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(over) == p.pointerPress) ExecuteEvents.Execute(p.pointerPress, p, ExecuteEvents.pointerClickHandler);
				}
				if (m_Dragging) ExecuteEvents.Execute(m_Drag, p, ExecuteEvents.endDragHandler);
				p.pointerPress = null;
				m_Drag = null;
				m_Dragging = false;
			}
			if (p.scrollDelta != Vector2.zero) ExecuteEvents.ExecuteHierarchy(over, p, ExecuteEvents.scrollHandler);
		}

		// exit to the objects that the pointer left, enter to those it came over, up to their common parent
		void EnterAndExit(PointerEventData p, GameObject over)
		{
			if (m_Over == over) return;
			Transform common = null;
			for (Transform t = over != null ? over.transform : null; t != null && common == null; t = t.parent)
				if (m_Over != null && m_Over.transform.IsChildOf(t)) common = t;
			for (Transform t = m_Over != null ? m_Over.transform : null; t != null && t != common; t = t.parent) ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerExitHandler);
			m_Over = over;
			for (Transform t = over != null ? over.transform : null; t != null && t != common; t = t.parent) ExecuteEvents.Execute(t.gameObject, p, ExecuteEvents.pointerEnterHandler);
		}
	}

	public enum EventTriggerType
	{
		PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Scroll = 7, BeginDrag = 13, EndDrag = 14
	}

	// calls the callbacks of its entries for the events that reach its object
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
		IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}
		public List<Entry> triggers = new List<Entry>();

		void Execute(EventTriggerType id, BaseEventData eventData)
		{
			foreach (Entry entry in triggers.ToArray())
				if (entry.eventID == id) entry.callback?.Invoke(eventData);
		}
		public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
		public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
		public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
		public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
		public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
		public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
		public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
		public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
		public virtual void OnScroll(PointerEventData eventData) => Execute(EventTriggerType.Scroll, eventData);
	}

	public static class ExecuteEvents
	{
		// the handlers of type T on the nearest object from target up that has one, as Unity's ExecuteHierarchy does
		public static GameObject ExecuteHierarchy<T>(GameObject target, BaseEventData eventData, Action<T, BaseEventData> functor) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(target);
			if (handler != null) Execute(handler, eventData, functor);
			return handler;
		}

		// the nearest object from target up with an active handler of type T
		public static GameObject GetEventHandler<T>(GameObject target) where T : IEventSystemHandler
		{
			for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
				if (t.gameObject.GetComponents<MonoBehaviour>().Any(b => b is T && b.isActiveAndEnabled)) return t.gameObject;
			return null;
		}

		// an exception in a handler is logged and the others still run, as in Unity
		public static bool Execute<T>(GameObject target, BaseEventData eventData, Action<T, BaseEventData> functor) where T : IEventSystemHandler
		{
			List<T> handlers = new List<T>();
			foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
			{
				if (behaviour is T && behaviour.isActiveAndEnabled) handlers.Add((T)(object)behaviour);
			}
			foreach (T handler in handlers)
			{
				try { functor(handler, eventData); }
				catch (Exception e) { Debug.LogException(e); }
			}
			return handlers.Count > 0;
		}
		public static readonly Action<IPointerEnterHandler, BaseEventData> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
		public static readonly Action<IPointerExitHandler, BaseEventData> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);
		public static readonly Action<IPointerDownHandler, BaseEventData> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
		public static readonly Action<IPointerUpHandler, BaseEventData> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
		public static readonly Action<IPointerClickHandler, BaseEventData> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static readonly Action<IBeginDragHandler, BaseEventData> beginDragHandler = (h, e) => h.OnBeginDrag((PointerEventData)e);
		public static readonly Action<IDragHandler, BaseEventData> dragHandler = (h, e) => h.OnDrag((PointerEventData)e);
		public static readonly Action<IEndDragHandler, BaseEventData> endDragHandler = (h, e) => h.OnEndDrag((PointerEventData)e);
		public static readonly Action<IScrollHandler, BaseEventData> scrollHandler = (h, e) => h.OnScroll((PointerEventData)e);
	}
}
