// Stand-in for Unity's UnityEngine.UI layout: the layout groups keep their settings (children are not arranged), AspectRatioFitter sizes its RectTransform as Unity's does.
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
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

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
