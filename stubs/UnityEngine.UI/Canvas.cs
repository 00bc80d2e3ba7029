// Stand-in for Unity's UI module (UnityEngine namespace): Canvas and CanvasGroup keep their settings; nothing is drawn; a
// Screen Space - Camera canvas is placed in front of its camera as Unity places it.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public float planeDistance = 100f;
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
		public int sortingOrder;
		public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
		public Canvas rootCanvas { get { Canvas root = this; for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) root = c; } return root; } }
		public static void ForceUpdateCanvases() { }

		// Unity drives the transform of a root Screen Space - Camera canvas before it draws: in front of its camera at its plane
		// distance, turned as the camera, scaled so that its rect (the screen in its units) fills the camera's view there
		static readonly System.Collections.Generic.List<Canvas> s_All = new System.Collections.Generic.List<Canvas>();
		static Canvas() => PlayerLoop.PostLateUpdate += PlaceAll;
		Canvas() => s_All.Add(this);
		static void PlaceAll()
		{
			s_All.RemoveAll(c => c == null);
			foreach (Canvas c in s_All)
				if (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera != null && c.isRootCanvas) c.Place();
		}
		void Place()
		{
			Transform cam = worldCamera.transform;
			transform.position = cam.position + cam.forward * planeDistance;
			transform.rotation = cam.rotation;
			transform.localScale = Vector3.one * (2f * planeDistance * Mathf.Tan(worldCamera.fieldOfView * 0.5f * Mathf.Deg2Rad) * scaleFactor / Screen.height);
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
		public bool ignoreParentGroups;

		// whether the groups from t up let their objects be used, as Unity's UI asks them
		internal static bool Allows(Transform t, System.Func<CanvasGroup, bool> allows)
		{
			for (; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!allows(g)) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}
	}
}
