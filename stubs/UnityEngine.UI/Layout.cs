// Stand-in for Unity's UnityEngine.UI: ScrollRect, LayoutElement, CanvasScaler and GraphicRaycaster keep their settings; CanvasScaler works out the canvas scale.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true;
		public Vector2 velocity;
		Vector2 m_Normalized = new Vector2(0f, 1f);
		public Vector2 normalizedPosition { get => m_Normalized; set { if (m_Normalized == value) return; m_Normalized = value; onValueChanged.Invoke(value); } }
		public float horizontalNormalizedPosition { get => m_Normalized.x; set => normalizedPosition = new Vector2(value, m_Normalized.y); }
		public float verticalNormalizedPosition { get => m_Normalized.y; set => normalizedPosition = new Vector2(m_Normalized.x, value); }
		public void StopMovement() => velocity = Vector2.zero;
	}

	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
	}

	public class GraphicRaycaster : UIBehaviour
	{
		public bool ignoreReversedGraphics = true;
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
