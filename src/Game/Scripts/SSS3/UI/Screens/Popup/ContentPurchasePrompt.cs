/*
 * Purchase prompts. The WebGL one closes itself and has the engine open the desktop download
 * homepage when its button is clicked. The mobile one adds nothing to PopupContent.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DrariFen.UI;
using com.google.zxing.qrcode;
using DG.Tweening;

namespace DrariFen.SSS3.UI.Screens.Components.Popup {
	public class ContentPurchasePromptFromWebGL : PopupContent {
		public UIButton buttonPurchase;
		void Awake() {
			buttonPurchase.onClick += ActionButtonPurchase;
		}
		void ActionButtonPurchase() {
			actionClose();
			popup.ui.engine.OpenHomepageDesktopDownload();
		}
	}

	public class ContentPurchasePromptMobile : PopupContent {

	}
}
