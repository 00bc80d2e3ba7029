// Stand-in for Unity's UnityEngine.EventSystems: pointer events sent to the handlers on a target object, and RaycastAll.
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

	public class BaseEventData
	{
		public EventSystem currentInputModule;
		public GameObject selectedObject;
		public bool used { get; private set; }
		public void Use() { used = true; }
		public BaseEventData(EventSystem eventSystem) { currentInputModule = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }

		public Vector2 position;
		public Vector2 pressPosition;
		public Vector2 delta;
		public InputButton button;
		public int pointerId;
		public int clickCount;
		public GameObject pointerEnter;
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

		public static readonly Action<IPointerEnterHandler, BaseEventData> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
		public static readonly Action<IPointerExitHandler, BaseEventData> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);
		public static readonly Action<IPointerDownHandler, BaseEventData> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
		public static readonly Action<IPointerUpHandler, BaseEventData> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
		public static readonly Action<IPointerClickHandler, BaseEventData> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
	}
}
