// Stand-in for Unity's UnityEngine.UI: ScrollRect, LayoutElement and CanvasScaler keep their settings; CanvasScaler works out the canvas scale; ScrollRect scrolls by drag and wheel and drives its scrollbars; GraphicRaycaster finds the graphics under a screen point; RectTransformUtility maps screen points.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true;
		public float scrollSensitivity = 1f;
		public Vector2 velocity;
		Vector2 m_Normalized = new Vector2(0f, 1f);
		public Vector2 normalizedPosition { get => m_Normalized; set { if (m_Normalized == value) return; m_Normalized = value; UpdateScrollbars(); onValueChanged.Invoke(value); } }
		public float horizontalNormalizedPosition { get => m_Normalized.x; set => normalizedPosition = new Vector2(value, m_Normalized.y); }
		public float verticalNormalizedPosition { get => m_Normalized.y; set => normalizedPosition = new Vector2(m_Normalized.x, value); }

		// a scrollbar set here follows the position and scrolls it, as in Unity
		Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;
		UnityAction<float> m_OnHorizontal, m_OnVertical;
		public Scrollbar horizontalScrollbar
		{
			get => m_HorizontalScrollbar;
			set { m_OnHorizontal ??= v => horizontalNormalizedPosition = v; m_HorizontalScrollbar?.onValueChanged.RemoveListener(m_OnHorizontal); m_HorizontalScrollbar = value; m_HorizontalScrollbar?.onValueChanged.AddListener(m_OnHorizontal); UpdateScrollbars(); }
		}
		public Scrollbar verticalScrollbar
		{
			get => m_VerticalScrollbar;
			set { m_OnVertical ??= v => verticalNormalizedPosition = v; m_VerticalScrollbar?.onValueChanged.RemoveListener(m_OnVertical); m_VerticalScrollbar = value; m_VerticalScrollbar?.onValueChanged.AddListener(m_OnVertical); UpdateScrollbars(); }
		}
		void UpdateScrollbars()
		{
			if (m_HorizontalScrollbar != null) m_HorizontalScrollbar.SetValueWithoutNotify(m_Normalized.x);
			if (m_VerticalScrollbar != null) m_VerticalScrollbar.SetValueWithoutNotify(m_Normalized.y);
		}

		// dragging moves the content with the pointer; the wheel scrolls it
		Vector2 m_DragLast;
		bool m_Dragging;
		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			m_Dragging = true;
			m_DragLast = eventData.position;
			velocity = Vector2.zero;
		}
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			Vector2 delta = eventData.position - m_DragLast;
			m_DragLast = eventData.position;
			ScrollBy(-delta);
		}
		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
		}
		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive()) return;
			Vector2 delta = data.scrollDelta;
			delta.y *= -1f;
			if (vertical && !horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0f; }
			if (horizontal && !vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0f; }
			ScrollBy(delta * scrollSensitivity);
		}
		// moves the view over the content by delta pixels (x right, y down)
		void ScrollBy(Vector2 delta)
		{
			RectTransform view = viewport != null ? viewport : GetComponent<RectTransform>();
			if (content == null || view == null) return;
			Vector2 hidden = content.rect.size - view.rect.size;
			Vector2 p = m_Normalized;
			if (horizontal && hidden.x > 0f) p.x = Mathf.Clamp01(p.x + delta.x / hidden.x);
			if (vertical && hidden.y > 0f) p.y = Mathf.Clamp01(p.y - delta.y / hidden.y);
			normalizedPosition = p;
		}
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
	}

	// finds the active graphics that are raycast targets of its canvas whose rect on the screen holds the point, front first
	public class GraphicRaycaster : BaseRaycaster
	{
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null) return;
			int depth = 0;
			foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
			{
				depth++; // drawn in hierarchy order: a later graphic is in front
				if (!graphic.raycastTarget || !graphic.IsActive() || graphic.GetComponentInParent<GraphicRaycaster>() != this) continue;
				if (!CanvasGroup.Allows(graphic.transform, g => g.blocksRaycasts)) continue;
				if (!RectTransformUtility.ScreenRect(graphic.rectTransform).Contains(eventData.position)) continue;
				resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, depth = depth, sortingOrder = canvas.sortingOrder });
			}
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
		public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
		public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;

		// the canvas scale for the screen now, as Unity's CanvasScaler works it out
		public float CurrentScale()
		{
			if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return scaleFactor;
			float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
			switch (screenMatchMode)
			{
				case ScreenMatchMode.Expand: return Mathf.Min(w, h);
				case ScreenMatchMode.Shrink: return Mathf.Max(w, h);
				default: return Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(w, 2f), Mathf.Log(h, 2f), matchWidthOrHeight));
			}
		}

		protected override void OnEnable() => Handle();
		protected virtual void Update() => Handle();
		void Handle() { var c = GetComponent<Canvas>(); if (c != null) c.scaleFactor = CurrentScale(); }
	}
}

namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// The canvas of a screen space fills the screen, as Unity places it (its rect from the screen, its pixels scaled by its
		// scale factor); a world space canvas is seen through its camera.
		static Canvas RootCanvas(Transform t)
		{
			Canvas canvas = t.gameObject.GetComponentInParent<Canvas>(true);
			return canvas != null ? canvas.rootCanvas : null;
		}
		static Camera WorldCamera(Canvas canvas) => canvas.worldCamera != null ? canvas.worldCamera : Camera.main;

		// the screen point of a point in the rect's local space
		static Vector2 ScreenPoint(RectTransform rect, Canvas canvas, Vector3 localPoint)
		{
			Vector3 world = rect.TransformPoint(localPoint);
			if (canvas == null) return world;
			if (canvas.renderMode == RenderMode.WorldSpace) return WorldCamera(canvas).WorldToScreenPoint(world);
			RectTransform canvasRect = (RectTransform)canvas.transform;
			Vector3 p = canvasRect.InverseTransformPoint(world);
			return new Vector2(p.x - canvasRect.rect.x, p.y - canvasRect.rect.y) * canvas.scaleFactor;
		}

		// the rect on the screen (stand-in only: what the raycaster hits and the host points at)
		public static Rect ScreenRect(RectTransform rect)
		{
			Canvas canvas = RootCanvas(rect);
			Rect r = rect.rect;
			Vector2 a = ScreenPoint(rect, canvas, new Vector2(r.x, r.y)), b = ScreenPoint(rect, canvas, new Vector2(r.xMax, r.yMax));
			return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
		}

		// the point in the rect's local space under a screen point (on the rect's plane when a camera looks at it); in a
		// screen space canvas the camera sees the canvas fill the screen, so the canvas gives the point
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world = screenPoint;
			Canvas canvas = RootCanvas(rect);
			if (canvas != null && canvas.renderMode != RenderMode.WorldSpace)
			{
				RectTransform canvasRect = (RectTransform)canvas.transform;
				world = canvasRect.TransformPoint(screenPoint / canvas.scaleFactor + new Vector2(canvasRect.rect.x, canvasRect.rect.y));
			}
			else if (cam != null)
			{
				Ray ray = cam.ScreenPointToRay(screenPoint);
				Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
				if (!plane.Raycast(ray, out float enter)) return false;
				world = ray.GetPoint(enter);
			}
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
	}
}
