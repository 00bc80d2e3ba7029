// Stand-in for Unity's UnityEngine.EventSystems: pointer, drag and scroll events sent to the handlers on a target object, EventTrigger, RaycastAll and IsPointerOverGameObject.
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
		public EventSystem currentInputModule;
		public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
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

		public GameObject currentSelectedGameObject { get; private set; }

		void OnEnable() { if (current == null) current = this; }
		void OnDisable() { if (current == this) current = null; }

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

		// the hits of every enabled raycaster, front first (higher depth, then nearer)
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			BaseRaycaster.s_Enabled.RemoveAll(r => r == null);
			foreach (BaseRaycaster raycaster in BaseRaycaster.s_Enabled.ToArray())
				if (raycaster.isActiveAndEnabled) raycaster.Raycast(eventData, raycastResults);
			RaycastResult[] sorted = raycastResults.OrderByDescending(r => r.depth).ThenBy(r => r.distance).ToArray();
			raycastResults.Clear();
			raycastResults.AddRange(sorted);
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
			for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
			{
				if (Execute(t.gameObject, eventData, functor)) return t.gameObject;
			}
			return null;
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, Action<T, BaseEventData> functor) where T : IEventSystemHandler
		{
			List<T> handlers = new List<T>();
			foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
			{
				if (behaviour is T && behaviour.isActiveAndEnabled) handlers.Add((T)(object)behaviour);
			}
			foreach (T handler in handlers) functor(handler, eventData);
			return handlers.Count > 0;
		}
		public static readonly Action<IPointerDownHandler, BaseEventData> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
		public static readonly Action<IPointerUpHandler, BaseEventData> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
		public static readonly Action<IPointerClickHandler, BaseEventData> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
	}
}
