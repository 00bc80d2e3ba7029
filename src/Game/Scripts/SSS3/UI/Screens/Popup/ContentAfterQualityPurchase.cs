/*
 * Popup content with two choices. Both turn off automatic texture quality and set the
 * TextureQuality singleton to Max. The "both" button then returns to the scene view and has the
 * engine check and set quality 2. The maps-only button restarts the scene instead.
 */
using UnityEngine;
using DrariFen.UI;
using com.kleberswf.lib.core;

namespace DrariFen.SSS3.UI.Screens.Components.Popup {
	public class ContentAfterQualityPurchase : PopupContent {
		public UIButton buttonSetBoth;
		public UIButton buttonSetMaps;
		void Awake() {
			buttonSetBoth.onClick += ActionButtonSetBoth;
			buttonSetMaps.onClick += ActionButtonSetMaps;
		}
		void ActionButtonSetBoth() {
			Singleton<TextureQuality>.Instance.auto.v = false;
			Singleton<TextureQuality>.Instance.type.v = TextureQuality.Type.Max;
			popup.ui.SetScreen(popup.ui.sceneView);
			popup.ui.engine.CheckAvailableAndSetQuality(2, true);
		}
		void ActionButtonSetMaps() {
			Singleton<TextureQuality>.Instance.auto.v = false;
			Singleton<TextureQuality>.Instance.type.v = TextureQuality.Type.Max;
			popup.ui.engine.RestartScene();
		}

	}
}
