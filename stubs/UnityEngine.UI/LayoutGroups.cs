// Stand-in for Unity's UnityEngine.UI layout: the layout groups keep their settings (a vertical group that controls and expands its children's heights stacks them, others don't arrange them), AspectRatioFitter sizes its RectTransform as Unity's does.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
		public TextAnchor childAlignment = TextAnchor.UpperLeft;
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
		public bool childForceExpandWidth = true, childForceExpandHeight = true;
		public bool childControlWidth = true, childControlHeight = true;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		// before the canvas is drawn, the active children stacked from the top, each an equal share of the height (as Unity
		// shares it among children of one preferred height) and, if it expands them, the width
		protected virtual void LateUpdate()
		{
			RectTransform rt = GetComponent<RectTransform>();
			if (rt == null || !childControlHeight || !childForceExpandHeight) return;
			List<RectTransform> children = new List<RectTransform>();
			foreach (Transform child in rt)
				if (child.gameObject.activeSelf && child is RectTransform c && !(child.GetComponent<LayoutElement>() is LayoutElement e && e.ignoreLayout)) children.Add(c);
			if (children.Count == 0) return;
			Rect r = rt.rect;
			float h = (r.height - padding.top - padding.bottom - spacing * (children.Count - 1)) / children.Count;
			for (int i = 0; i < children.Count; i++)
			{
				RectTransform c = children[i];
				float w = childControlWidth && childForceExpandWidth ? r.width - padding.left - padding.right : c.rect.width;
				c.anchorMin = c.anchorMax = new Vector2(0.5f, 0.5f);
				c.sizeDelta = new Vector2(w, h);
				c.localPosition = new Vector3(r.xMin + padding.left + c.pivot.x * w, r.yMax - padding.top - i * (h + spacing) - (1f - c.pivot.y) * h, c.localPosition.z);
			}
		}
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }
		public Vector2 cellSize = new Vector2(100f, 100f);
		public Vector2 spacing;
		public Constraint constraint;
		public int constraintCount = 2;
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
		[SerializeField] AspectMode m_AspectMode = AspectMode.None;
		[SerializeField] float m_AspectRatio = 1f;
		public AspectMode aspectMode { get => m_AspectMode; set { m_AspectMode = value; UpdateRect(); } }
		public float aspectRatio { get => m_AspectRatio; set { m_AspectRatio = value; UpdateRect(); } }

		protected override void OnEnable() { base.OnEnable(); UpdateRect(); }
		protected virtual void Update() => UpdateRect();

		// the size of the RectTransform for the mode and ratio, as Unity's AspectRatioFitter sets it
		void UpdateRect()
		{
			if (!IsActive() || m_AspectRatio <= 0f) return;
			RectTransform rt = GetComponent<RectTransform>();
			if (rt == null) return;
			switch (m_AspectMode)
			{
				case AspectMode.HeightControlsWidth:
					rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * m_AspectRatio);
					break;
				case AspectMode.WidthControlsHeight:
					rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / m_AspectRatio);
					break;
				case AspectMode.FitInParent:
				case AspectMode.EnvelopeParent:
					rt.anchorMin = Vector2.zero;
					rt.anchorMax = Vector2.one;
					rt.anchoredPosition = Vector2.zero;
					Vector2 parent = rt.parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
					Vector2 sizeDelta = Vector2.zero;
					if ((parent.y * m_AspectRatio < parent.x) ^ (m_AspectMode == AspectMode.FitInParent))
						sizeDelta.y = parent.x / m_AspectRatio - parent.y;
					else
						sizeDelta.x = parent.y * m_AspectRatio - parent.x;
					rt.sizeDelta = sizeDelta;
					break;
			}
		}
	}
}
